/*
 * Collects hits from CharacterHitRedirector components in its own hierarchy and reports at most
 * one body part per frame. On Awake it walks the transform tree depth-first, giving each
 * redirector its depth (the root is 1) and a link back here. During the frame ReceiveHit keeps the
 * deepest part hit, and LateUpdate raises e_OnHitEvent once with that part and resets the state.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterHitReceiver : MonoBehaviour
{

    public delegate void OnHit(BodyPart bodyPart);
    public event OnHit e_OnHitEvent;

    public bool wasHit;
    public int maxDistance = -1;
    public BodyPart currentBodyPartHit;

    private List<CharacterHitRedirector> redirectors = new();

    private void Awake()
    {
        LocateRedirectors();
    }

    private void LateUpdate()
    {
        if (wasHit)
            e_OnHitEvent?.Invoke(currentBodyPartHit);
        maxDistance = -1;
        wasHit = false;
    }

    public void ReceiveHit(CharacterHitRedirector redirector)
    {
        wasHit = true;
        // The strict comparison means the first part reported at a given depth wins; hits at
        // depths 3, then 5, then 5 keep the first depth-5 part.
        if (redirector.Distance > maxDistance)
        {
            maxDistance = redirector.Distance;
            currentBodyPartHit = redirector.BodyPart;
        }
    }

    private void LocateRedirectors()
    {
        redirectors.Clear();
        redirectors = new List<CharacterHitRedirector>(SearchTransform(this.transform, 1));
    }

    private List<CharacterHitRedirector> SearchTransform(Transform trn, int distance)
    {
        List<CharacterHitRedirector> foundRedirectors = new List<CharacterHitRedirector>();
        if (trn.TryGetComponent(out CharacterHitRedirector hr))
        {
            hr.SetupRedirector(distance, this);
            foundRedirectors.Add(hr);
        }

        int childCount = trn.childCount;
        for (int i = 0; i < childCount; i++)
        {
            foundRedirectors.AddRange(SearchTransform(trn.GetChild(i), distance + 1));
        }
        return foundRedirectors;
    }
}
