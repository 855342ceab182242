/*
 * A settings view whose Init wires its buttons: exit hides the view through UIManager, the
 * defaults and clear-data buttons each open a confirmation window and act only on Confirmed, and
 * the credits buttons play a feedback while switching whether the credits panel takes input.
 * Showing the view mutes the UI sound category and refreshes the hub connection text and the
 * settings; hiding or destroying it unmutes that category. A confirmed data clear wipes
 * PlayerPrefs, statistics and generic saves, then quits the application.
 */
using AlraDor.Normetix;
using MoreMountains.Feedbacks;
using Michsky.MUIP;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using AlraDor.Independent;
using TMPro;
using System;
using UnityEngine.SceneManagement;

public class SettingsUIManager : ViewBase
{
    [SerializeField] TMP_Text versionText;

    [SerializeField] TMP_Text consoleConnectedText;

    [SerializeField] ButtonManager exitBTN;
    [SerializeField] ButtonManager defaultBTN;
    [SerializeField] ButtonManager resetSavedDataBTN;
    [SerializeField] ButtonManager openCreditsBTN;
    [SerializeField] ButtonManager closeCreditsBTN;
    [SerializeField] CanvasGroup creditsObject;

    [SerializeField] MMF_Player showCreditsFeedback;
    [SerializeField] MMF_Player hideCreditsFeedback;

    void Awake()
    {
        base.Awake();
    }

    protected override void Init()
    {
        exitBTN.checkForDoubleClick = false;
        exitBTN.onClick.AddListener(() =>
        {
            UIManager.Hide<SettingsUIManager>();
        });

        defaultBTN.checkForDoubleClick = false;
        defaultBTN.onClick.AddListener(() =>
        {
            ResetToDefaultSettings();
        });

        resetSavedDataBTN.checkForDoubleClick = false;
        resetSavedDataBTN.onClick.AddListener(() =>
        {
            HandleClear();
        });

        closeCreditsBTN.checkForDoubleClick = false;
        closeCreditsBTN.onClick.AddListener(() =>
        {
            hideCreditsFeedback.PlayFeedbacks();

            // With interactable and blocksRaycasts off, the hidden credits panel lets clicks pass
            // through to the controls beneath it.
            creditsObject.interactable = false;
            creditsObject.blocksRaycasts = false;
        });

        openCreditsBTN.checkForDoubleClick = false;
        openCreditsBTN.onClick.AddListener(() =>
        {
            showCreditsFeedback.PlayFeedbacks();

            creditsObject.interactable = true;
            creditsObject.blocksRaycasts = true;
        });

        versionText.SetText("Range 1 version: " + Application.version);
    }

    protected override void OnShow()
    {
        base.OnShow();

        // The mute set here is undone in OnHide and in OnDestroy, so the UI category is released
        // even if the view is destroyed while shown.
        SoundManager.Instance.MuteCategory(VolumeType.UI);
        RefreshConsoleConnectionState();
        SettingsManager.Refresh();
    }

    protected override void OnHide()
    {
        base.OnHide();
        SoundManager.Instance.UnmuteCategory(VolumeType.UI);
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        // Also unmutes on destruction, not just on hide.
        SoundManager.Instance.UnmuteCategory(VolumeType.UI);
    }

    void HandleClear()
    {
        Task<ConfirmationWindowManager.Confirmation> confirmation = ConfirmationWindowManager.OpenWindow("Clear all data?", "NORMETIX will close automatically. Are you sure you want to continue?");

        // The returned task is not awaited, so the click handler returns at once while the wait
        // runs on.
        WaitForConfirmation(confirmation);
    }

    

    public async Task WaitForConfirmation(Task<ConfirmationWindowManager.Confirmation> confirmation)
    {
        // Yields until the window reports a choice, so reading Result below does not block.
        while (!confirmation.IsCompleted)
        {
            await Task.Yield();
        }

        if(confirmation.Result == ConfirmationWindowManager.Confirmation.Confirmed)
        {
            PlayerPrefs.DeleteAll();
            // Statistics are switched off before they are cleared, then all generic saves are
            // deleted.
            StatisticsSaveSystem.SetStatisticsState(false);
            StatisticsSaveSystem.ClearStatistics();
            GenericSaveSystem.DeleteEverything();

            await Task.Delay(500);

            Application.Quit();
        }
    }

    public void RefreshConsoleConnectionState()
    {
        // A licensed state shows empty text; an unlicensed one shows the not-connected message.
        string text = LicenseManager.IsLicensed ? "" : "NORMETIX Hub not connected";

        consoleConnectedText.SetText(text);
    }

    public async Task ResetToDefaultSettings()
    {
        Task<ConfirmationWindowManager.Confirmation> confirmation = ConfirmationWindowManager.OpenWindow("Reset settings to defualt", "Are you sure?");
        await confirmation;


        // Any result other than Confirmed leaves the current settings unchanged.
        if (confirmation.Result == ConfirmationWindowManager.Confirmation.Confirmed)
        {
            SettingsManager.LoadDefaultSettings(true);
        }
    }

    
}
