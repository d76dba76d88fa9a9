/*
 * Projects a hit point onto the segment from start to end.
 */
using UnityEngine;


public class PlacementOnLineProvider : PlacementTargetProvider
{
    public Transform start;
    public Transform end;
    public override Vector3 GetPlacementPosition(Vector3 hitPoint)
    {
        Vector3 startEnd = (end.position - start.position);
        float t = Vector3.Dot(hitPoint - start.position, startEnd) / Vector3.Dot(startEnd, startEnd);
        // Clamping keeps the result on the segment: a hit beyond end gives t of 1.5, which becomes
        // 1.
        t = Mathf.Clamp01(t);
        return (start.position + (startEnd) * t);
    }
}
