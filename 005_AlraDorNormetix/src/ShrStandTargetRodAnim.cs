/*
 * Animates the stand's iron rod in two legs. Animate swings it from the inactive to the armed
 * local angles over the given time, and Update then reverses it toward inactive over half that
 * time. The end event fires at the turn point, not at the final stop.
 */
using UnityEngine;

namespace AlraDor.Normetix
{
    public class ShrStandTargetRodAnim : MonoBehaviour
    {
        [SerializeField] Vector3 inactiveLocalEuler;
        [SerializeField] Vector3 armedLocalEuler;
        public delegate void OnAnimationEnd();
        public event OnAnimationEnd e_OnAnimationEnd;

        float _transitionTime = 0;
        float _timeFromStart = 0;
        bool animating = false;
        Vector3 _desiredEuler;
        Vector3 _startEuler;
        bool onWayback = false;

        void Update()
        {
            if (animating)
            {
                _timeFromStart += Time.deltaTime;

                // The weight 1 − t/T falls from 1 to 0, moving the rod from start to desired.
                // Vector3.Lerp clamps the weight, so an overshoot on the last frame stays at the
                // desired pose.
                transform.localEulerAngles = Vector3.Lerp(_desiredEuler, _startEuler, 1 - _timeFromStart / _transitionTime);

                if (_timeFromStart > _transitionTime)
                {
                    onWayback = !onWayback;
                    if (onWayback)
                    {
                        // Example: Animate(1) gives 1 s out to the armed pose and 0.5 s back.
                        // Start and desired are swapped so the same lerp runs in reverse.
                        _transitionTime *= 0.5f;
                        var temp = _desiredEuler;
                        _desiredEuler = _startEuler;
                        _startEuler = temp;
                        _timeFromStart = 0;

                        e_OnAnimationEnd?.Invoke();
                    }
                    else
                    {
                        animating = false;
                        _timeFromStart = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Calling this during an animation drops the current leg; the next frame starts again from
        /// the inactive angles.
        /// </summary>
        public void Animate(float transitionTime)
        {
            _desiredEuler = armedLocalEuler;
            _startEuler = inactiveLocalEuler;
            _timeFromStart = 0;
            _transitionTime = transitionTime;
            onWayback = false;
            animating = true;
        }
    }
}
