/*
 * Keeps a registry of views and switches between them. Show<T> hides the current top view unless
 * the new one is an overlay, pushes it onto a history stack and makes the new view the top;
 * Hide<T> and HideTopView pop that history and show the previous view again. Overlays also sit on
 * their own stack, with canvas sorting orders above 15. The stacks and the top view are static,
 * while the view list belongs to the instance kept in Awake. The Exit input cancels a confirmation
 * window, closes an overlay or raises the pause event.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace AlraDor.Independent
{
    public class UIManager : MonoBehaviour
    {
        public delegate void OnPauseMenuStart();

        private readonly List<ViewBase> views = new List<ViewBase>();

        private static Stack<ViewBase> history = new Stack<ViewBase>();
        private static Stack<ViewBase> overlays = new Stack<ViewBase>();

        [SerializeField] private static ViewBase currentTopView;
        /// <summary>
        /// Starts at -1, so the first accepted registration returns token 0 and each later one
        /// returns the next number.
        /// </summary>
        private int currentRegistrationIndex = -1;

        public static UIManager instance;

        private GraphicRaycaster _currentRaycasterOnTop;

        private InputUI input;

        public static event OnPauseMenuStart e_OnPauseMenuStart;
        
        public GraphicRaycaster CurrentRaycasterOnTop => GetCurrentRaycaster();

        /// <summary>
        ///     Computes current raycater on prioritary.
        ///     Only used by the UI.
        /// </summary>
        /// <returns></returns>
        private GraphicRaycaster GetCurrentRaycaster()
        {
            // While up, a confirmation menu takes input priority over any view.
            if (ConfirmationWindowManager.IsConfirmationMenuUp)
            {
                return ConfirmationWindowManager.CurrentRaycaster;
            }
            return _currentRaycasterOnTop;
        }

        private void Awake()
        {
            // The first instance is kept; a later one destroys its own GameObject before it
            // subscribes to input.
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;

            input = new InputUI();
            input.UIControls.Enable();
            input.UIControls.Exit.performed += TryExitView;
        }

        private void OnDestroy()
        {
            if (input != null) input.Disable();
        }

        /// <summary>
        /// Reads instance.views, so UIManager's Awake must run before any view registers. Returns
        /// the new token, or -1 when a registered view has the same IndexToken and canOverride is
        /// false.
        /// </summary>
        public static int RegisterView<T>(T newView, bool canOverride = false) where T : ViewBase
        {
            RemoveNulls();

            var containsToken = false;
            var viewIndex = -1;

            lock (instance.views)
            {
                for (var i = 0; i < instance.views.Count; i++)
                    if (instance.views[i].IndexToken == newView.IndexToken)
                    {
                        containsToken = true;
                        viewIndex = i;
                        break;
                    }


                if (containsToken)
                {
                    if (canOverride)
                    {
                        // The matching view is replaced in place and keeps its position in the
                        // list.
                        instance.views[viewIndex] = newView;
                        instance.currentRegistrationIndex++;
                        return instance.currentRegistrationIndex;
                    }

                    return -1;
                }

                instance.views.Add(newView);
                instance.currentRegistrationIndex++;
                return instance.currentRegistrationIndex;
            }
        }

        public static void UnregisterView(int token)
        {
            RemoveNulls();

            // Stack enumeration runs top to bottom, so Reverse yields bottom-first order and the
            // constructor pushes it back with the same top. A, B, C with C on top, minus B,
            // becomes A, C with C still on top.
            history = new Stack<ViewBase>(history.Where(x => !(x.IndexToken == token)).Reverse());
            overlays = new Stack<ViewBase>(overlays.Where(x => !(x.IndexToken == token)).Reverse());
        }
        
        public static T GetView<T>() where T : ViewBase
        {
            RemoveNulls();

            for (var i = 0; i < instance.views.Count; i++)
            {
                if (instance.views[i] is T tView) return tView;
            }

            return null;
        }

        public static void Show<T>() where T : ViewBase
        {
            RemoveNulls();

            for (var i = 0; i < instance.views.Count; i++)
            {
                if (instance.views[i] is T tView)
                {
                    if (currentTopView != null && currentTopView != tView)
                    {
                        // An overlay leaves the view under it visible; only a non-overlay view
                        // hides it.
                        if (!tView.IsOverlay) currentTopView.Hide();

                        // Views with _rememberInHistory false are not pushed, so closing the next
                        // view cannot return to them.
                        if (currentTopView._rememberInHistory) history.Push(currentTopView);
                    }

                    currentTopView = tView;

                    if (tView.IsOverlay) overlays.Push(tView);

                    tView.Show();

                    // Order follows stack depth: with two overlays already open, a third one makes
                    // Count 3 and gets sortingOrder 18.
                    if (tView.IsOverlay && tView.AdjustOrder) tView.canvas.sortingOrder = 15 + overlays.Count;

                    instance._currentRaycasterOnTop = tView.raycaster;

                    return;
                }
            }
        }

        public static void Hide<T>() where T : ViewBase
        {
            RemoveNulls();

            for (var i = 0; i < instance.views.Count; i++)
            {
                if (instance.views[i] is T tView)
                {
                    // Hiding a view that is not on top leaves the top view and the history alone
                    // and only drops it from the stacks.
                    if (currentTopView == tView)
                    {
                        if (history.Count > 0)
                        {
                            var historyTopView = history.Pop();
                            currentTopView = historyTopView;

                            // The popped view is shown again unless an overlay is closing over a
                            // non-overlay view, which stayed visible beneath it.
                            if (!tView.IsOverlay || historyTopView.IsOverlay) historyTopView.Show();

                            instance._currentRaycasterOnTop = historyTopView.raycaster;
                        }
                        else
                        {
                            currentTopView = null;
                        }
                    }

                    // Remove tView
                    history = new Stack<ViewBase>(history.Where(x => !(x is T)).Reverse());
                    // Every entry of type T leaves both stacks, not only the first; the overlay
                    // filter also drops destroyed views.
                    overlays = new Stack<ViewBase>(overlays.Where(x => !(x is T) && x != null).Reverse());

                    tView.Hide();

                    if (tView.IsOverlay)
                    {
                        var j = 0;
                        // Renumbers the remaining overlays from bottom to top starting at 16,
                        // whatever their AdjustOrder: overlays at 16, 17 and 18 with the middle
                        // one hidden become 16 and 17.
                        overlays.Reverse().ForEach(x =>
                        {
                            j++;
                            x.canvas.sortingOrder = 15 + j;
                        });
                    }

                    break;
                }
            }
        }
        
        public static void HideTopView()
        {
            RemoveNulls();

            // Kept so the removed view can still be filtered out of both stacks after
            // currentTopView is reassigned.
            var removed = currentTopView;
            currentTopView.Hide();
            if (history.Count > 0)
            {
                var historyTopView = history.Pop();

                // This check must read currentTopView before the next line replaces it; otherwise
                // it would test the popped view.
                if (!currentTopView.IsOverlay || historyTopView.IsOverlay) historyTopView.Show();
                
                currentTopView = historyTopView;

                instance._currentRaycasterOnTop = historyTopView.raycaster;
            }
            else
            {
                currentTopView = null;
            }

            // Removes by reference, whereas Hide<T> removes by type.
            history = new Stack<ViewBase>(history.Where(x => x != removed).Reverse());
            overlays = new Stack<ViewBase>(overlays.Where(x => x != removed).Reverse());
        }

        private static void RemoveNulls()
        {
            if (instance == null) return;
            // Unity's overloaded equality makes destroyed views compare equal to null, so they are
            // dropped here even though the references still exist.
            instance.views.RemoveAll(x => x == null);
        }

        /// <summary>
        /// An open confirmation window is cancelled first; otherwise an overlay on top is closed,
        /// and a non-overlay view or no view on top raises the pause event.
        /// </summary>
        private void TryExitView(InputAction.CallbackContext obj)
        {
            if (ConfirmationWindowManager.IsActive)
            {
                ConfirmationWindowManager.Cancel();
                return;
            }
            
            if (currentTopView != null)
            {
                if(currentTopView.IsOverlay) HideTopView();
                else
                {
                    e_OnPauseMenuStart?.Invoke();
                }
            }
            else
            {
                e_OnPauseMenuStart?.Invoke();
            }
        }
    }
}
