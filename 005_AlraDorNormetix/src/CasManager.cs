/*
 * Runs the casual shooting round on top of the generic penalties drill. DrillStart places each
 * target on its own randomly drawn spawn point. Every CasTarget reports going down through the
 * static e_OnTargetDown event, and OnTargetDown ends the round with EndGame(true) once
 * activeTargets is empty. The handler is attached in DrillStart and detached in both DrillEnd and
 * OnDestroy, so the static event keeps no reference to a finished or destroyed manager. The
 * configuration UI is filled from config at Start and again whenever saved data loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlraDor.Normetix;
using UnityEngine;

/// <summary>
/// Casual shooting: targetCount targets at targetScale stand on random spawn points; each is down
/// after targetEndurance hits, and the round ends when all are down.
/// </summary>
public class CasManager : DrillWithPenalties<CasTarget, CasConfigurationManager, CasAnalysisManager, CasAnalysisObject, CasEndMenuManager, CasManager.CasConfigurationData, CasAnalysisUIManager, CasAnalysisManager.CasAnalysisData, CasGameUI, DrillWithPenaltyStatistics>
{
    public override string SAVING_KEY => "config_cas";

    /// <summary>
    /// Same string as the CAS key in the per-drill statistics categories built by
    /// StatisticsCategories.
    /// </summary>
    public override string SCOREBOARD_KEY => "CAS";

    public override string DRILL_NAME => "Casual Shooting";

    /// <summary>
    /// Take never draws more points than this list holds, so a list shorter than targetCount yields
    /// fewer targets, and the round ends once those are down.
    /// </summary>
    [SerializeField] private List<Transform> spawnPoints = new List<Transform>();

    [Serializable]
    public class CasConfigurationData : DrillConfigurationPenaltiesData
    {
        public int targetCount = 6;
        public float targetScale = 1f;
        public int targetEndurance = 1;

        /// <summary>
        /// The as cast yields null for any other type, so Equals returns false for it; the base
        /// fields are compared before the three drill fields.
        /// </summary>
        public override bool Equals(object obj)
        {
            CasConfigurationData other = obj as CasConfigurationData;
            return other != null && base.Equals(obj) && targetCount == other.targetCount && targetScale == other.targetScale && targetEndurance == other.targetEndurance;
        }

        /// <summary>
        /// Hashes only the base part, so configurations that differ only in the drill fields share
        /// a hash, which stays consistent with Equals.
        /// </summary>
        public override int GetHashCode() => base.GetHashCode();
    }

    private void Start()
    {
        base.Start();
        configurationManager.UpdateUIFromSettings(config);
    }

    /// <summary>
    /// Removing a handler that was never added does nothing for a C# event, so this also holds when
    /// no round was ever started.
    /// </summary>
    protected new void OnDestroy()
    {
        base.OnDestroy();
        CasTarget.e_OnTargetDown -= OnTargetDown;
    }

    protected override void DrillStart()
    {
        CasTarget.e_OnTargetDown += OnTargetDown;

        // Each target takes its own spawn point, drawn at random.
        foreach (Transform point in spawnPoints.OrderBy(_ => UnityEngine.Random.value).Take(config.targetCount))
        {
            // targetIndex picks the prefab from targetPrefabs; the instance takes the spawn
            // point's position and rotation.
            CasTarget target = Instantiate(targetPrefabs[config.targetIndex], point.position, point.rotation);
            // Multiplies the prefab's own scale: a prefab at scale 1 with targetScale 0.7 ends at
            // 0.7 on every axis.
            target.transform.localScale *= config.targetScale;
            RegisterTarget(target);
            // The target joins activeTargets before Activate, so any down report it raises is
            // matched against the list.
            activeTargets.Add(target);
            target.Activate(config.targetEndurance);
        }
    }

    protected override void DrillEnd()
    {
        CasTarget.e_OnTargetDown -= OnTargetDown;
    }

    /// <summary>
    /// The as cast gives null for an IHittable that is not a CasTarget; Remove then finds nothing
    /// and the count is unchanged.
    /// </summary>
    private void OnTargetDown(IHittable sender)
    {
        activeTargets.Remove(sender as CasTarget);
        if (activeTargets.Count == 0)
            StartCoroutine(EndGame(true));
    }

    protected override void OnDataLoaded()
    {
        base.OnDataLoaded();
        configurationManager.UpdateUIFromSettings(config);
    }
}
