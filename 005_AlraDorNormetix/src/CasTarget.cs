using AlraDor.NormetixCore;

/// <summary>
/// A casual-shooting target: it stays up for its endurance in hits, then is down and takes no
/// more hits.
/// </summary>
public class CasTarget : TargetBase
{
    public static event OnHitDelegate e_OnTargetDown;

    private int remainingHits;

    public bool IsDown => remainingHits <= 0;

    public void Activate(int endurance)
    {
        remainingHits = endurance;
        isTarget = true;
        canBeHit = true;
    }

    protected override void OnHit(ShootingHandler.ShootObject hit)
    {
        base.OnHit(hit);
        remainingHits--;
        if (remainingHits > 0)
            return;

        canBeHit = false;
        e_OnTargetDown?.Invoke(this);
    }
}
