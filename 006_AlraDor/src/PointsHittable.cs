/*
 * Hittable target carrying a points value set in the inspector and read through Points.
 */
using UnityEngine;

public class PointsHittable : IHittable
{
    [SerializeField]
    private int points;

    public int Points => points;
}
