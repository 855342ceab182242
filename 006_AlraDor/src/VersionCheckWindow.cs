/*
 * View that displays a client and a server version string; its lifecycle hooks do nothing, so only
 * SetVersions changes the shown text.
 */
using AlraDor.Independent;
using TMPro;
using UnityEngine;

public class VersionCheckWindow : ViewBase
{
    [SerializeField]
    private TMP_Text clientVersionText, serverVersionText;

    protected override void Init()
    {
    }

    protected override void OnHide()
    {
    }

    protected override void OnShow()
    {
    }

    public void SetVersions(string clientVersion, string serverVersion)
    {
        clientVersionText.SetText(clientVersion, true);
        serverVersionText.SetText(serverVersion, true);
    }

}
