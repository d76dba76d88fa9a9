using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Mirrors the world's props as pooled PropBehaviour objects near the player. Each live object is
/// keyed by prototype, position and rotation.
/// </summary>
public class PropSyncer
{
    /// All props are made of 1:1 copies of a prefab. When a prop is out of any player's view, we want to
    /// destroy it, but when it comes into view, we want to reinstantiate it from the prefab. Wthout pooling,
    /// that can happen many times per second.
    private readonly World world;
    /// <summary>
    /// Holds one pool per prototype, created on first need in sync. The destroy step in sync
    /// indexes this directly, which works because every live object was taken from its prototype's
    /// pool.
    /// </summary>
    private Dictionary<PropPrototypeId, GameObjectPool<PropBehaviour>> objectPools = new();

    // This dictionary must stay in sync with the above list of pools to act correctly.
    // Maps what entity IDs are alive to the objects.
    public Dictionary<LiveKey, PropBehaviour> liveObjects = new();

    public PropSyncer(World world)
    {
        this.world = world;
    }

    /// <summary>
    /// Returns null when the handle no longer resolves or the prop has no live object, for example
    /// because it is out of range.
    /// </summary>
    public unsafe PropBehaviour tryGet(PropHandle propHandle)
    {
        var prop = world.tryGet(propHandle);
        if (prop == null)
        {
            return null;
        }
        liveObjects.TryGetValue(getLiveKey(prop), out PropBehaviour result);
        return result;
    }

    public unsafe NodeBody tryGet(NodeHandle nodeHandle)
    {
        var node = world.tryGet(nodeHandle);
        if (node == null)
        {
            return null;
        }
        var prop = tryGet(node->owner);
        if (prop == null)
        {
            return null;
        }
        // Node bodies are indexed by the node's place in its owning prop, so the prefab's node
        // body order must match the prop's node order.
        return prop.myNodeBodies[node->indexInOwner];
    }

    public unsafe ConnectionPointBody tryGet(ConnectionPointHandle connectionPointHandle)
    {
        var point = world.tryGet(connectionPointHandle);
        if (point == null)
        {
            return null;
        }
        var node = tryGet(point->owner);
        if (node == null)
        {
            return null;
        }
        return node.myConnectionPointBodies[point->indexInOwner];
    }

    /// <summary>
    /// Position and rotation are compared exactly, so any change to either gives a new key. The
    /// object under the old key is dropped on the next sync and a fresh one is made.
    /// </summary>
    public struct LiveKey : IEquatable<LiveKey>
    {
        public PropPrototypeId id;
        public Vec3f position;
        public Vec3f eulerRotation;

        public bool Equals(LiveKey other)
        {
            return id == other.id && position.Equals(other.position) && eulerRotation.Equals(other.eulerRotation);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine((int)id, position, eulerRotation);
        }
    }

    private unsafe LiveKey getLiveKey(Prop* prop)
    {
        return new LiveKey { id = prop->prototypeId, position = prop->position, eulerRotation = prop->eulerRotation };
    }

    /// <summary>
    /// An object stays only while its prop exists, keeps its prototype and position, is still the
    /// object under its current key, and lies within FADEOUT_DISTANCE.
    /// </summary>
    private unsafe bool isStillAlive(PropBehaviour liveObject)
    {
        var prop = world.tryGet(liveObject.propHandle);
        if (prop == null)
        {
            return false;
        }
        if (prop->prototypeId != liveObject.PropPrototypeId)
        {
            return false;
        }
        if (prop->position != liveObject.transform.position)
        {
            return false;
        }
        // rotated in place: its key is new, so the object under the old key goes
        if (!liveObjects.TryGetValue(getLiveKey(prop), out PropBehaviour keyed) || keyed != liveObject)
        {
            return false;
        }
        // Objects fade out at 100 units but are only created within 90. A prop sitting between the
        // two is neither made nor dropped, so it doesn't flip on and off at the edge.
        if ((prop->position - SystemHolder.instance.playerObject.transform.position).sqrMagnitude > SystemSync.FADEOUT_DISTANCE * SystemSync.FADEOUT_DISTANCE)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Drops stale objects first, then creates missing ones within FADEIN_DISTANCE. isInitialSync
    /// stops props present at start from showing as newly placed.
    /// </summary>
    public unsafe void sync(bool isInitialSync)
    {
        // Because our dictionary "keys" use position as the key, and we update position, this is not something we can iterate on in place.
        List<LiveKey> removeQueue = null;
        foreach (var kvp in liveObjects)
        {
            if (!isStillAlive(kvp.Value))
            {
                var liveObject = kvp.Value;
                // The object goes back to its pool here. The key list is only allocated when
                // something is actually removed.
                objectPools[liveObject.PropPrototypeId].destroy(liveObject);
                removeQueue ??= new();
                removeQueue.Add(kvp.Key);
            }
        }
        if (removeQueue != null)
        {
            foreach (var key in removeQueue)
            {
                liveObjects.Remove(key);
            }
        }
        // Scans every slab slot; slots that are not allocated hold no prop.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            var prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated)
            {
                var sqrDist = (prop->position - SystemHolder.instance.playerObject.transform.position).sqrMagnitude;
                if (sqrDist <= SystemSync.FADEIN_DISTANCE * SystemSync.FADEIN_DISTANCE)
                {
                    var liveKey = getLiveKey(prop);
                    PropBehaviour liveObject = null;
                    if (!liveObjects.TryGetValue(liveKey, out liveObject))
                    {
                        objectPools.TryGetValue(prop->prototypeId, out GameObjectPool<PropBehaviour> objectPool);
                        if (objectPool == null)
                        {
                            objectPool = new GameObjectPool<PropBehaviour>();
                            objectPools.Add(prop->prototypeId, objectPool);
                        }
                        var prefab = PropPrototypes.instance[prop->prototypeId].prefab;
                        liveObject = objectPool.instantiate(prefab);
                        // Registered under the key built from the prop, not from the transform set
                        // below.
                        liveObjects[liveKey] = liveObject;
                        liveObject.transform.SetParent(SystemHolder.instance.liveListObject.transform);
                        // Counts as newly placed only after the first sync and within 50 units
                        // (sqrDist < 2500). Props that stream in from the fade-in edge at 90 units
                        // don't count.
                        bool isNewlyPlaced = !isInitialSync && sqrDist < SystemSync.COUNT_AS_NEW_PLACEMENT_DISTANCE * SystemSync.COUNT_AS_NEW_PLACEMENT_DISTANCE;
                        liveObject.transform.position = prop->position;
                        liveObject.transform.eulerAngles = prop->eulerRotation;
                        liveObject.propHandle = prop->getHandleToSelf();
                        liveObject.resetVisualisation(isNewlyPlaced);
                    }
                }
            }
        }
    }
}
