/*
 * Keeps pipe bodies in the scene in step with the world's directed connections near the player.
 * sync first returns to its pool any body whose connection is gone, whose ends have moved, or
 * whose both ends lie beyond the fade-out distance. It then makes a body from the matching pool
 * for each connection with an end inside the fade-in distance and no body yet. Bodies are keyed by
 * connection plus the pipe type of end a, and each pipe type has its own prefab and pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PipeSyncer
{
    World world;

    struct PipeKey : IEquatable<PipeKey>
    {
        public ConnectionPair connection;
        public PipeType pipeType;

        public bool Equals(PipeKey other)
        {
            // Dictionary lookups use this IEquatable Equals together with GetHashCode, so the two
            // must agree on the same fields.
            return connection.Equals(other.connection) && pipeType == other.pipeType;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(connection, pipeType);
        }
    }

    Dictionary<PipeType, PipeBody> pipePrefabs = new Dictionary<PipeType, PipeBody>();

    Dictionary<PipeType, GameObjectPool<PipeBody>> objectPools = new Dictionary<PipeType, GameObjectPool<PipeBody>>();

    Dictionary<PipeKey, PipeBody> liveObjects = new Dictionary<PipeKey, PipeBody>();

    public PipeSyncer(World world)
    {
        this.world = world;

        foreach(PipeType type in Enum.GetValues(typeof(PipeType)))
        {
            // One prefab per PipeType value, loaded by the name "PipePrefabReal" plus the value's
            // name.
            this.pipePrefabs[type] = Resources.Load<GameObject>("PipePrefabReal" + type.ToString()).GetComponent<PipeBody>();
            SUtil.ReleaseAssert(pipePrefabs[type] != null);

            this.objectPools[type] = new GameObjectPool<PipeBody>();
        }
    }

    unsafe bool isStillAlive(PipeBody liveObject)
    {

        if (!world.directedConnections.Contains(liveObject.connection))
        {
            return false;
        }
        ConnectionPoint* pointA = world.get(liveObject.connection.a);
        ConnectionPoint* pointB = world.get(liveObject.connection.b);

        // a moved prop takes its pipes' ends along: the pipe is made again between them
        if (liveObject.transform.position != pointA->getPosition(world) || liveObject.pipeMesh.localScale.z != liveObject.CurrentPipeLength())
        {
            return false;
        }

        var pointASqrMag = (pointA->getPosition(world) - SystemHolder.instance.playerObject.transform.position).sqrMagnitude;
        var pointBSqrMag = (pointB->getPosition(world) - SystemHolder.instance.playerObject.transform.position).sqrMagnitude;
        // Compares squared distances, so no square root is needed. Example: a fade-out distance of
        // 50 compares against 2500.
        if (Math.Min(pointASqrMag, pointBSqrMag) > SystemSync.FADEOUT_DISTANCE * SystemSync.FADEOUT_DISTANCE)
        {
            return false;
        }

        return true;
    }

    public unsafe void sync(bool isInitialSync)
    {
        // Keys are collected and removed after the loop, because changing a Dictionary while
        // enumerating it throws.
        List<PipeKey> keysToRemove = null;
        foreach (var kvp in liveObjects)
        {
            if (!isStillAlive(kvp.Value))
            {
                PipeBody liveObject = kvp.Value;
                // The body goes back to the pool for its key's type, the same pool it was taken
                // from.
                objectPools[kvp.Key.pipeType].destroy(liveObject);
                if (keysToRemove == null)
                {
                    keysToRemove = new List<PipeKey>();
                }
                keysToRemove.Add(kvp.Key);
            }
        }

        if (keysToRemove != null)
        {
            foreach (var key in keysToRemove)
            {
                liveObjects.Remove(key);
            }
        }

        // A body removed above for a moved end is made again here in the same call if it is still
        // in range.
        foreach (var connection in world.directedConnections)
        {
            ConnectionPoint* pointA = world.get(connection.a);
            ConnectionPoint* pointB = world.get(connection.b);
            float sqrDistA = (pointA->getPosition(world) - SystemHolder.instance.playerObject.transform.position).sqrMagnitude;
            float sqrDistB = (pointB->getPosition(world) - SystemHolder.instance.playerObject.transform.position).sqrMagnitude;
            float closerSqrDist = MathF.Min(sqrDistA, sqrDistB);

            if (closerSqrDist > SystemSync.FADEIN_DISTANCE * SystemSync.FADEIN_DISTANCE)
            {
                continue;
            }

            PipeKey key = new PipeKey
            {
                connection = connection,
                pipeType = pointA->pipeType
            };

            PipeBody liveObject = null;
            if (liveObjects.TryGetValue(key, out liveObject))
            {
                continue;
            }

            liveObject = objectPools[key.pipeType].instantiate(pipePrefabs[key.pipeType]);
            liveObjects[key] = liveObject;
            liveObject.transform.SetParent(SystemHolder.instance.liveListObject.transform);
            // Never a new placement during the initial sync. Otherwise it counts as new only when
            // the nearer end is within the new-placement distance, which makes setup play the
            // placement sound.
            bool isNewPlacement = !isInitialSync && closerSqrDist < SystemSync.COUNT_AS_NEW_PLACEMENT_DISTANCE * SystemSync.COUNT_AS_NEW_PLACEMENT_DISTANCE;
			liveObject.setup(connection, isNewPlacement);
        }
    }
}
