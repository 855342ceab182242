/*
 * Groups an enable flag, a guide object and its show and hide feedback players.
 */
using System;
using MoreMountains.Feedbacks;
using UnityEngine;

/// <summary>
/// Serializable lets Unity save and edit these fields inside another serialized object.
/// </summary>
[Serializable]
public class DrillGuideConfig
{
    public bool isEnabled;
    public GameObject guideObject;
    public MMF_Player showGuideFeedback;
    public MMF_Player hideGuideFeedback;
}
