/*
 * Subclasses place pipeMesh at from, aim it at to, and stretch its z scale to the distance between
 * them.
 */
using UnityEngine;


public abstract class PipeBase : MonoBehaviour
{
    public Transform pipeMesh;

    protected void SetPipeMesh(Vector3 from, Vector3 to)
    {
        pipeMesh.gameObject.SetActive(true);
        pipeMesh.position = from;
        pipeMesh.LookAt(to);
        float dist = Vector3.Distance(from, to);
        Vector3 scale = pipeMesh.localScale;
        pipeMesh.localScale = new Vector3(scale.x, scale.y, dist);
    }

    public abstract float CurrentPipeLength();
}
