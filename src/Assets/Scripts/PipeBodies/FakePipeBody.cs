/*
 * Draws a pipe between two settable endpoints and hides the mesh while either endpoint holds
 * Utils.INVALID_VECTOR3. Callers set fromPos and toPos, then call refreshMesh.
 */
using UnityEngine;

public class FakePipeBody : PipeBase
{
    public float pipeScale = 1f;
    public Vector3 fromPos;
    public Vector3 toPos;


    public void Awake()
    {
        // Starting invalid keeps the mesh hidden until both endpoints are set.
        invalidate();
        refreshMesh();
    }

    public void invalidate()
    {
        fromPos = Utils.INVALID_VECTOR3;
        toPos = Utils.INVALID_VECTOR3;
    }

    public void refreshMesh()
    {
        if (toPos != Utils.INVALID_VECTOR3 && fromPos != Utils.INVALID_VECTOR3)
        {
            SetPipeMesh(fromPos, toPos);
            var scale = pipeMesh.transform.localScale;
            // SetPipeMesh puts the length into z, so only x and y are replaced with pipeScale.
            pipeMesh.transform.localScale = new Vector3(pipeScale, pipeScale, scale.z);
            pipeMesh.gameObject.SetActive(true);
        }
        else
        {
            pipeMesh.gameObject.SetActive(false);
        }
    }

    public override float CurrentPipeLength()
    {
        return Vector3.Distance(fromPos, toPos);
    }
}
