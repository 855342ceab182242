/*
 * Spawns a points text at a hit's screen position on a canvas tagged ParticleCanvas. It works
 * through a static helper object that is created on first use. The helper loads the text prefab
 * and finds the canvas the first time they are needed.
 */
using UnityEngine;
using TMPro;

namespace AlraDor.Normetix
{
    public class ShootingTextParticles : MonoBehaviour
    {
        private TMP_Text _textToDisplay;
        private Canvas _particleCanvas;

        private static ShootingTextParticles _localHelper;

        public static void SpawnParticle(RaycastHit hit, int points)
        {
            // Unity's == null is also true for a destroyed helper, so a fresh helper is created in
            // that case.
            if (_localHelper == null)
            {
                _localHelper = new GameObject("Shooting_Particle_Text_Helper", typeof(ShootingTextParticles)).GetComponent<ShootingTextParticles>();
            }
            _localHelper.HitRegistered(hit, points);
        }

        private void Init()
        {
            if (_textToDisplay is null)
            {
                _textToDisplay = Resources.Load<GameObject>("UI/ShootingText").GetComponent<TMP_Text>();
            }
            if (_particleCanvas is null)
            {
                _particleCanvas = GameObject.FindWithTag("ParticleCanvas").GetComponent<Canvas>();
            }
        }

        private void HitRegistered(RaycastHit hit, int points)
        {

            // Init runs again whenever either reference is missing.
            if (_textToDisplay == null || _particleCanvas == null)
            {
                Init();
            }

            // The hit point is converted to screen pixels through the main camera. Those pixel
            // coordinates are used directly as the position of the spawned text under the canvas.
            Vector2 pos = Camera.main.WorldToScreenPoint(hit.point);

            var obj =  Instantiate(_textToDisplay.gameObject, pos, Quaternion.identity, _particleCanvas.transform);
            obj.GetComponent<TMP_Text>().SetText(points.ToString());
        }
    }
}
