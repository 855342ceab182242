/*
 * A serializable rule that decides which of its targets a sector activates. ActivateAll activates
 * every listed target. ActivateN activates up to activateN distinct targets, drawn from the global
 * UnityEngine.Random state. Evaluate returns the activated targets, or an empty list when the rule
 * is switched off.
 */
using AlraDor.Utility;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlraDor.Normetix
{
  [Serializable]
  public class CqbSectorTargetRule
  {
    public enum SectorTargetRule
    {
      ActivateAll,
      ActivateN
    }

    public SectorTargetRule rule;

    [SerializeField]
    public bool activateRule = true;

    [SerializeField,RequiredListLength(MinLength =1)]
    public List<CqbTargetBase> ruleTargets = new List<CqbTargetBase>();

    [SerializeField]
    private int activateN = 1;

    private delegate List<CqbTargetBase> EvaluationDelegate();

    public List<CqbTargetBase> Evaluate()
    {
      if (activateRule == false)
        return new List<CqbTargetBase>();
      EvaluationDelegate evaluation = null;
      switch (rule)
      {
        case SectorTargetRule.ActivateAll:
          evaluation = HandleActivateAll;
          break;
        case SectorTargetRule.ActivateN:
          evaluation = HandleActivateN;
          break;
        default:
          // Reached only when rule holds a value outside the two enum members, for example one
          // cast from an integer.
          throw new NotImplementedException();
      }
      return evaluation();
    }

    private List<CqbTargetBase> HandleActivateAll()
    {
      foreach (var target in ruleTargets)
      {
        target.Activate();
      }
      // Returns a copy, so callers can change the result without altering ruleTargets.
      return new List<CqbTargetBase>(ruleTargets);
    }

    private List<CqbTargetBase> HandleActivateN()
    {
      List<CqbTargetBase> returnList = new List<CqbTargetBase>();
      List<CqbTargetBase> chooseFrom = new List<CqbTargetBase>(ruleTargets);
      for (int i = 0; i < activateN && chooseFrom.Count > 0; i++)
      {
        // Each pick removes the chosen target from chooseFrom, so no target repeats; with four
        // targets and activateN at 6, the loop stops after four picks.
        int selectedIndex = UnityEngine.Random.Range(0, chooseFrom.Count);
        var target = chooseFrom[selectedIndex];
        target.Activate();
        returnList.Add(target);
        chooseFrom.RemoveAt(selectedIndex);
      }
      if (returnList.Count == 0)
      {
        Debug.Log("Something went wrong!");
      }
      return returnList;
    }
  }
}
