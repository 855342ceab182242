/*
 * On activation, searches this object and its parents for targets and keeps the first as
 * hitTarget; when none is found, hitTarget is left unchanged.
 */
using AlraDor.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace AlraDor.Normetix
{
  public class CqbAnalyzableObject : DrillAnalyzableObject
  {
    public CqbTargetBase hitTarget;
    public override void OnActivate()
    {
      base.OnActivate();
      List<CqbTargetBase> components = TransformUtils.GetComponentsInSelfAndParents<CqbTargetBase>(this.transform, 5);
      if (components.Count > 0)
        hitTarget = components[0];
    }
  }
}
