/*
 * Asset holding the four dizzy-mode post-processing profiles and a list of camera shake
 * intensities, each looked up by an index stored in the settings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Sirenix.OdinInspector;


[CreateAssetMenu(fileName = "DizzyMode", menuName = "ScriptableObjects/DizzyMode/Config")]
public class DizzyModeConfigSO : SerializedScriptableObject
{
    [SerializeField] private VolumeProfile mild;
    [SerializeField] private VolumeProfile intense;
    [SerializeField] private VolumeProfile extreme;
    [SerializeField] private VolumeProfile vomit;

    [SerializeField, RequiredListLength(MinLength = 1)]
    private List<float> ShakeIntensities;
    
    /// <summary>
    /// Gets the Volume Profile corresponding to the specified index.<br/>
    /// <br/>
    /// 0 - Mild<br/>
    /// 1 - Intense (Default)<br/>
    /// 2 - Extreme<br/>
    /// 3 - Vomit
    /// </summary>
    /// <param name="id">DizzyMode Volume Profile ID</param>
    /// <returns>Volume Profile</returns>
    public VolumeProfile GetProfileById(int id)
    {
        switch (id)
        {
            case 0: return mild;
            case 1: return intense;
            case 2: return extreme;
            case 3: return vomit;
            // Any other id logs an error and falls back to the intense profile, id 1.
            default:
                Debug.LogError("Invalid Dizzy Mode Profile ID: " + id);
                return intense;
        }
    }

    public float GetShakeIntensityByIndex(int index)
    {
        // Out-of-range indices, negative or too large, read entry 1 instead, so the list needs at
        // least two entries for this fallback.
        if (index < 0 || index >= ShakeIntensities.Count)
        {
            return ShakeIntensities[1];
        }
        
        return ShakeIntensities[index];
    }

}
