using System;
using System.Collections;
using System.Collections.Generic;
using AlraDor.Utility;
using MoreMountains.Feedbacks;
using QFSW.QC;
using UnityEngine;

namespace AlraDor.Normetix
{
  /// <summary>
  /// One arena sector. It decides which targets appear, tracks when they are down, and reports
  /// clearance. Clearance can be delayed by a minimum wait or a completion delay.
  /// </summary>
  public class CqbSector : MonoBehaviour
  {
    public delegate void GeneralEvent();

    [SerializeField,Min(0)]
    public int _sectorNumber = 0;

    public int SectorNumber => _sectorNumber;

    /// <summary>
    /// Subscribers are dropped on deactivate and reset, so they must subscribe again for each
    /// activation.
    /// </summary>
    public event GeneralEvent e_OnSectorCleared;
    /// <summary>
    /// Static event, shared by every sector.
    /// </summary>
    public static event GeneralEvent e_OnNoShootHit;

    [SerializeField]
    private List<CqbTargetBase> alwaysActivate = new List<CqbTargetBase>();
    [SerializeField]
    private List<CqbSectorTargetRule> sectorTargetRules = new List<CqbSectorTargetRule>();

    [SerializeField]
    private MMF_Player OnSectorActivatedEvent;

    [SerializeField]
    private MMF_Player OnSectorDeactivatedEvent;

    [SerializeField]
    private MMF_Player OnSectorResetEvent;

    [SerializeField]
    private MMF_Player OnSectorTransitionCompleted;

    [SerializeField,Tooltip("Transition sector has only certain chance of enabling it self.If it is not activated next sector will begin immediately.")]
    private bool isTransitionSector = false;

    [SerializeField]
    private CqbSectorWait sectorWaitMode;

    [SerializeField,Tooltip("If true transition to next sector will be delayed by specified seconds. This only applies when there are shoot targets in a designated sector.")]
    private bool waitOnSectorCompletition;
    /// <summary>
    /// Percent chance, from 1 to 100, that a transition sector stops instead of passing straight
    /// through.
    /// </summary>
    [SerializeField]
    private float transitionInterruptChance = 20;
    [SerializeField]
    private float sectorWaitTime = 1.5f;
    [SerializeField]
    private float sectorCompletitionWaitTime = 0.5f;

    private int _targetEndurance = 1;

    private HashSet<CqbTargetBase> allTargets;

    [SerializeField,Tooltip("Which targets were activated by sector.")]
    public List<CqbTargetBase> sectorActivatedTargets;
    bool willTransit;
    [SerializeField,Tooltip("If true sector is waiting for minimum clearance time.")]
    bool isOnWait = false;
    [SerializeField,Tooltip("If true sector was cleared before minimum time passed.")]
    bool requestedSectorClear = false;
    bool finishedTransition = false;
    bool clearedAllTargets = false;

    /// <summary>
    /// The target set is the union of the always-active targets and all rule targets, with
    /// duplicates merged.
    /// </summary>
    private void Awake()
    {
      allTargets = new HashSet<CqbTargetBase>(alwaysActivate);
      foreach (var rule in sectorTargetRules)
      {
        foreach (var target in rule.ruleTargets)
        {
          allTargets.Add(target);
        }
      }
    }

    private void Start()
    {
      foreach (CqbTargetBase target in allTargets)
      {
        target.Initialize(this);
      }
    }

    /// <summary>
    /// Activate sector.
    /// </summary>
    public void ActivateSector()
    {
      // Transition sectors that pass through show no targets.
      if (isTransitionSector == false || willTransit == false && isTransitionSector == true)
      {
        foreach (CqbTargetBase target in sectorActivatedTargets)
          if (target.ActivateMode == CqbTargetBase.TargetActivation.SectorActivate && target.IsActive)
            target.ShowTarget();
      }

      OnSectorActivatedEvent?.PlayFeedbacks();
    }

    /// <summary>
    /// Called when sector target goes down.
    /// </summary>
    public void OnSectorTargetDown()
    {
      // Checks every sector target, not only the activated ones. Clearance waits until the
      // transition has finished, so targets downed mid-move are counted on arrival.
      bool allTargetsAreDown = true;
      foreach (var target in allTargets)
      {
        if (target.IsAlive)
        {
          allTargetsAreDown = false;
          break;
        }
      }
      if (allTargetsAreDown)
      {
        clearedAllTargets = true;
        if (finishedTransition)
        {
          if (waitOnSectorCompletition)
          {
            StartCoroutine(WaitForCompletitionLock());
          }
          else
          {
            SectorCleared();
          }
        }
      }
    }

    /// <summary>
    /// Called when sector transitions are completed.
    /// </summary>
    public void OnTransitionToSectorCompleted()
    {
      // A sector that passes through clears as soon as the camera arrives.
      finishedTransition = true;
      if (isTransitionSector && willTransit)
      {
        SectorCleared();
        return;
      }
      foreach (CqbTargetBase target in sectorActivatedTargets)
        if (target.ActivateMode == CqbTargetBase.TargetActivation.TransitionComplete && target.IsActive)
          target.ShowTarget();

      // With no shoot targets alive, the sector clears by itself after sectorWaitTime, unless
      // they all fell during the transition and the sector clears below right away.
      if (HasShootDownTarget() == false && !clearedAllTargets)
        StartCoroutine(WaitDelayForNoShootTargets());

      // Unlike the other feedbacks, this one has no null check, so it must be assigned.
      OnSectorTransitionCompleted.PlayFeedbacks();
      if (isOnWait)
        StartCoroutine(WaitForMinimumSectorDelay());
      if (clearedAllTargets)
      {
        SectorCleared();
      }
    }

