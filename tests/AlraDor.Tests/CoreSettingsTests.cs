/*
 * Drives the settings pages and the sound manager through Host, a running scene that takes text
 * commands such as press and type, and restarts the program between steps to check what is saved
 * and loaded again. Start resets SettingsManager's one-time setup so every Host reads the stored
 * settings anew, and the Engine collection keeps these tests apart from others sharing static
 * engine state such as Screen and QualitySettings.
 */
using System.Linq;
using System.Reflection;
using AlraDor.Independent;
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using AlraDorHost;
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AlraDor.Tests.CoreTests;

namespace AlraDor.Tests
{
    [Collection("Engine")]
    public class CoreSettingsTests
    {
        // A program start: the settings store sets itself up once per run.
        internal static Host Start(int scene = 0)
        {
            // didInit is private and static; if the name changes, GetField returns null and this
            // line throws NullReferenceException.
            typeof(SettingsManager).GetField("didInit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            var host = new Host(scene);
            host.Frame();
            return host;
        }

        [Fact]
        public void EachPageSavesItsValueTheNextStartLoadsItAndDefaultsRestoreAll()
        {
            // Removes the saved settings so the first start begins from defaults, not from an
            // earlier run.
            ES3.DeleteFile(GenericSaveSystem.GetPath(SettingsManager.FULL_PATH));
            using (Host host = Start())
            {
                // Each command names a control by its manager and field; hit display starts on, so
                // this press turns it off.
                host.Execute("press GeneralSettingsManager_hitsVisibleToggle");
                host.Execute("type SoundSettings_masterVolume 35");
                host.Execute("type RenderingSettingsManager_qualityLevelDR 0");
                host.Execute("press RenderingSettingsManager_fScreenMode");
                host.Execute("type DimensionsSettingsManager_widthSlider 300");
                host.Execute("type DizzyModeSettingsManager_cameraShakeIntensitySelector 2");
                // Dropdown entry 0 maps to the highest quality level, count - 1, which is 2 with
                // the three names QualitySettings lists.
                Assert.Equal(QualitySettings.count - 1, QualitySettings.GetQualityLevel());
                Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            }
            using (Start())
            {
                SettingsManager.SettingsData data = SettingsManager.Data;
                Assert.False(data.General.HitsVisible || data.Rendering.FullScreenMode);
                // Slider values are stored divided by 100: 35 becomes 0.35 and 300 becomes 3.
                Assert.Equal(new[] { 0.35f, 3f }, new[] { data.Sound.MasterVolume, data.Dimensions.ProjectionWidth });
                // EffectIntensityIndex was never touched and holds its default of 1.
                Assert.Equal(new[] { QualitySettings.count - 1, 2, 1 }, new[] { data.Rendering.QualityIndex, data.DizzyMode.ShakeIntensityIndex, data.DizzyMode.EffectIntensityIndex });
                Assert.False(Find<Toggle>("GeneralSettingsManager_hitsVisibleToggle").isOn);
                Assert.Equal(35f, Find<Slider>("SoundSettings_masterVolume").value, 3);
                Assert.Equal(300f, Find<Slider>("DimensionsSettingsManager_widthSlider").value, 3);
                Assert.Equal(2, Find<HorizontalSelector>("DizzyModeSettingsManager_cameraShakeIntensitySelector").index);

                // The next start still reads 1, so this value of 9 leaves no saved trace.
                SettingsManager.OnValueChange("effectIntensityIndex", 9, SettingsManager.SettingType.DizzyMode);
            }
            using (Start())
            {
                Assert.Equal(0.35f, SettingsManager.Data.Sound.MasterVolume, 3);
                Assert.Equal(1, SettingsManager.Data.DizzyMode.EffectIntensityIndex);

                // Restoring defaults also resets the engine: master volume 1 shows as 100 on the
                // slider, quality goes to count - 2 and the screen to exclusive full screen.
                SettingsManager.LoadDefaultSettings(true);
                SettingsManager.SettingsData data = SettingsManager.Data;
                Assert.True(data.General.HitsVisible && data.Rendering.FullScreenMode);
                Assert.Equal(new[] { 1f, 2f }, new[] { data.Sound.MasterVolume, data.Dimensions.ProjectionWidth });
                Assert.Equal(100f, Find<Slider>("SoundSettings_masterVolume").value, 3);
                Assert.Equal(QualitySettings.count - 2, QualitySettings.GetQualityLevel());
                Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
            }
        }

        [Fact]
        public void SoundVolumeFollowsMasterAndCategoryAndMutesSilenceIt()
        {
            using (Start())
            {
                SoundManager sounds = SoundManager.Instance;
                var clip = new AudioClipSettings { VolumeType = VolumeType.Shoot, Volume = 0.8f, Clip = AudioClip.Create("shot", 44100, 1, 44100, false) };
                // Plays the clip and returns the volume of the newest AudioSource, the last child
                // of SoundMakerParent, since new children are appended at the end.
                float Play(bool overrideMuting = false)
                {
                    sounds.OnPlayNewAudio(clip, overrideMuting);
                    Transform made = GameObject.Find("SoundMakerParent").transform;
                    return made.GetChild(made.childCount - 1).GetComponent<AudioSource>().volume;
                }
                SettingsManager.SettingsSoundData volumes = SettingsManager.Data.Sound;
                // Volume is the clip's 0.8 times the master volume times the category volume.
                Assert.Equal(0.8f * volumes.MasterVolume * volumes.ShootVolume, Play(), 4);
                sounds.MuteCategory(VolumeType.Shoot);
                Assert.Equal(0f, Play());
                // overrideMuting plays a muted category at full volume again.
                Assert.Equal(0.8f * volumes.MasterVolume * volumes.ShootVolume, Play(true), 4);
                clip.VolumeType = VolumeType.SFX;
                // Muting Shoot leaves SFX clips untouched.
                Assert.Equal(0.8f * volumes.MasterVolume * volumes.SFXVolume, Play(), 4);
                sounds.MuteCategory(VolumeType.Master);
                // A muted master silences the clip even with overrideMuting set.
                Assert.Equal(0f, Play(true));
            }
        }
    }
}
