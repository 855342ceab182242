/*
 * Shows the signed-in account's username, id and creation time, with buttons that close the menu
 * or log out. Each time the menu is shown it reads UserManagement's cache and fetches player info
 * from the server only when the cache has no valid user. It then fills the texts or shows the
 * offline visuals. A loading indicator stays on from the start of OnShow until the texts are set.
 */
using Michsky.MUIP;
using UnityEngine;
using TMPro;

namespace AlraDor.Independent
{
    public class UserInfoMenu : ViewBase
    {
        [SerializeField] private TMP_Text usernameText;
        [SerializeField] private TMP_Text idText;
        [SerializeField] private TMP_Text createdAtText;
        
        [SerializeField] private ButtonManager logoutBTN;
        [SerializeField] private ButtonManager closeBTN;

        [SerializeField] private GameObject offlineVisuals;
        [SerializeField] private GameObject loadingVisulas;

        protected override void Init()
        {

            closeBTN.checkForDoubleClick = false;
            // Close hides the view directly and then through UIManager, which also brings back the
            // previous view from history.
            closeBTN.onClick.AddListener(() =>
            {
                Hide();
            });
            closeBTN.onClick.AddListener(() =>
            {
                UIManager.Hide<UserInfoMenu>();
            });

            logoutBTN.checkForDoubleClick = false;
            logoutBTN.onClick.AddListener(() =>
            {
                UIManager.Hide<UserInfoMenu>();
            });
            // Starts the logout task without awaiting it, after the menu has closed.
            logoutBTN.onClick.AddListener(() =>
            {
                UserManagement.LogoutUser();
            });
        }

        /// <summary>
        /// async void, so Show returns before any fetch ends and the texts are filled when it
        /// completes.
        /// </summary>
        protected override async void OnShow()
        {
            base.OnShow();

            CurrentUser.CurrentUserData usrData;

            UserManagement.GetUserInformation(out usrData);

            loadingVisulas.gameObject.SetActive(true);

            if (!usrData.hasValidUser)
            {
                // After the fetch the cache is read again; if the server reports no valid user,
                // the offline visuals stay on.
                await UserManagement.UpdateUserInfo();
                UserManagement.GetUserInformation(out usrData);
            }

            offlineVisuals.gameObject.SetActive(!usrData.hasValidUser);

            if (usrData.hasValidUser)
            {
                // A null CreatedAt formats as empty text, which gives "Created at: ".
                createdAtText.text = $"Created at: {usrData.CreatedAt}";
                usernameText.text = "Username: " + usrData.username;
                idText.text = "Id at: " + usrData.id;
            }
            else
            {
                createdAtText.text = "Created at: " + string.Empty;
                usernameText.text = "Username: " + string.Empty;
                idText.text = "Id at: " + string.Empty;
            }

            loadingVisulas.gameObject.SetActive(false);
        }
    }
}
