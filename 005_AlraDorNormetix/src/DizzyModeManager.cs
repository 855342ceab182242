/*
 * Fades a dizzy effect in and out: a Volume created at Awake gets a profile from the config, and
 * Update moves its weight and the dizzy camera's Perlin noise amplitude linearly from a start to
 * an end value over 2.5 seconds. ActivateDizzyMode and DeactivateDizzyMode only set the start and
 * end values and restart the timer, reading the profile and shake indices from SettingsManager.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Rendering;

public class DizzyModeManager : MonoBehaviour
{
    [SerializeField] private CinemachineVirtualCamera dizzyModeCamera;
    [SerializeField] private DizzyModeConfigSO config;
    [SerializeField] private GameObject postProcessingVolumeHolder;
    private Volume vol;
    private CinemachineBasicMultiChannelPerlin shake;

    const float DIZZY_TRANSITION_TIME = 2.5f;

    void Awake()
    {
        
        // Any holder set in the inspector is replaced by a new, empty GameObject that carries the
        // created Volume.
        postProcessingVolumeHolder = new GameObject("DizzyModeHolder");
        
        vol = postProcessingVolumeHolder.AddComponent<Volume>();
        shake = dizzyModeCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
    }


    bool dizzyTransition = false;
    float dizzyCurrentTransitionTime = 0;
    float startWeightPosition = 0;
    float endWeightPosition = 0;
    float startShakePosition = 0;
    float endShakePosition = 0;

    void Update()
    {
        
        if(!dizzyTransition)
            return;
            
        dizzyCurrentTransitionTime += Time.deltaTime;
        // t is elapsed time over 2.5 s, and Mathf.Lerp clamps it to 1; for example, at 1.25 s the
        // weight is halfway from start to end.
        vol.weight = Mathf.Lerp(startWeightPosition, endWeightPosition, dizzyCurrentTransitionTime / DIZZY_TRANSITION_TIME);

        shake.m_AmplitudeGain = Mathf.Lerp(startShakePosition, endShakePosition,
            dizzyCurrentTransitionTime / DIZZY_TRANSITION_TIME);

        // The last frame lands on the end values because of the clamp, and then the transition
        // stops.
        if (dizzyCurrentTransitionTime >= DIZZY_TRANSITION_TIME)
        {
            dizzyTransition = false;
            dizzyCurrentTransitionTime = 0;
        }

    }

    
    
    /// <summary>
    /// Activates the dizzy mode effect.
    /// </summary>
    public void ActivateDizzyMode()
    {
        if (vol == null || dizzyModeCamera == null || config == null)
        {
            Debug.LogError("Dizzy Mode Manager is not properly initialized!");
            return;
        }

        if (!SettingsManager.Data.DizzyMode.IsEnabled)
        {
            return;
        }
        

        VolumeProfile profile = config.GetProfileById(SettingsManager.Data.DizzyMode.EffectIntensityIndex);
        
        vol.profile = profile;
        float intensity = config.GetShakeIntensityByIndex(SettingsManager.Data.DizzyMode.ShakeIntensityIndex);

        dizzyTransition = true;
        // Starting from 0 each time means a call during a running fade jumps back to zero weight
        // and shake.
        dizzyCurrentTransitionTime = 0;
        startWeightPosition = 0;
        endWeightPosition = 1;
        startShakePosition = 0;
        endShakePosition = intensity;
    }
    
    /// <summary>
    /// Deactivates the dizzy mode effect.
    /// </summary>
    public void DeactivateDizzyMode()
    {
        
        if (vol == null || dizzyModeCamera == null || config == null)
        {
            Debug.LogError("Dizzy Mode Manager is not properly initialized!");
            return;
        }
        // With the setting off, only an effect that was faded in is faded out again; switching
        // the setting off while the effect is on does not leave it on.
        if (!SettingsManager.Data.DizzyMode.IsEnabled && endWeightPosition == 0)
        {
            return;
        }

        dizzyTransition = true;
        dizzyCurrentTransitionTime = 0;
        startWeightPosition = 1;
        endWeightPosition = 0;
        // The fade-out starts from the shake given by the current settings, not from the live
        // amplitude.
        startShakePosition = config.GetShakeIntensityByIndex(SettingsManager.Data.DizzyMode.ShakeIntensityIndex);
        endShakePosition = 0;
    }
    
}
