/*
 * Defines an asset, creatable from the ScriptableObjects/Drills/RtmConfig menu, that holds a list
 * of target GameObjects.
 */
using System.Collections.Generic;

using UnityEngine;

namespace AlraDor.Normetix
{
    [CreateAssetMenu(fileName = "RtmScriptableConfig", menuName = "ScriptableObjects/Drills/RtmConfig")]
    public class RtmScriptableConfig:ScriptableObject
    {
        public List<GameObject> targets = new List<GameObject>();

    }
}
