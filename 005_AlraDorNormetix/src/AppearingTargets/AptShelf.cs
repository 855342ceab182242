/*
 * Groups a fixed set of targets under one shelf object, exposing them and a camera look-at object,
 * and pushes the shelf's index down to each target whenever SetIndex is called.
 */
using QFSW.QC;
using UnityEngine;

namespace AlraDor.Normetix.AppearingTargets
{
    public class AptShelf : MonoBehaviour
    {
        #region ShelfIndex

        public int ShelfIndex { get; private set; } = -1;

        #endregion

        [SerializeField] private AptTarget[] _shelfTargets;

        public AptTarget[] AptTargets => _shelfTargets;

        public void SetIndex(int shelfIndex)
        {
            ShelfIndex = shelfIndex;

            foreach (var target in _shelfTargets)
            {
                target.SetShelfIndex(ShelfIndex);
            }
        }


        [SerializeField] public GameObject cameraLookAt;
    }
}
