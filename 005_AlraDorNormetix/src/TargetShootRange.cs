using AlraDor.NormetixCore;
using Sirenix.Utilities;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace AlraDor.Normetix
{
  /// <summary>
  /// This target class servers a functionality of putting the target into a motion - either vertically 
  /// or horizontally, changing the position of the target (left/right) and setting a cover to the front of the target.
  /// </summary>
  public class TargetShootRange : TargetBase
  {
    [Header("Proparties")]
    [SerializeField]
    private float moveingVelocity = 1.5f;

    [SerializeField]
    private float horizontalMovmentSize = 1.5f;

    [SerializeField]
    public Vector3 spawnOffset = new Vector3(0, 0, 0);

    [Header("Debug")]

    [SerializeField]
    private bool isMoving;
    
    [SerializeField]
    private Vector3 currentPosition;
    
    [SerializeField]
    private Vector3 desiredPosition;
    
    [SerializeField]
    private TargetMovingAxis movementAxis;
    
    [SerializeField]
    private Vector3 horizontalMovementDesiredPosition;

    [Header("Points")]
    
    [SerializeField]
    protected bool evaluatePoints = true;


    [SerializeField]
    private ShrTargetSettings shrTargetSettings = new ShrTargetSettings();

    [SerializeField]
    public Transform _previewCameraPosition;
    
    [SerializeField]
    private Transform _coverSpawnPosition;

    [SerializeField]
    protected GameObject _analysisCameraPosition;
    
    [SerializeField]
    protected GameObject _analysisCameraLookAt;

    private Vector3 targetDefaultPosition;

    public delegate void OnPointsRecived(int points);
    
    public static event OnPointsRecived e_OnPointsRecivedEvent;

    private enum TargetMovingAxis
    {
      X = 0,
      Z = 1,
    }

    protected void Awake()
    {
      settings = ShootingRangeManager.GetSettings();
      targetSettings = ShootingRangeManager.GetTargetSettings();

      // The sway target is built from targetDefaultPosition before UpdateDefaultPositions runs, so
      // on the first Awake it starts at x = 0 + horizontalMovmentSize. The manager's
      // UpdateDefaultPositions(spawn position) then moves it beside the spawn position.
      horizontalMovementDesiredPosition = new Vector3(targetDefaultPosition.x + horizontalMovmentSize, 0, 0);

      UpdateDefaultPositions();
    }

    protected void Start()
    {
      currentPosition = transform.position;

      desiredPosition = currentPosition;
    }

    private void OnValidate()
    {
      try
      {
        if (movementAxis == TargetMovingAxis.X)
        {
          desiredPosition.x = Mathf.Clamp(desiredPosition.x, settings.MinPos, settings.MaxPos);
        }
        else
        {
          desiredPosition.z = Mathf.Clamp(desiredPosition.z, settings.MinPos, settings.MaxPos);
        }
      }
      catch (System.NullReferenceException) { }
    }

    protected void Update()
    {
      if (isMoving)
      {
        // The approach runs at a fixed 10 units per second; moveingVelocity applies only to the
        // sideways sway.
        transform.position = Vector3.MoveTowards(transform.position, desiredPosition, 10 * Time.deltaTime);

        currentPosition = transform.position;

        // Exact equality is reliable here because MoveTowards returns the target itself once the
        // remaining distance is within one step.
        if (currentPosition == desiredPosition)
        {
          isMoving = false;
        }
      }

      // The sway runs every frame, even while MoveTo is still moving the target, and it overrides
      // only the x axis.
      if (shrTargetSettings.horizontalMovement && shrTargetSettings._targetSO.AllowHorizontalMovement)
      {
        float multiplier = 1f;

        //Return if we are in a none velocity mode
        if (shrTargetSettings.velocityMode == ShrTargetSettings.MovingVelocityMode.None)
          return;

        else if (shrTargetSettings.velocityMode == ShrTargetSettings.MovingVelocityMode.Slow)
          multiplier *= .5f;

        else if (shrTargetSettings.velocityMode == ShrTargetSettings.MovingVelocityMode.Medium)
          multiplier *= .75f;

        else if (shrTargetSettings.velocityMode == ShrTargetSettings.MovingVelocityMode.Fast)
          multiplier *= 1;

        // Matching y and z to the current position keeps MoveTowards working on x alone, so the
        // speed is not split across other axes.
        horizontalMovementDesiredPosition.y = transform.position.y;
        horizontalMovementDesiredPosition.z = transform.position.z;

        // At Medium the step is 1.5 * 0.75 = 1.125 units per second, and at Slow it is 0.75.
        float newPos = Vector3.MoveTowards(transform.position, horizontalMovementDesiredPosition, moveingVelocity * multiplier * Time.deltaTime).x;

        transform.position = new Vector3(newPos, transform.position.y, transform.position.z);

        // The sway bounces between defaultX + size and defaultX - size; the flip compares against
        // the default x, not against the current side.
        if (transform.position.x == horizontalMovementDesiredPosition.x)
        {
          if (horizontalMovementDesiredPosition.x > targetDefaultPosition.x)
            horizontalMovementDesiredPosition = new Vector3(targetDefaultPosition.x - horizontalMovmentSize, 0, 0);
          else
            horizontalMovementDesiredPosition = new Vector3(targetDefaultPosition.x + horizontalMovmentSize, 0, 0);
        }
      }

      //If motion and horizontal motion are 0, always set to the default position
      if (shrTargetSettings.velocityMode == ShrTargetSettings.MovingVelocityMode.None)
        transform.position = new Vector3(targetDefaultPosition.x, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Called by the ShootingRangeEngine as a way to set the specific settings for the target.
    /// </summary>
    /// <param name="settings">The settings that manage the target's behavior</param>
    public void SetTargetSettings(ShrTargetSettings settings)
    {
      //Assign settings
      shrTargetSettings = settings;

      // Each call adds ChangeCover to the delegate; PrepareForTargetChange clears it so repeated
      // calls do not stack handlers.
      shrTargetSettings.coverModeChanged += ChangeCover;

      // Runs at once so the cover matches the new settings even when the mode has not changed.
      ChangeCover();
    }

    /// <summary>
    /// A class meant for housing the settings for a target.
    /// </summary>
    [System.Serializable]
    public class ShrTargetSettings
    {
      public GeneralDelegate coverModeChanged;

      public ShrTargetSO _targetSO;

      public MovingVelocityMode velocityMode;
      public CoverModeEnm CoverMode
      {
        get { return _coverMode; }
        set
        {
          // Setting the same mode raises no event, so ChangeCover runs only on a real change.
          if (value == _coverMode)
            return;

          _coverMode = value;
          coverModeChanged?.Invoke();
        }
      }
      private CoverModeEnm _coverMode;

      /// <summary>
      /// Sway is on for every mode except None.
      /// </summary>
      public bool horizontalMovement
      {
        get
        {
          if (velocityMode == MovingVelocityMode.None)
            return false;
          else
            return true;
        }
      }

      public enum MovingVelocityMode
      {
        None = 0,
        Slow = 1,
        Medium = 2,
        Fast = 3,
      }

      public enum CoverModeEnm
      {
        None = 0,
        Quarter = 1,
        Half = 2,
        Bottom = 3,
        Windowed = 4,
      }

      //This delegate gets called when the cover modes are changed

      public delegate void GeneralDelegate();

      public void PrepareForTargetChange()
      {
        coverModeChanged = null;
      }

      /// <summary>
      /// A target to set a specific value without knowing it's type via reflection.
      /// </summary>
      /// <param name="name"></param>
      /// <param name="val"></param>
      public void ChangeValuesInData(string name, object val)
      {
        // Only public fields are matched; properties such as CoverMode are never found, so setting
        // them through this path throws.
        var field = GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                             .Where(x => x.Name == name)
                             .FirstOrDefault();

        if (field == null)
        {
          Debug.LogError("Could not find member " + name + " in Target shooting range settings");

          throw new System.Exception("Could not find member via reflection");
        }

        field.SetMemberValue(this, val);
      }
    }
    #region FunctionalityAPI

    private GameObject _currentCover;
    private ShootingRangeSettings settings;
    private ShrTargetSettings targetSettings;

    public void ChangeCover()
    {
      if (!shrTargetSettings._targetSO.AllowCover)
        return;

      //Get the cover ID index
      int coverIndex = (int)shrTargetSettings.CoverMode - 1;

      // The old cover is destroyed first, so switching to None still removes it.
      if (_currentCover != null)
      {
        Destroy(_currentCover);

        _currentCover = null;
      }

      if (coverIndex < 0)
        return;

      // The holder must have at least as many objects as the largest cover enum value; Windowed
      // needs 4.
      _currentCover = Instantiate(shrTargetSettings._targetSO._coverHolder.Objects[coverIndex], _coverSpawnPosition);
    }

    #endregion

    #region Animation

    /// <summary>
    /// Get's the camera body to be exposed to the cinemachine for the pannover animation
    /// </summary>
    /// <param name="follow"></param>
    /// <param name="lookAt"></param>
    public void GetAnalysisCamBody(out GameObject follow, out GameObject lookAt)
    {
      follow = _analysisCameraPosition;

      lookAt = _analysisCameraLookAt;
    }

    #endregion

    #region Functionality

    /// <summary>
    /// Resets the target to its default position.
    /// </summary>
    public void ForceReset()
    {
      IResettableTarget resettable;

      if (TryGetComponent(out resettable))
      {
        resettable.ResetToDefaultPosition();
      }
    }

    public void PointsRecived(int points)
    {
      //Return if we no longer evaluate targets
      if (!evaluatePoints)
        return;

      // The event is static, so every subscriber receives the points of every target.
      e_OnPointsRecivedEvent?.Invoke(points);
    }

    /// <summary>
    /// Moves the object to a desired position.
    /// </summary>
    /// <param name="position"></param>
    public void MoveTo(Vector3 position)
    {
      desiredPosition = position;

      isMoving = true;
    }

    //Distance  checking
    /// <summary>
    /// Moves the object to a desired position but limits it to the threshholds set up in the
    /// given ShouotingRangeSettings that are passed to the ShootingRangeManager.
    /// </summary>
    /// <param name="distance">The distance.</param>
    /// <param name="relative">Whether the distance we should move is relative.</param>
    public void MoveTo(float distance, bool relative = true)
    {
      float pos = 0;

      // The clamp is applied to desiredPosition, not to the live position, so repeated relative
      // calls build on the last goal.
      if (relative && movementAxis == TargetMovingAxis.X)
        pos = Mathf.Clamp(desiredPosition.x + distance, settings.MinPos, settings.MaxPos);

      else if (relative && movementAxis == TargetMovingAxis.Z)
        pos = Mathf.Clamp(desiredPosition.z + distance, settings.MinPos, settings.MaxPos);

      else if (!relative)
        pos = Mathf.Clamp(settings.MinPos + distance, settings.MinPos, settings.MaxPos);

      if (movementAxis == TargetMovingAxis.X)
      {
        desiredPosition.x = pos;
      }
      else
      {
        desiredPosition.z = pos;
      }

      isMoving = true;
    }

    /// <summary>
    /// Instantly moves the object away or closer to the player by the given distance,
    /// limited to the thresholds of the shooting range settings.
    /// </summary>
    /// <param name="distance"></param>
    public void MoveToForced(float distance)
    {
      // A zero distance leaves any MoveTo in progress untouched.
      if (distance == 0)
        return;

      //This prevents the Update function from moving the object.
      isMoving = false;

      if (movementAxis == TargetMovingAxis.X)
        transform.position = new Vector3(Mathf.Clamp(transform.position.x + distance, settings.MinPos, settings.MaxPos), transform.position.y, transform.position.z);
      else
        transform.position = new Vector3(transform.position.x, transform.position.y, Mathf.Clamp(transform.position.z + distance, settings.MinPos, settings.MaxPos));

      // desiredPosition is left as it was, so a later relative MoveTo measures from the old goal.
      currentPosition = transform.position;
    }

    //Stores the default position of the target
    public void UpdateDefaultPositions()
    {
      targetDefaultPosition = transform.position;
    }

    public void UpdateDefaultPositions(Vector3 forcesPosition)
    {
      targetDefaultPosition = forcesPosition;
      horizontalMovementDesiredPosition = new Vector3(targetDefaultPosition.x + horizontalMovmentSize, 0, 0);
    }

    #endregion
  }
}
