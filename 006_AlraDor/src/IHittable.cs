/*
 * Defines the base component for objects a shot can hit, plus an attribute that says which hit
 * paths a hittable class accepts and a serializable audio clip settings record. HitReciever
 * records the shot and runs OnHit only when canBeHit is set, while its return value comes from
 * IsHit, which also requires isTarget. OnHit raises e_OnHitEvent and plays the configured sound
 * when one is set; subclasses override it to change what a hit does.
 */
using AlraDor.Normetix;
using AlraDor.NormetixCore;
using System;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class ShootInteractOptionsAttribute : Attribute
{
    public ShootInteractOptionsAttribute.InteractionOptions Options { get; private set; }

    public ShootInteractOptionsAttribute(ShootInteractOptionsAttribute.InteractionOptions options)
    {
        Options = options;
    }

    public enum InteractionOptions
    {
        All,
        ShootOnly,
        RedirectsOnly,
        None
    }
}

[System.Serializable]
public class AudioClipSettings
{
    public VolumeType VolumeType;
    public string Name;
    public AudioClip Clip;
    public float PlayTime = 1;
    public float StartAtSec;
    public float delayBy;
    [Range(0.0f, 1.0f)]
    public float Volume = 1.0f;
}

public class IHittable : MonoBehaviour
{
    public delegate void OnHitDelegate(IHittable sender = null);

    public event OnHitDelegate e_OnHitEvent;

    [Header("IHittable")]
    [SerializeField]
    protected bool canBeHit = default;
    [SerializeField]
    protected bool isTarget = true;
    [SerializeField]
    protected AudioClipSettingSO _onHitSound;

    public List<ShootingHandler.ShootObject> hitObjects = new List<ShootingHandler.ShootObject>();

    public bool IsTarget => isTarget;

    public bool HitReciever(ShootingHandler.ShootObject hit)
    {
        // IsHit is evaluated before the hit is stored, so a non-target that can be hit is still
        // recorded and handled but reports false.
        bool returner = IsHit();

        if (canBeHit)
        {
            hitObjects.Add(hit);
            OnHit(hit);
        }

        return returner;
    }

    protected virtual void OnHit(ShootingHandler.ShootObject hit)
    {
        e_OnHitEvent?.Invoke(this);

        if (_onHitSound != null)
        {
            SoundManager.Instance.OnPlayNewAudio(_onHitSound.audio);
        }
    }

    public virtual bool IsHit()
    {
        if (!canBeHit) return false;
        if (!IsTarget) return false;

        return true;
    }
}
