/*
 * An editor-created asset that holds a serialized array of GameObjects, exposed by reference
 * through the read-only Objects property.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "Holder", menuName = "ScriptableObjects/General/MultiObjectHolder")]
    public class MultiObjectHolderSO : ScriptableObject
    {
        [SerializeField] private GameObject[] _objects;

        public GameObject[] Objects
        {
            get { return _objects; }
        }
    }
}
