/*
 * Holds the login form's widgets and gives LoginFormManager small operations on them: reading the
 * typed values, showing or clearing the error text, toggling an optional waiting indicator and
 * emptying the inputs. Its Awake routes the login button to the manager's TryLoginUser.
 */
using TMPro;
using UnityEngine;
using Michsky.MUIP;

namespace AlraDor.Independent
{
    public class LoginFormUI : MonoBehaviour
    {
        [SerializeField] private TMP_Text errorMessageText = null;

        [SerializeField] public TMP_InputField usernameInput = null;

        [SerializeField] public TMP_InputField passwordInput = null;

        [SerializeField] public ButtonManager loginBtn = null;
        
        [SerializeField] private GameObject waitingForServer = null;

        [SerializeField] private LoginFormManager loginFormManager = null;
        
        private void Awake()
        {
            loginBtn.checkForDoubleClick = false;
            loginBtn.onClick.AddListener(() =>
            {
                loginFormManager.TryLoginUser();
            });
        }
        
        public void GetValues(out string username, out string password)
        {
            // Raw text with no trimming or empty check; empty fields are sent to sign-in
            // unchanged.
            username = usernameInput.text;
            password = passwordInput.text;
        }

        public void DisplayError(string errorMessage)
        {
            errorMessageText.SetText(errorMessage);
        }
        
        public void ClearErrorMessage()
        {
             errorMessageText.SetText(string.Empty);
        }

        public void WaitForServer(bool state)
        {
            // The indicator is optional; with none assigned the call does nothing.
            if (waitingForServer == null) return;
            
            waitingForServer.SetActive(state);
        }

        internal void ClearFields()
        {
            // SetTextWithoutNotify empties the field without raising its value-changed event.
            usernameInput.SetTextWithoutNotify("");
            usernameInput.GraphicUpdateComplete();
            passwordInput.SetTextWithoutNotify("");
            passwordInput.GraphicUpdateComplete();
        }

        /// <summary>
        /// Puts the form back in its starting state: empty inputs, no error and no indicator.
        /// </summary>
        internal void SetupMenu()
        {
            ClearFields();
            ClearErrorMessage();
            WaitForServer(false);
        }
    }
}
