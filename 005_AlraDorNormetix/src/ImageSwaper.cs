/*
 * Cycles a set of sprites through one image with a fade. An async loop waits _delaySwapImageTime
 * seconds, raises imageTransitionActive, waits _swapImageTime, then starts itself again, while
 * Update runs the fade whenever the flag is set. With the defaults of 5 and 1 seconds, a new image
 * appears about every 6 seconds. The token is cancelled on disable or destroy and never recreated,
 * and Awake is the only place the loop starts.
 */
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace AlraDor.Normetix
{
    public class ImageSwaper : MonoBehaviour
    {
        [SerializeField] bool _swapImages = true;
        [SerializeField] float _delaySwapImageTime = 5f;
        [SerializeField] float _swapImageTime = 1f;
        [SerializeField] AnimationCurve _imageSwapAnimationCurve;
        [SerializeField] CanvasGroup _imageShowerGroup;
        [SerializeField] Image _imageShower;
        [SerializeField] Sprite[] _imagesToShow;
        CancellationTokenSource tokenSource;
        private void Awake()
        {
            // Needs at least one sprite when swapping is on; the first is shown before the loop
            // starts.
            tokenSource = new CancellationTokenSource();
            if (_swapImages)
            {
                _imageShower.sprite = _imagesToShow[0];
                StartImageSwaping();
            }
        }
        void OnDestroy()
        {
            tokenSource.Cancel();

        }
        void OnDisable()
        {
            tokenSource.Cancel();

        }
        bool imageTransitionActive = false;
        float elapsedImageTransitTime = 0f;
        bool swapedImages = false;
        /// <summary>
        /// Alpha follows the curve over the normalized transition time. The sprite changes once,
        /// just past 45 percent, and after 100 percent alpha returns to 1 and the state resets for
        /// the next cycle.
        /// </summary>
        void Update()
        {
            if(imageTransitionActive)
            {
                elapsedImageTransitTime+= Time.deltaTime;
                var percentage = elapsedImageTransitTime/_swapImageTime;
                var val = _imageSwapAnimationCurve.Evaluate(percentage);
                _imageShowerGroup.alpha = val;
                if(percentage > 0.45f && !swapedImages)
                {
                    swapedImages = true;
                    _imageShower.sprite = GetNextSprite();
                }
                if(percentage > 1)
                {
                    _imageShowerGroup.alpha = 1;
                    elapsedImageTransitTime = 0;
                    imageTransitionActive = false;
                    swapedImages = false;
                }
            }
        }
        /// <summary>
        /// Returns the sprite after the one shown, wrapping from the last to the first; a shown
        /// sprite missing from the array gives index -1 + 1 = 0, the first sprite.
        /// </summary>
        public Sprite GetNextSprite()
        {
            Sprite next = null;
            if(_imagesToShow.Length == 1)
            {
                next = _imagesToShow[0];
            }
            else
            {
                var index = System.Array.IndexOf(_imagesToShow, _imageShower.sprite) + 1;
                if(index >= _imagesToShow.Length)
                {
                    index = 0;
                }
                next = _imagesToShow[index];
            }
            return next;
        }
        /// <summary>
        /// The delays are not tied to the token, so a cancellation takes effect only once the
        /// current delay ends. The recursive call is not awaited, so each cycle runs as a new task.
        /// </summary>
        public async Task StartImageSwaping()
        {
            if(tokenSource.IsCancellationRequested)
            {
                return;
            }
            await Task.Delay((int)(_delaySwapImageTime * 1000));
            if(tokenSource.IsCancellationRequested)
            {return;}
            elapsedImageTransitTime = 0;
            swapedImages = false;
            imageTransitionActive = true;
            await Task.Delay((int)(_swapImageTime * 1000));
            if(tokenSource.IsCancellationRequested)
            {return;}
            StartImageSwaping();
        }
    }
}
