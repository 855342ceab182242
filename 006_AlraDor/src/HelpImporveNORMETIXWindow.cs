/*
 * Window that asks for consent to data collection: either button passes its choice to
 * HIBackendManager and then hides the window.
 */
using AlraDor.Independent;
using Michsky.MUIP;
using UnityEngine;
using UnityEngine.InputSystem;

public class HelpImporveNORMETIXWindow : QuickWindowBase
{
    [SerializeField]
    private ButtonManager agreeBTN, disagreeBTN;

    private void Awake()
    {
        // Listeners are invoked in the order they were added, so the data collection state is set
        // before the window hides.
        agreeBTN.checkForDoubleClick = false;
        agreeBTN.onClick.AddListener(OnAgree);
        agreeBTN.onClick.AddListener(Hide);

        disagreeBTN.checkForDoubleClick = false;
        disagreeBTN.onClick.AddListener(OnDisagree);
        disagreeBTN.onClick.AddListener(Hide);
    }

    protected override void OnHide()
    {
    }

    protected override void OnShow()
    {
    }

    private void OnAgree()
    {
        HIBackendManager.ChangeDataCollectingState(true);
    }

    private void OnDisagree()
    {
        HIBackendManager.ChangeDataCollectingState(false);
    }
}
