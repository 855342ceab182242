/*
 * Shows one shared modal yes/no prompt and hands the caller a task that finishes with the chosen
 * outcome. The first OpenWindow call loads the prompt prefab from Resources, spawns it and keeps
 * it across scene loads; later calls reuse it. Each call sets the texts, enables the Enter and
 * Escape actions, opens the window and replaces the confirm and cancel listeners. It then returns
 * a task that polls until the window is no longer on. Enter, Escape, the window's buttons and
 * Cancel all go through the same two listeners, which record the outcome and reset the shared
 * state.
 */
using AlraDor.Utility;
using Michsky.MUIP;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace AlraDor.Independent
{
    public static class ConfirmationWindowManager
    {
        public enum Confirmation
        {
            Confirmed,
            Canceled
        }

        /// <summary>
        /// Created on the first OpenWindow call and reused by every later call.
        /// </summary>
        private static ModalWindowManager window;

        /// <summary>
        /// Written by the confirm or cancel listener and read by WaitForCallback once the window is
        /// off.
        /// </summary>
        private static Confirmation lastConfirmation;

        private static InputUI input = new InputUI();
        /// <summary>
        /// Makes sure Setup runs once, so the Enter and Escape handlers are subscribed only once
        /// however often OpenWindow runs.
        /// </summary>
        private static bool didSetup = false;

        public static bool IsConfirmationMenuUp { get; private set; }
        public static GraphicRaycaster CurrentRaycaster { get; private set; }
        /// <summary>
        /// False until the window has been spawned; after that it mirrors the window's own open
        /// state.
        /// </summary>
        public static bool IsActive
        {
            get
            {
                if (window == null)
                    return false;
                else
                    return window.isOn;
            }
        }

        private static void Setup()
        {
            if (input == null) input = new InputUI();
            // These subscriptions last for the program's lifetime. Whether they fire is controlled
            // by enabling the two actions in OpenWindow and disabling them in the key handlers.
            input.General.Enter.performed += (_) => { OnEnterPress(); };
            input.General.Escape.performed += (_) => { OnEscapePress(); };
            didSetup = true;
        }

        public static Task<Confirmation> OpenWindow(string title = "Empty Title", string description = "Empty Description")
        {
            if (!didSetup)
                Setup();

            if (window == null)
            {
                // The prefab is instantiated through a throwaway ConfirmationSupporter, which also
                // marks it to survive scene loads and is then destroyed.
                var windowPrefab = Resources.Load<GameObject>("UI/ConfirmationWindow");
                var supporter = new GameObject("Supporter_for_confirmation_window", typeof(ConfirmationSupporter)).GetComponent<ConfirmationSupporter>();
                var windowObject = supporter.SpawnWindow(windowPrefab);
                window = windowObject.GetComponentInChildren<ModalWindowManager>();
                supporter.AddToDDol(windowObject);
                supporter.DestroySelf();
            }         

            // OnClose clears this again, so it is non-null only while a prompt is showing.
            CurrentRaycaster = window.transform.GetComponentInParent<GraphicRaycaster>(2);

            window.useCustomContent = false;
            window.titleText = title;
            window.descriptionText = description;
            window.UpdateUI();

            // Both actions are enabled again on every open, because the key handlers disable them
            // before they resolve a prompt.
            input.General.Enter.Enable();
            input.General.Escape.Enable();

            window.Open();
            IsConfirmationMenuUp = true;

            // Listeners left from an earlier call are removed first, so a confirm or cancel
            // resolves only the current request.
            window.onCancel.RemoveAllListeners();
            window.onConfirm.RemoveAllListeners();
            window.onConfirm.AddListener(() => 
            {
                // The outcome is stored before Close is called, so it is already set when
                // WaitForCallback's loop ends.
                lastConfirmation = Confirmation.Confirmed;
                IsConfirmationMenuUp = false;
                window.Close();
                OnClose();
                Debug.Log("Window Confirmed");
            });
            window.onCancel.AddListener(() =>
            {
                lastConfirmation = Confirmation.Canceled;
                window.Close();
                OnClose();
                Debug.Log("Window Canceled");
            });

            return WaitForCallback();
        }

        public static async Task<Confirmation> WaitForCallback()
        {
            while (window.isOn) await Task.Yield();
            return lastConfirmation;
        }

        /// <summary>
        /// Resolves an open prompt as Canceled from code by running the same listeners as the
        /// cancel button. It does nothing if the window was never spawned.
        /// </summary>
        internal static void Cancel()
        {
            if (window == null) return;
            window.onCancel?.Invoke();
        }

        private static void OnEnterPress()
        {
            if (window == null) return;
            if (!window.isOn) return;
            // Both actions are disabled before the listener runs, so a held or repeated key
            // resolves the prompt only once until the next OpenWindow.
            input.General.Enter.Disable();
            input.General.Escape.Disable();
            window.onConfirm?.Invoke();
        }

        private static void OnEscapePress()
        {
            if (window == null) return;
            if (!window.isOn) return;
            input.General.Enter.Disable();
            input.General.Escape.Disable();
            window.onCancel?.Invoke();
        }

        private static void OnClose()
        {
            CurrentRaycaster = null;
            IsConfirmationMenuUp = false;
        }


        /// <summary>
        /// Short-lived MonoBehaviour host for the Instantiate, DontDestroyOnLoad and Destroy calls.
        /// Its own Destroy takes effect at the end of the frame.
        /// </summary>
        public class ConfirmationSupporter : MonoBehaviour
        {
            public GameObject SpawnWindow(GameObject desiredObject)
            {
                return Instantiate(desiredObject);
            }

            public void DestroySelf()
            {
                Destroy(this.gameObject);
            }

            public void AddToDDol(GameObject objectToKeep)
            {
                DontDestroyOnLoad(objectToKeep);
            }
        }

    }

}
