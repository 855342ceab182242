/*
 * Asset created from the editor menu that stores two serialized string lists, keys and values.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.NormetixCore
{
    [CreateAssetMenu(fileName = "Acronyms", menuName = "ScriptableObjects/General/Acronyms")]
    public class AcronymsSO : ScriptableObject
    {
        public List<string> keys = new List<string>();
        public List<string> values = new List<string>();
    }
}
