/*
 * Binds the sliders and shoot-sound selector of the sound settings menu to SettingsManager's sound
 * data. Awake registers the menu with SettingsManager. Init sets slider ranges, fills the selector
 * from SoundManager's shoot sounds and hooks change listeners, and ApplyValues copies stored
 * values into the controls. Stored volumes are fractions and sliders show percentages, so 0.35
 * appears as 35 and moving a slider to 35 stores 0.35.
 */
using AlraDor.Normetix;
using Michsky.MUIP;
using UnityEngine;

public class SoundSettings : MonoBehaviour, ISettingsUIMenu
{

    [SerializeField]
    private SliderManager masterVolume;
    [SerializeField]
    private SliderManager shootVolume;
    [SerializeField]
    private SliderManager sfxVolume;
    [SerializeField]
    private SliderManager uiShootVolume;
    [SerializeField]
    private HorizontalSelector shootSoundSelector;

    /// <summary>
    /// Marks that ApplyValues is retrying after resetting to defaults, so a second failure is
    /// rethrown instead of recursing again.
    /// </summary>
    private bool safetyLock;

    public bool didInit { get; set; }

    public void ApplyValues()
    {
        try
        {
            masterVolume.mainSlider.value = SettingsManager.Data.Sound.masterVolume * 100;
            masterVolume.UpdateUI();

            shootVolume.mainSlider.value = SettingsManager.Data.Sound.shootVolume * 100;
            shootVolume.UpdateUI();

            sfxVolume.mainSlider.value = SettingsManager.Data.Sound.sfxVolume * 100;
            sfxVolume.UpdateUI();

            uiShootVolume.mainSlider.value = SettingsManager.Data.Sound.uiShootVolume * 100;
            uiShootVolume.UpdateUI();

            shootSoundSelector.index = SettingsManager.Data.Sound.shootSoundIndex;
            shootSoundSelector.UpdateUI();


        }
        catch (System.Exception e)
        {
            print("Error occurred when applying sound settings! Default was used instead");
            // On the first failure the sound data is reset to defaults, saved and applied again
            // with the lock set; if that retry also throws, the lock is cleared and the exception
            // propagates.
            if (safetyLock)
            {
                safetyLock = false;
                throw e;
            }
            SettingsManager.Data.Sound.LoadDefault();
            SettingsManager.ForceSaveSettings();
            safetyLock = true;
            ApplyValues();
        }
        // Cleared after a successful pass, so the next call starts with a fresh retry allowance.
        safetyLock = false;
    }

    private void Awake()
    {
        SettingsManager.RegisterMenu(this);
    }

    public void Init()
    {
        masterVolume.mainSlider.minValue = 0;
        masterVolume.mainSlider.maxValue = 100;
        masterVolume.mainSlider.onValueChanged.AddListener(delegate (float f)
        {
            SettingsManager.OnValueChange("masterVolume", f / 100, SettingsManager.SettingType.Sound);
        });
        shootVolume.mainSlider.minValue = 0;
        shootVolume.mainSlider.maxValue = 100;
        shootVolume.mainSlider.onValueChanged.AddListener(delegate (float f)
        {
            SettingsManager.OnValueChange("shootVolume", f / 100, SettingsManager.SettingType.Sound);
        });
        sfxVolume.mainSlider.minValue = 0;
        sfxVolume.mainSlider.maxValue = 100;
        sfxVolume.mainSlider.onValueChanged.AddListener(delegate (float f)
        {
            SettingsManager.OnValueChange("sfxVolume", f / 100, SettingsManager.SettingType.Sound);
        });
        uiShootVolume.mainSlider.minValue = 0;
        uiShootVolume.mainSlider.maxValue = 100;
        uiShootVolume.mainSlider.onValueChanged.AddListener(delegate (float f)
        {
            SettingsManager.OnValueChange("uiShootVolume", f / 100, SettingsManager.SettingType.Sound);
        });
        // Selector items follow the order of the shootSounds list, so selector index i maps to
        // shootSounds[i] and to the stored shootSoundIndex.
        shootSoundSelector.items.Clear();
        foreach (var item in SoundManager.Instance.Data.shootSounds)
        {
            shootSoundSelector.items.Add(new HorizontalSelector.Item() { itemTitle = item.audio.Name });
        }
        shootSoundSelector.UpdateUI();
        shootSoundSelector.onValueChanged.AddListener(delegate (int i)
        {
            SettingsManager.OnValueChange("shootSoundIndex", i, SettingsManager.SettingType.Sound);
        });
        // A second listener previews the newly chosen shoot sound, running after the value has
        // been stored.
        shootSoundSelector.onValueChanged.AddListener(delegate (int i)
        {
            SoundManager.Instance.OnPlayNewAudio(SoundManager.Instance.Data.shootSounds[i].audio, true, 1f);
        });

    }
}
