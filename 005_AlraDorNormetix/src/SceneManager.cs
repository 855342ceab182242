/*
 * Holds a serialized list of URP camera data and, on destroy, removes OnRenderingChanged from
 * SettingsManager's rendering-change event. Because the class shares Unity's name, other code here
 * calls Unity's SceneManager fully qualified.
 */
using QFSW.QC;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace AlraDor.Normetix
{
    public class SceneManager : MonoBehaviour
    {
        [SerializeField] private List<UniversalAdditionalCameraData> camData = new List<UniversalAdditionalCameraData>();

        private void Start()
        {
        }

        private void OnDestroy()
        {
            SettingsManager.e_RenderingSettingChanged -= OnRenderingChanged;
        }

        private void OnRenderingChanged()
        {
        }
    }
}
