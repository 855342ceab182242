/*
 * ScriptableObject asset, created from the ScriptableObjects/AudioSettingsSO menu, that holds one
 * serialized AudioClipSettings value.
 */
using UnityEngine;

namespace AlraDor.NormetixCore
{
    [CreateAssetMenu(fileName = "Sound", menuName = "ScriptableObjects/AudioSettingsSO")]
    public class AudioClipSettingSO :ScriptableObject
    {
        [SerializeField] public AudioClipSettings audio;
    }
}
