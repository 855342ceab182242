/*
 * Gives a drill-analysis object the shelf index of the AptTarget on its own GameObject or on its
 * parent, and keeps it current when the object is re-parented; -1 marks a parent without an
 * AptTarget.
 */
using UnityEngine;
using AlraDor.Normetix;

public class AptAnalysisObject : DrillAnalyzableObject
{
    /// <summary>
    /// Stays at 0 when Awake finds no AptTarget on the object and the object has no parent.
    /// </summary>
    public int shelfIndex = 0;
    
    void Awake()
    {
        base.Awake();
        if (TryGetComponent<AlraDor.Normetix.AppearingTargets.AptTarget>(out var aptTarget))
        {
            shelfIndex = aptTarget.ShelfIndex;
            return;
        }

        if (transform.parent != null)
        {
            if (transform.parent.TryGetComponent<AlraDor.Normetix.AppearingTargets.AptTarget>
                    (out aptTarget))
            {
                shelfIndex = aptTarget.ShelfIndex;
            }
            else
            {
                shelfIndex = -1;
            }
        }

    }

    /// <summary>
    /// Only the new parent is checked here, not an AptTarget on this object itself.
    /// </summary>
    void OnTransformParentChanged()
    {
        if (transform.parent != null && transform.parent.TryGetComponent<AlraDor.Normetix.AppearingTargets.AptTarget>
                (out var aptTarget))
        {
            shelfIndex = aptTarget.ShelfIndex;
        }
        else
        {
            shelfIndex = -1;
        }
    }
}
