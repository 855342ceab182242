/*
 * Specializes the generic penalty drill analysis for close-quarters targets. Opening the analysis
 * view enables a dedicated Cinemachine camera and puts the hit target of each selected analyzable
 * into its analysis configuration. Inspecting an analyzable, directly or from a replay, points
 * that camera at the target it hit. Each override calls its base first, so the base state is
 * updated before the camera is retargeted.
 */
using Cinemachine;
using AlraDor.Utility;
using System.Collections.Generic;
using UnityEngine;


namespace AlraDor.Normetix
{
  public class CqbAnalysisManager : DrillAnalysisWithPenalties<CqbAnalyzableObject, CqbAnalysisManager.CqbAnalysisData,CqbTargetBase,CqbAnalysisUIManager>
  {
    public class CqbAnalysisData : DrillAnalysisDataPenalty
    {
    }

    public class AnalyzedSector {
      List<CqbAnalyzableObject> objects;
      List<CqbTargetBase> targets;
    }
    
    [SerializeField]
    private CinemachineVirtualCamera analysisCamera;

    private List<AnalyzedSector> analyzedSectors = new List<AnalyzedSector>();

    public override bool StartAnalysisView()
    {
      bool returnValue = base.StartAnalysisView();
      // When the base refuses to start, the camera and targets are left untouched and the false
      // result is passed on.
      if(returnValue == false)return returnValue;
      analysisCamera.gameObject.SetActive(true);
      ShowAllAnalysisTargets();
      return returnValue;
    }

    public override void EndAnalysisView()
    {
      base.EndAnalysisView();
      analysisCamera.gameObject.SetActive(false);
    }

    public override void InspectObject(int i)
    {
      base.InspectObject(i);
      InspectTargetForCurrentAnalzable();
    }

    /// <summary>
    /// An index of -1 means the currently inspected analyzable. A shot that found no hit target
    /// leaves the camera on its last target.
    /// </summary>
    private void InspectTargetForCurrentAnalzable(int analzableIndex = -1)
    {
      if (analzableIndex == -1)
        analzableIndex = inspectedAnalyzable;
      var inspectedObject = selectedAnalyzables[analzableIndex];
      if (inspectedObject.hitTarget == null)
        return;
      // Follow sets where the camera sits and LookAt sets what it aims at, both taken from
      // transforms on the hit target.
      analysisCamera.Follow = inspectedObject.hitTarget.analysisCamFollow;
      analysisCamera.LookAt = inspectedObject.hitTarget.analysisCamLookAt;
    }

    protected void ShowAllAnalysisTargets()
    {
      foreach (var analyzable in selectedAnalyzables)
      {
        if (analyzable.hitTarget != null)
          analyzable.hitTarget.ActivateAnalysisConfiguration();
      }
    }

    protected override void OnReplayInspectedNewAnalzable(int analzableIndex)
    {
      base.OnReplayInspectedNewAnalzable(analzableIndex);
      InspectTargetForCurrentAnalzable(analzableIndex);
    }
  }
}
