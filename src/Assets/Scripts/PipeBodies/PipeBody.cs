/*
 * Visual for one pipe between two connection points. setup stores the pair and plays a placement
 * sound if the pipe is new. It puts the object at end a and builds the mesh and rings between the
 * two ends. SetMaterial colours every child renderer from the fluid at end a. Update calls it only
 * on every sixth tick, offset by instance id. Rings are destroyed when the object is disabled. End
 * positions are read fresh from the world on each call.
 */
using System.Collections.Generic;
using UnityEngine;

public class PipeBody : PipeBase
{
    public GameObject RingPrefab;

    public float ringsPerLength;

    public ConnectionPair connection;

    List<Transform> ringTFs;

    MaterialPropertyBlock contentsBlock;

    public unsafe void setup(ConnectionPair connection, bool isNewPlacement)
    {
        this.connection = connection;

        Vector3 fromPos = SystemHolder.instance.world.get(this.connection.a)->getPosition(SystemHolder.instance.world);
        Vector3 toPos = SystemHolder.instance.world.get(this.connection.b)->getPosition(SystemHolder.instance.world);

        if (isNewPlacement)
        {
            // The sound plays at the pipe's midpoint.
            Vector3 placedPosition = (fromPos + toPos) / 2f;
            SystemHolder.instance.soundEffectManager.playOnce("PlacePipe", placedPosition);
        }

        // PipeSyncer compares this position with end a to notice a moved prop.
        transform.position = fromPos;
        SetPipeMesh(fromPos, toPos);
        SetRings(fromPos, toPos);
        // SetMaterial reads this block, so setup must run before the first staggered Update.
        contentsBlock = new MaterialPropertyBlock();
    }

    public void SetRings(Vector3 from, Vector3 to)
    {
        if (RingPrefab == null)
        {
            return;
        }

        ringTFs = new List<Transform>();

        // add one ring for every ringsPerLength, centered
        int ringCount = Mathf.FloorToInt(Vector3.Distance(from, to) * ringsPerLength);
        // Example: distance 2.5 and ringsPerLength 2 give ringCount 5 and spacing 1/6. The loop
        // then places 7 rings at z 0, 1/6, up to 1 in pipeMesh's local space, with one ring at
        // each end.
        float dist = 1 / (ringCount + 1f); // +1f for good spacing
        for (int i = 0; i < ringCount + 2; i++) // +2 for the ends
        {
            var ring = Instantiate(RingPrefab, pipeMesh.TransformPoint(new Vector3(0, 0, dist * i)), pipeMesh.rotation, transform);
            // All three axes take the pipe object's x scale, so rings scale evenly.
            ring.transform.localScale = new Vector3(transform.localScale.x, transform.localScale.x, transform.localScale.x);
            ringTFs.Add(ring.transform);
        }
    }
    public unsafe ConnectionPointHandle GetFarthestPointFromLocation(Vector3 origin)
    {
        Vector3 firstPos = SystemHolder.instance.world.get(connection.a)->getPosition(SystemHolder.instance.world);
        Vector3 secondPos = SystemHolder.instance.world.get(connection.b)->getPosition(SystemHolder.instance.world);

        float dist1 = Vector3.Distance(origin, firstPos);
        float dist2 = Vector3.Distance(origin, secondPos);

        // Returns the end farther from origin; on a tie it returns b.
        if (dist1 > dist2)
        {
            return connection.a;
        }
        return connection.b;

    }

    public unsafe void SetMaterial()
    {
        var from = SystemHolder.instance.world.get(connection.a);
        // Contents scroll only while end a is consuming.
        float speed = from->consuming ? -.2f : 0;
        FluidPrototypeId type = from->currentItemType;
        Vector3 color = FluidPrototypes.instance[type].color;
        Vector4 emissionColor = color;
        // Emission is twice the fluid colour, with alpha set to 1.
        emissionColor.x *= 2f;
        emissionColor.y *= 2f;
        emissionColor.z *= 2f;
        emissionColor.w = 1f;
                
        var emissions = GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer emission in emissions)
        {
            // Reading the renderer's current block first keeps any other properties on it, while
            // only these two are overwritten.
            emission.GetPropertyBlock(contentsBlock);
            contentsBlock.SetFloat("_ScrollSpeed", speed);
            contentsBlock.SetVector("_EmissionColor", emissionColor);
            emission.SetPropertyBlock(contentsBlock);
        }
    }
    private void OnDisable()
    {
        if (ringTFs != null)
        {
            foreach (var ring in ringTFs)
            {
                DestroyImmediate(ring.gameObject);
            }
            // Clearing the list leaves no references to destroyed transforms.
            ringTFs.Clear();
        }
    }

    private void Update()
    {
        ulong mod = 6;
        // Spreads the work over frames. Example: instance id 14 gives remainder 2, so it runs on
        // ticks 2, 8, 14 and so on. A negative id wraps when cast, but its remainder is still
        // fixed.
        if ((ulong)gameObject.GetInstanceID() % mod != SystemHolder.instance.world.data.currentTick % mod) return;

        SetMaterial();
    }

    public override unsafe float CurrentPipeLength()
    {
        Vector3 sourcePos = SystemHolder.instance.world.get(connection.a)->getPosition(SystemHolder.instance.world);
        Vector3 destPos = SystemHolder.instance.world.get(connection.b)->getPosition(SystemHolder.instance.world);
        // PipeSyncer compares pipeMesh's z scale with this straight-line length to notice that an
        // end has moved.
        return Vector3.Distance(sourcePos, destPos);
    }
}
