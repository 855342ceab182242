/*
 * Plays one-shot sounds on temporary AudioSource objects, or on an AudioSource the caller owns.
 * Each clip's own volume is scaled by the master volume and a per-category volume from
 * SettingsManager, and is zeroed when its category is muted. The first instance becomes a static
 * singleton kept across scene loads, and later copies destroy themselves. Mute flags live in
 * SoundData and are read only when a sound starts, so MuteCategory and UnmuteCategory affect later
 * sounds, not ones already playing. Temporary sources hang under one holder object so KillAllAudio
 * can destroy them together.
 */
using AlraDor.NormetixCore;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Normetix
{
    public class SoundManager : MonoBehaviour
    { 
        [SerializeField] private GameObject _soundMakerParent;
        [SerializeField] private SoundData _soundData; 
        public SoundData Data => _soundData; 
        public static SoundManager Instance { get; set; }
        private void Awake()
        {
            // A second manager, such as one in a newly loaded scene, destroys itself and returns
            // before claiming Instance, so the first one and its serialized data stay in use.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            DontDestroyOnLoad(gameObject);
        } 
        public void OnPlayNewAudio(AudioClipSettings audioClipSettings, float volumeMultiplier)
        {
            OnPlayNewAudio(audioClipSettings, false, volumeMultiplier);
        }
        public void OnPlayNewAudio(AudioClipSettings audioClipSettings)
        {
            OnPlayNewAudio(audioClipSettings, false, 1); 
        }

        /// <summary>
        /// overrideMuting bypasses only the shoot, SFX and UI mutes; MuteAll still wins because it is
        /// checked last.
        /// </summary>
        public void OnPlayNewAudio(AudioClipSettings audioClipSettings,bool overrideMuting,float volumeMultiplier = 1f)
        {
            // When no holder was assigned, one named SoundMakerParent is created on the first call
            // and reused by later sounds and by KillAllAudio.
            if(_soundMakerParent == null)
            {
                _soundMakerParent = new GameObject("SoundMakerParent");
            }
            var playtime = audioClipSettings.PlayTime;
            var obj = new GameObject();
            obj.transform.parent = _soundMakerParent.transform;
            var source = obj.AddComponent<AudioSource>();
            source.clip = audioClipSettings.Clip;  
            // Worked example for an SFX clip: caller multiplier 1, master 0.5, SFX volume 0.5 and
            // clip Volume 0.8 give 1 × 0.5 × 0.5 = 0.25, then a source volume of 0.8 × 0.25 = 0.2.
            volumeMultiplier *= SettingsManager.Data.Sound.MasterVolume;
            if (audioClipSettings.VolumeType == VolumeType.Shoot)
            {
                if (Data.MuteShoot && !overrideMuting)
                {
                    volumeMultiplier = 0;
                }
                else
                {
                    volumeMultiplier *= SettingsManager.Data.Sound.ShootVolume;
                }
            }
            if (audioClipSettings.VolumeType == VolumeType.SFX)
            {
                if (Data.MuteSFX && !overrideMuting)
                {
                    volumeMultiplier = 0;
                }
                else
                {
                    volumeMultiplier *= SettingsManager.Data.Sound.SFXVolume;
                }
            }
            // UI clips get no category volume of their own, only master and the caller multiplier;
            // types other than Shoot, SFX and UI skip all three category blocks.
            if (audioClipSettings.VolumeType == VolumeType.UI && Data.MuteUI && !overrideMuting)
            {
                volumeMultiplier = 0;
            }
            if (Data.MuteAll)
            {
                volumeMultiplier = 0;
            }
            source.volume = audioClipSettings.Volume * volumeMultiplier;
            // StartAtSec skips into the clip, and the delay is added to the lifetime at Destroy so
            // a delayed sound still gets PlayTime seconds after it starts.
            source.time = audioClipSettings.StartAtSec;
            source.PlayDelayed(audioClipSettings.delayBy);
            Destroy(obj, playtime + audioClipSettings.delayBy);
        }
        /// <summary>
        /// The same volume rules apply here, but with no override and no caller multiplier;
        /// playback starts at once, and the source is neither parented nor destroyed, so
        /// KillAllAudio does not stop it.
        /// </summary>
        public void OnPlayNewAudio(AudioClipSettings audioClipSettings, AudioSource source)
        {
            source.clip = audioClipSettings.Clip;
            var volumeMul = SettingsManager.Data.Sound.MasterVolume;
            if (audioClipSettings.VolumeType == VolumeType.Shoot)
            {
                if (Data.MuteShoot)
                {
                    volumeMul = 0;
                }
                else
                {
                    volumeMul *= SettingsManager.Data.Sound.ShootVolume;
                }
            }
            if (audioClipSettings.VolumeType == VolumeType.SFX)
            {
                if (Data.MuteSFX)
                {
                    volumeMul = 0;
                }
                else
                {
                    volumeMul *= SettingsManager.Data.Sound.SFXVolume;
                }
            }
            if (audioClipSettings.VolumeType == VolumeType.UI && Data.MuteUI)
            {
                volumeMul = 0;
            }
            if (Data.MuteAll)
            {
                volumeMul = 0;
            }
            source.volume = audioClipSettings.Volume * volumeMul;
            source.time = audioClipSettings.StartAtSec;
            source.Play();
        }

        public void KillAllAudio()
        {
            if(_soundMakerParent == null)
            {
                return;
            }
            // Unity defers Destroy to the end of the frame, so the children stay in place and
            // childCount stays fixed while the loop walks them by index.
            for (int i = 0; i < _soundMakerParent.transform.childCount; i++)
            {
                Destroy(_soundMakerParent.transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Master, Shoot, SFX and UI are mapped; any other value changes nothing.
        /// </summary>
        public void MuteCategory(VolumeType volume)
        {
            switch (volume)
            {
                case VolumeType.Master:
                    Data.MuteAll = true;
                    break;
                case VolumeType.Shoot:
                    Data.MuteShoot = true;
                    break;
                case VolumeType.SFX:
                    Data.MuteSFX = true;
                    break;
                case VolumeType.UI:
                    Data.MuteUI = true;
                    break;
            }
        }
        public void UnmuteCategory(VolumeType volume)
        {
            switch (volume)
            {
                case VolumeType.Master:
                    Data.MuteAll = false;
                    break;
                case VolumeType.Shoot:
                    Data.MuteShoot = false;
                    break;
                case VolumeType.SFX:
                    Data.MuteSFX = false;
                    break;
                case VolumeType.UI:
                    Data.MuteUI = false;
                    break;
            } 
        }

    }
    /// <summary>
    /// The flags and the shootSounds list are serialized with the manager so they can be set in the
    /// Inspector; the flags are also flipped at runtime by MuteCategory and UnmuteCategory.
    /// </summary>
    [System.Serializable]
    public class SoundData
    {
        public bool MuteAll;
        public bool MuteShoot;
        public bool MuteSFX;
        public bool MuteUI;
        [SerializeField]
        public List<AudioClipSettingSO> shootSounds = new List<AudioClipSettingSO>();
    }
}