    /// <summary>
    /// Deactivate sector.
    /// </summary>
    public void DeactivateSector()
    {
      e_OnSectorCleared = null;
      foreach (var target in allTargets)
      {
        target.Deactivate();
      }

      OnSectorDeactivatedEvent?.PlayFeedbacks();
    }

    /// <summary>
    /// Set how many shoots target needs to be neutralised.
    /// </summary>
    /// <param name="endurance">Required shoots.</param>
    public void SetTargetEndurance(int endurance)
    {
      this._targetEndurance = endurance;
    }

    /// <summary>
    /// Get how many shoots target requres to be neutralised.
    /// </summary>
    /// <returns></returns>
    public int GetTargetEndurance()
    {
      return _targetEndurance;
    }

    /// <summary>
    /// Prepare sector for acctivation.
    /// </summary>
    public void PrepareSector()
    {
      // Flags are reset before targets are chosen, so stale clearance state cannot carry over.
      finishedTransition = false;
      clearedAllTargets = false;
      sectorActivatedTargets.Clear();
      foreach (var target in allTargets)
      {
        target.PrepareTarget();
      }
      if (isTransitionSector)
      {
        // The seed comes from the sector number plus one times the frame count, so sector 0 also
        // gets a seed that changes from run to run. The global Random state is reseeded, which
        // also affects HandleActivateN.
        UnityEngine.Random.InitState((_sectorNumber + 1) * Time.frameCount);
        var roll = UnityEngine.Random.Range(1, 101);
        // For example, a chance of 20 makes values 21 to 100 pass through, an 80% chance.
        if ( roll >transitionInterruptChance)
        {
          willTransit = true;
          // A pass-through sector activates no targets and keeps the wait flags from its last run.
          return;
        }
        else
        {
          willTransit = false;
        }
      }

      foreach (var target in alwaysActivate)
      {
        target.Activate();
        // Only targets that actually became active are recorded.
        if (target.IsActive)
          sectorActivatedTargets.Add(target);
      }
      foreach (var sectorRule in sectorTargetRules)
        foreach (var target in sectorRule.Evaluate())
          sectorActivatedTargets.Add(target);
      // The minimum-wait lock is decided only after the targets are chosen, because NoShoot mode
      // inspects them.
      requestedSectorClear = false;
      isOnWait = false;
      if (sectorWaitMode != CqbSectorWait.Never)
      {
        switch (sectorWaitMode)
        {
        case CqbSectorWait.NoShoot:
          if (HasNoShootTargets())
          {
            isOnWait = true;
          }
          break;
        case CqbSectorWait.Always:
          isOnWait = true;
          break;
        default:
          break;
        }
      }
    }

    /// <summary>
    /// Used when there is nothing to shoot: the sector auto-clears after sectorWaitTime.
    /// </summary>
    IEnumerator WaitDelayForNoShootTargets()
    {
      yield return new WaitForSeconds(sectorWaitTime);
      SectorCleared();
    }

    IEnumerator WaitForCompletitionLock()
    {
      yield return new WaitForSeconds(sectorCompletitionWaitTime);
      SectorCleared();
    }

    /// <summary>
    /// Releases the minimum-time lock, then performs any clear that was requested while the lock
    /// was held.
    /// </summary>
    IEnumerator WaitForMinimumSectorDelay()
    {
      yield return new WaitForSeconds(sectorWaitTime);
      isOnWait = false;
      if (requestedSectorClear)
        SectorCleared();
    }

    /// <summary>
    /// Reset sector to it's neutral self.
    /// </summary>
    public void ResetSector()
    {
      e_OnSectorCleared = null;
      requestedSectorClear = false;
      isOnWait = false;
      foreach (var target in allTargets)
      {
        target.ResetTarget();
      }

      OnSectorResetEvent?.PlayFeedbacks();
    }

    /// <summary>
    /// Called when not shooting target has been hit.
    /// </summary>
    public void OnNoShootHit()
    {
      e_OnNoShootHit?.Invoke();
    }

    /// <summary>
    /// Check if any sector target is alive.
    /// </summary>
    /// <returns>True if any sector target is alive.</returns>
    public bool HasShootDownTarget()
    {
      foreach (var target in sectorActivatedTargets)
      {
        if (target.IsAlive)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Check if any active sector target is not alive.
    /// </summary>
    /// <returns>True if any sector target is active and not alive.</returns>
    public bool HasNoShootTargets()
    {
      // Active targets that are not alive are treated as no-shoot targets.
      foreach (var target in sectorActivatedTargets)
      {
        if (target.IsActive && !target.IsAlive)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Triggers the sector cleared event.
    /// </summary>
    public void SectorCleared()
    {
      // While locked, the clear request is stored and replayed when WaitForMinimumSectorDelay
      // ends. Several paths can call this, so the event may fire more than once.
      if (isOnWait)
      {
        requestedSectorClear = true;
        return;
      }
      e_OnSectorCleared?.Invoke();
      DeactivateSector();
    }

    [Serializable]
    enum CqbSectorWait
    {
      Never, NoShoot, Always
    }
  }
}
