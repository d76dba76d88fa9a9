/*
 * Marks a surface with the placement types it accepts. Subclasses can override the position and
 * normal hooks to adjust a raycast hit, which here are passed through unchanged.
 */
using System;
using UnityEngine;
using static PlacementTargetProvider;

public class PlacementTargetProvider : MonoBehaviour
{
    public PlacementTypes AllowedPlacementTypes;
    void Awake()
    {
    }

    public virtual Vector3 GetPlacementPosition(Vector3 hitPoint)
    {
        return hitPoint;
    }
    public virtual Vector3 GetPlacementNormal(Vector3 hitNormal)
    {
        return hitNormal;
    }

    public bool CanNeededBePlacedHere(PlacementTypes needed)
    {
        // True if any needed flag is allowed. Example: allowing Pipes|Buildings with Buildings
        // needed gives 2 & 2, which is not 0.
        return (AllowedPlacementTypes & needed) != 0;
    }

    [Flags]
    public enum PlacementTypes
    {
        None = 0,
        Pipes = 1,
        Buildings = 2
    }
}
