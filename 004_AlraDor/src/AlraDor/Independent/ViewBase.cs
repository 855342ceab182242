/*
 * Base for every view that UIManager switches between. Awake registers the view and keeps the
 * returned token, runs the subclass Init, then finds the CanvasGroup, the Canvas and its
 * GraphicRaycaster; OnDestroy removes the token from UIManager's stacks. Show and Hide use one of
 * three ways to change visibility: a feedback player, the CanvasGroup, or activating the
 * GameObject. Each runs PreShow or PreHide first, then sets isActive and calls OnShow or OnHide.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.UI;

using AlraDor.Utility;

namespace AlraDor.Independent
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(CanvasGroup))]
    public abstract class ViewBase : MonoBehaviour
    {
        /// <summary>
        /// When the view is an overlay, this lets UIManager set its canvas sorting order on show.
        /// </summary>
        [SerializeField] private bool _adjustOrder = true;
        [SerializeField] private bool _isOverlay;
        [SerializeField] private bool _hasFeelStartup;
        [SerializeField] private MMF_Player startPlayer;
        [SerializeField] private bool _hasFeelHide;
        [SerializeField] private MMF_Player hidePlayer;
                
        [SerializeField] protected bool _usesCanvasGroups = true;
        /// <summary>
        /// Passed to RegisterView as canOverride, and also read by UIManager to decide whether this
        /// view goes onto history.
        /// </summary>
        [SerializeField] public bool _rememberInHistory = true;
        public CanvasGroup cg;
        protected bool isActive;

        private int              _indexToken = -1;
        public Canvas            canvas;
        [SerializeField] public GraphicRaycaster raycaster;
        public int IndexToken => _indexToken;

        public bool IsOverlay => _isOverlay;

        public bool AdjustOrder => _adjustOrder;
        
        protected virtual void Awake()
        {
            // UIManager.instance must already exist, since RegisterView reads its view list.
            _indexToken = UIManager.RegisterView(this, _rememberInHistory);

            // Runs before cg, canvas and raycaster are assigned, so Init cannot rely on them.
            Init();

            cg = gameObject.GetComponent<CanvasGroup>();

            // The view's own Canvas is preferred; otherwise one is looked up among the parents.
            if (!TryGetComponent(out canvas)) 
                canvas = this.transform.GetComponentInParent<Canvas>(10);

            if (canvas == null)
            {
                // A view without a canvas fails in Awake rather than at its first Show.
                throw new System.EntryPointNotFoundException("Canvas was not found.");
            }

            // Null when the canvas has no GraphicRaycaster; UIManager stores it as the top
            // raycaster all the same.
            raycaster = canvas.GetComponent<GraphicRaycaster>();
        }

        protected virtual void OnDestroy()
        {
            UIManager.UnregisterView(_indexToken);
        }

        protected abstract void Init();

        public void Show()
        {
            PreShow();

            if (_hasFeelStartup)
            {
                // A hide animation still playing is stopped so it does not run alongside the show.
                if (hidePlayer != null && hidePlayer.IsPlaying) hidePlayer.StopFeedbacks();
                
                startPlayer.PlayFeedbacks();
                // Input is enabled at once, and alpha is left to the feedback player.
                cg.interactable = true;
                cg.blocksRaycasts = true;
            }
            else if (_usesCanvasGroups)
            {
                cg.alpha = 1;
                cg.interactable = true;
                cg.blocksRaycasts = true;
            }
            else
            {
                // Uses Unity's null check for a destroyed view: the view unregisters and returns
                // without setting isActive or calling OnShow.
                if (gameObject == null)
                {
                    UIManager.UnregisterView(_indexToken);
                    return;
                }
                gameObject.SetActive(true);
            }

            isActive = true;

            OnShow();
        }

        public void Hide()
        {
            PreHide();
            if (_hasFeelHide)
            {
                if (startPlayer != null && startPlayer.IsPlaying) startPlayer.StopFeedbacks();
                
                hidePlayer.PlayFeedbacks();
                
                // No user input
                cg.interactable = false;
                cg.blocksRaycasts = false;
            }
            else if (_usesCanvasGroups)
            {
                cg.interactable = false;
                cg.blocksRaycasts = false;
                cg.alpha = 0;
            }
            else
            {
                gameObject.SetActive(false);
            }

            isActive = false;

            OnHide();
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        protected virtual void PreShow()
        {
        }

        protected virtual void PreHide()
        {
        }
    }
}
