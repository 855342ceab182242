/*
 * Body-part component that forwards its hits to the owning CharacterHitReceiver instead of the
 * base redirect list, along with the hierarchy depth set by SetupRedirector.
 */
using AlraDor.NormetixCore;
using AlraDor.Utility;
using UnityEngine;


public class CharacterHitRedirector : HitRedirector
{
    [SerializeField]
    private BodyPart bodyPart;
    private CharacterHitReceiver receiver;
    private int distance;

    public int Distance => distance;
    public BodyPart BodyPart => bodyPart;

    protected override void OnHit(ShootingHandler.ShootObject hit)
    {
        if(receiver == null)
            Debug.LogError("Receiver is null");
        receiver.ReceiveHit(this);
    }

    public void ChangeIsTargetState(bool isTarget)
    {
        // Writes the inherited isTarget flag, which IHittable.IsHit checks before reporting a hit.
        this.isTarget = isTarget;
    }

    public void SetupRedirector(int distance, CharacterHitReceiver receiver)
    {
        this.receiver = receiver;
        this.distance = distance;
    }
}
