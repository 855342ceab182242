/*
 * Passes a hit on to the IHittable components in its redirections list, but only to those whose
 * class carries a ShootInteractOptions attribute allowing All or RedirectsOnly.
 */
using AlraDor.NormetixCore;
using AlraDor.Utility;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class HitRedirector : IHittable
{
    [SerializeField]
    protected List<IHittable> redirections;

    protected override void OnHit(ShootingHandler.ShootObject hit)
    {
        foreach (var target in redirections)
        {
            if(hit != null)
            {
                // The attribute is read from the target's runtime type with inheritance, so a
                // subclass uses its base class's setting unless it declares its own; targets with
                // no attribute are skipped.
                ShootInteractOptionsAttribute interactOptionsAttribute = target.GetType().GetCustomAttribute<ShootInteractOptionsAttribute>(true);
                if(interactOptionsAttribute != null)
                {
                    if(interactOptionsAttribute.Options == ShootInteractOptionsAttribute.InteractionOptions.All || 
                         interactOptionsAttribute.Options == ShootInteractOptionsAttribute.InteractionOptions.RedirectsOnly )
                    {
                        target.HitReciever(hit);
                    }
                }    
            }
            
        }
    }

    private void GetIHittablesInParents()
    {
        redirections = TransformUtils.GetComponentsInParent<IHittable>(transform, 20);
    }
}
