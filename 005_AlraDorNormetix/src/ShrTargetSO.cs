/*
 * Asset describing one range target: its prefab, the movement and cover permissions, a cover
 * holder, and a flag that makes the shot limit stop nothing. SetTargetPrefab lets the
 * custom-target slot replace its prefab at runtime.
 */
using UnityEngine;


namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "ShrTarget", menuName = "ScriptableObjects/ShootingRange/ShrTarget")]
    public class ShrTargetSO : ScriptableObject
    {
        [SerializeField] GameObject _targetPrefab;
        public GameObject TargetPrefab => _targetPrefab;

        [SerializeField] bool _allowHorizontalMovement = true;
        public bool AllowHorizontalMovement => _allowHorizontalMovement;

        [SerializeField] bool _allowCover = true;
        public bool AllowCover => _allowCover;

        [SerializeField] public MultiObjectHolderSO _coverHolder;

        [SerializeField] bool _forceUnlimitedShoots;
        public bool ForceUnlimitedSHoots => _forceUnlimitedShoots;


        public void SetTargetPrefab(GameObject targetPrefab)
        {
            _targetPrefab = targetPrefab;
        }
    }
}
