/*
 * Asset holding the prefabs the selection drill spawns and its grid cell size; SelManager picks
 * prefabs from Targets by kind index and spaces cells by sectorSize.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;


namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "SelSettings", menuName = "ScriptableObjects/General/SelSettings")]
    public class SelSettingsSO : ScriptableObject
    {
        [SerializeField] List<GameObject> targets = new List<GameObject>();
        public List<GameObject> Targets
        {
            get
            {
                return targets;
            }
        }

        public float sectorSize = 0.5f;
    }
}
