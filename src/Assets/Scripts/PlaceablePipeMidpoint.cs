/*
 * Returns the colliders overlapping a sphere with this object's SphereCollider radius, centred on
 * that collider's centre in world space.
 */
using UnityEngine;

public class PlaceablePipeMidpoint : PlaceableNodeBody
{
    public ConnectionPointBody start;
    public ConnectionPointBody end;
    public Collider[] GetColliding()
    {
        var col = GetComponent<SphereCollider>();
        return Physics.OverlapSphere(col.transform.TransformPoint(col.center), col.radius);
    }
}
