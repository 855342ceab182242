/*
 * Drives the login panel: it shows and hides the form, sends the typed credentials to
 * AuthenticationHandler and reports the outcome through the LoginFormUI on the same object. Both
 * the Enter key and the form's login button lead to TryLoginUser, which reads the fields, awaits
 * LoginUser and toggles the waiting indicator around that wait. Enter is enabled only while the
 * panel is active, and Update closes the panel once the handler no longer asks for a relogin.
 */
using System;
using System.Threading.Tasks;
using NormetixServices;
using UnityEngine;
using UnityEngine.InputSystem;

namespace AlraDor.Independent
{
    public class LoginFormManager : MonoBehaviour
    {
        private LoginFormUI formUI;

        /// <summary>
        /// Set to the last instance that ran Awake; ShowLogin reaches the panel through it.
        /// </summary>
        private static LoginFormManager instance;

        [SerializeField] private Transform visuals;

        private InputUI input;

        private bool isActive;

        private void Awake()
        {

            input = new InputUI();
            input.General.Enter.performed += x =>
            {
                TryLoginUser();
            };

            formUI = gameObject.GetComponent<LoginFormUI>();

            instance = this;
        }

        private void OnDestroy()
        {
            input.Disable();
        }

        private void Update()
        {
            // Closes the form once a sign-in clears the relogin requirement; checking isActive
            // keeps Activate(false) from running every frame.
            if (!AuthenticationHandler.Instance.RequiresRelogin && isActive)
                Activate(false);
        }

        public static void ShowLogin()
        {
            // The form opens only when a relogin is required, or when no AuthenticationHandler
            // exists yet.
            if (AuthenticationHandler.Instance != null && !AuthenticationHandler.Instance.RequiresRelogin) return;
            if (instance != null)
                instance.Activate(true);
        }

        public void Activate(bool state)
        {
            visuals.gameObject.SetActive(state);
            isActive = state;

            if (isActive)
            {
                input.General.Enter.Enable();
            }
            else
            {
                input.General.Enter.Disable();
                formUI.ClearFields();
            }
        }

        public async void TryLoginUser()
        {
            formUI.GetValues(out var username, out var password);
            // LoginUser starts before the indicator is shown, and the indicator is hidden once
            // LoginUser has returned, after either success or a reported failure.
            var loginTask = LoginUser(username, password);
            formUI.WaitForServer(true);
            await loginTask;
            formUI.WaitForServer(false);
        }

        public async Task LoginUser(string username, string password)
        {
            var result = AuthenticationHandler.Instance.SignIn(username, password);
            // Result is read only after the await, so reading it does not block.
            await result;

            if (result.Result.Success)
            {
                formUI.ClearErrorMessage();
                Debug.Log("Login successful");
                // Activate(false) also clears the fields and disables Enter; on failure the typed
                // values stay for another try.
                Activate(false);
            }
            else
            {
                formUI.DisplayError(result.Result.ErrorMessage);
                Debug.LogError($"Login failed");
            }
        }

        public async Task SingupUser(string username, string password)
        {
            var result = AuthenticationHandler.Instance.SignUp(username, password);
            await result;

            if (result.Result.Success)
            {
                formUI.ClearErrorMessage();
                Debug.Log("Singup successful");
                Activate(false);
            }
            else
            {
                formUI.DisplayError(result.Result.ErrorMessage);
                Debug.LogError($"Singup failed");
            }
        }

        /// <summary>
        /// Only signs out with the handler; UserManagement's cached user is left as it is.
        /// </summary>
        public async void LogoutUser()
        {
            await AuthenticationHandler.Instance.SignOut();
            Debug.Log($"User signed out");
        }
    }
}
