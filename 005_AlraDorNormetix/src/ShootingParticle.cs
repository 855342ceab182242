/*
 * Animates a floating text. On Awake it copies the base direction and speed, optionally randomises
 * them, and schedules its own destruction after _lifeTime. Every frame it moves by movementVector
 * times speed and, if enabled, tints the text along a gradient according to how much of its
 * lifetime has passed.
 */
using UnityEngine;
using TMPro;

namespace AlraDor.Normetix
{
    [RequireComponent(typeof(TMP_Text))]
    public class ShootingParticle : MonoBehaviour
    {
        [SerializeField] private Vector3 _movementVector;
        [SerializeField] private float _lifeTime = 0.8f;
        [SerializeField] private float _speed;
        [SerializeField] private bool _useGradient;
        [SerializeField] private bool _randomizeDirection;
        [SerializeField] private bool _randomizeSpeed;
        [SerializeField] private bool _randomizeMovementVectorIntensity;

        /// <summary>
        /// These hold min and max values for Random.Range. The default of (1, 1) leaves the value
        /// unchanged.
        /// </summary>
        [SerializeField] private Vector2 _xAxisRandomizer = new Vector2(1, 1);
        [SerializeField] private Vector2 _yAxisRandomizer = new Vector2(1, 1);
        [SerializeField] private Vector2 _speedRandomizer = new Vector2(1, 1);

        [SerializeField] private Gradient _gradient;

        /// <summary>
        /// These are runtime copies, so the serialized base values stay untouched by the
        /// randomisation.
        /// </summary>
        [SerializeField] private Vector3 movementVector;
        [SerializeField] private float speed;

        [SerializeField] float timeSinceCreation;

        TMP_Text text;
        private void Awake()
        {
            timeSinceCreation = 0f;

            movementVector = _movementVector;
            speed = _speed;

            text = gameObject.GetComponent<TMP_Text>();

            Destroy(this.gameObject, _lifeTime);

            if (_randomizeDirection)
            {
                // Integer Random.Range excludes its maximum, so each axis independently flips sign
                // with an even chance. The z component is set to 0.
                int randomizedModifierX = Random.Range(0, 2) == 1 ? 1 : -1;
                int randomizedModifierY = Random.Range(0, 2) == 1 ? 1 : -1;
                movementVector = new Vector3(movementVector.x * randomizedModifierX, movementVector.y * randomizedModifierY, 0);
            }
            if (_randomizeMovementVectorIntensity)
            {
                movementVector.x *= Random.Range(_xAxisRandomizer.x, _xAxisRandomizer.y);
                movementVector.y *= Random.Range(_yAxisRandomizer.x, _yAxisRandomizer.y);
            }
            if (_randomizeSpeed)
            {
                speed *= Random.Range(_speedRandomizer.x, _speedRandomizer.y);
            }

        }

        private void Update()
        {
            timeSinceCreation += Time.deltaTime;
            // The value runs from 0 at spawn to about 1 at destruction. For example, 0.4 s into a
            // 0.8 s lifetime gives 0.5.
            float lifetimePercentage  = timeSinceCreation / _lifeTime;

            if(_useGradient)
            {
                text.color = _gradient.Evaluate(lifetimePercentage);
            }

            // Translate moves in the object's own local space by default.
            transform.Translate(movementVector * speed);
        }
    }
}
