using System;
using UnityEngine;
using System.IO.MemoryMappedFiles;
using AlraDor;

/// <summary>
/// Static class that handles communication with the HSR and LTS.
/// </summary>
public static class BridgeHandler
{
    #region Properties
    /// <summary>
    /// LTS Bridge.
    /// </summary>
    private static HiBridge _hsrBridge;
    /// <summary>
    /// Responscible for bridging communication between Velmelio software and the underlying hardware
    /// </summary>
    public static HiBridge HsrBridge
    {
        get { return _hsrBridge; }
    }
    /// <summary>
    /// LTS detection area.
    /// </summary>
    public static LTSDetectionArea _detectionArea;
    /// <summary>
    /// Gets the LTS detection area.
    /// </summary>
    public static LTSDetectionArea DetectionArea
    {
        // Null until SetDetectionArea is first called, for example by UpdateBridgeDetectionArea.
        get { return _detectionArea; }
    }
    #endregion
    #region Functions
    /// <summary>
    /// Opens the hardware link. If the constructor throws, _hsrBridge stays null and Terminate and
    /// SetModuleStartInfo will then throw NullReferenceException. A failure is only logged, never
    /// rethrown.
    /// </summary>
    public static void Init()
    {
        try
        {
            _hsrBridge = new HiBridge();
            _hsrBridge.OpenBridge();
        }
        catch (Exception)
        {
            Debug.LogError("Failed to load HSR bridge!");
        }

    }
    /// <summary>
    /// Terminates the bridge communication.
    /// </summary>
    public static void Terminate()
    {
        // Throws if Init never ran or the bridge constructor failed.
        _hsrBridge.CloseBridge();
    }
    /// <summary>
    /// Sets the detection area.
    /// </summary>
    public static void SetDetectionArea(LTSDetectionArea newArea)
    {
        _detectionArea = newArea;
    }
    /// <summary>
    /// Sets the module start info.
    /// </summary>
    /// <param name="code"></param>
    public static void SetModuleStartInfo(int code)
    {
        _hsrBridge.SendModuleStartInfo(code);
    }
    /// <summary>
    /// Obtains the current hit point
    /// </summary>
    /// <returns>The current hit point on the target.</returns>
    public static HitPoint GetBridgeHitPoint()
    {
        // Static call, so it does not depend on Init having succeeded.
        return HiBridge.GetBridgedData();
    }
    #endregion

}
