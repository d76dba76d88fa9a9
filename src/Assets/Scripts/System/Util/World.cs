/*
 * Defines the records kept in the world's slab pools: props, their nodes, and the nodes'
 * connection points, each starting with a SlabHeader so it can rebuild its own handle. Ownership
 * runs through handles: a Prop lists up to six node handles, a Node names its owning prop and its
 * index there, and a ConnectionPoint names its owning node and its index. The handle wrappers
 * shown resolve through SystemHolder.instance.world, and comparing one with null asks whether it
 * still resolves. Flags are packed with Bit, and positions come from prototype offsets.
 */
using System;
using UnityEngine;


public struct ConnectionPoint
{
    SlabHeader slabHeader;
    public ConnectionPointType connectionType;
    public PipeType pipeType;
    FluidPrototypeId _staticItemType;
    public FluidPrototypeId staticItemType
    {
        readonly get => _staticItemType;
        private set => _staticItemType = value;
    }

    /// <summary>
    /// Use this method instead of the private setter so that the world data is marked dirty.
    /// </summary>
    public void setStaticItemType(World world, FluidPrototypeId type)
    {
        staticItemType = type;
        world.data.dirty = true;
    }

    public NodeHandle owner;
    /// <summary>
    /// Stored in an sbyte, so values outside -128..127 wrap when set.
    /// </summary>
    public int indexInOwner
    {
        get => _indexInOwner;
        set => _indexInOwner = (sbyte)value;
    }
    /// <summary>
    /// ConnectionPair orders points by this value before anything else.
    /// </summary>
    public short distanceFromProducer;
    byte flags;
    public sbyte _indexInOwner;

    public bool satisfied
    {
        get => Bit.get(flags, 0);
        set => Bit.set(ref flags, 0, value);
    }

    public bool consuming
    {
        get => Bit.get(flags, 1);
        set => Bit.set(ref flags, 1, value);
    }

    public ConnectionPointHandle connectedTo;
    public FluidPrototypeId currentItemType;

    /// <summary>
    /// Reads the index and generation from the record's own header, so the handle names a live slot
    /// only while the record is allocated; after free, the index is 0.
    /// </summary>
    public ConnectionPointHandle getHandleToSelf() => ConnectionPointAllocator.convertHandle(SlabAllocator<ConnectionPoint>.fabricateHandleFromHeader(slabHeader));

    /// <summary>
    /// Walks from point to node to prop, finds the prototype connection by the node's and the
    /// point's indexes, then rotates its prop-local offset. An offset of (1,0,0) on a prop at
    /// (10,0,0) turned 90 degrees about Y lands at about (10,0,-1).
    /// </summary>
    public unsafe Vector3 getPosition(World world)
    {
        var node = world.get(owner);
        var prop = world.get(node->owner);
        var prototype = PropPrototypes.instance[prop->prototypeId].nodes[node->indexInOwner].connections[indexInOwner];
        Quaternion rot = Quaternion.Euler(prop->eulerRotation);
        return prop->position + rot * prototype.positionRelativeToProp;
    }

    public ConnectionPointBody body()
    {
        return SystemHolder.instance.syncer.propSyncer.tryGet(getHandleToSelf());
    }
}

public unsafe partial struct Node
{
    public SlabHeader slabHeader;
    public PropHandle owner;
    public int indexInOwner
    {
        get => _indexInOwner;
        set => _indexInOwner = (sbyte)value;
    }
    sbyte _indexInOwner;

    public int connectionPointCount
    {
        get => _connectionPointCount;
        private set => _connectionPointCount = (sbyte)value;
    }
    sbyte _connectionPointCount;
    fixed uint _connectionPoints[MAX_CONNECTION_POINT_COUNT * 2];
    const int MAX_CONNECTION_POINT_COUNT = 10;

    public FluidPrototypeId bucketItem;
    public int bucketAmount;
    public bool bucketFilling;
    public bool bucketDraining;

    public bool satisfied;

    /// <summary>
    /// The first connection point's type decides for the whole node, so point 0 must resolve.
    /// </summary>
    public unsafe bool isIntermediateNode(World world) => world.tryGet(getConnectionPoint(0))->connectionType == ConnectionPointType.IntermediateConnection;

    public unsafe bool isBucket(World world) => world.tryGet(getConnectionPoint(0))->connectionType == ConnectionPointType.BucketInput || world.tryGet(getConnectionPoint(0))->connectionType == ConnectionPointType.BucketOutput;

    /// <summary>
    /// fabricateHandleFromHeader does not depend on T, so the ConnectionPoint instantiation yields
    /// the same handle.
    /// </summary>
    public NodeHandle getHandleToSelf() => NodeAllocator.convertHandle(SlabAllocator<ConnectionPoint>.fabricateHandleFromHeader(slabHeader));

    public NodeBody body()
    {
        return SystemHolder.instance.syncer.propSyncer.tryGet(getHandleToSelf());
    }
}


public unsafe struct Prop
{
    public SlabHeader slabHeader;
    public PropPrototypeId prototypeId;
    public int nodeCount
    {
        get => _nodeCount;
        set => _nodeCount = (sbyte)value;
    }
    /// <summary>
    /// One bit per upgrade slot, so Bit limits these indexes to 0..7.
    /// </summary>
    byte _upgradeFlags;
    byte _lockedFlags;
    sbyte _nodeCount;
    public Vec3f position;
    public Vec3f eulerRotation;

    public const int MAX_NODE_COUNT = 6;
    /// <summary>
    /// Two uints per node: the handle value, then its generation.
    /// </summary>
    fixed uint _nodeIds[MAX_NODE_COUNT * 2];

    public PropExtraData data;

    public bool getUpgraded(int i) => Bit.get(_upgradeFlags, i);
    public void setUpgraded(int i, bool val) => Bit.set(ref _upgradeFlags, i, val);
    public bool getLocked(int i) => Bit.get(_lockedFlags, i);
    public void setLocked(int i, bool val) => Bit.set(ref _lockedFlags, i, val);
    public PropHandle getHandleToSelf() => PropAllocator.convertHandle(SlabAllocator<ConnectionPoint>.fabricateHandleFromHeader(slabHeader));

    public NodeHandle getNode(int i)
    {
        // Checks i against MAX_NODE_COUNT, not nodeCount; unused entries of a record from zeroed
        // slab memory read as NodeHandle.Null.
        SUtil.ReleaseAssert(i >= 0 && i < MAX_NODE_COUNT);
        return new NodeHandle { real = new SlabHandle { v = (int)_nodeIds[i * 2], generation = _nodeIds[i * 2 + 1] } };
    }

    public void addNode(NodeHandle h)
    {
        SUtil.ReleaseAssert(nodeCount < MAX_NODE_COUNT);
        // Appends at nodeCount, so getNode(i) returns the i-th added handle.
        _nodeIds[nodeCount * 2] = (uint)h.real.v;
        _nodeIds[nodeCount * 2 + 1] = h.real.generation;
        nodeCount++;
    }
}

/// <summary>
/// Links platforms to their neighbours by handle and packs two flags into one byte.
/// </summary>
public struct PlatformExtraData
{
    public PropHandle next;
    public PropHandle previous;
    byte _flags;
    public bool grounded
    {
        get => Bit.get(_flags, 0);
        set => Bit.set(ref _flags, 0, value);
    }
    public bool nextInMiddle
    {
        get => Bit.get(_flags, 1);
        set => Bit.set(ref _flags, 1, value);
    }
}

public readonly struct ConnectionPair : IEquatable<ConnectionPair>
{
    public readonly ConnectionPointHandle a;
    public readonly ConnectionPointHandle b;

    /// <summary>
    /// Orders the two points so that (x, y) and (y, x) build equal pairs with the same hash: lower
    /// distanceFromProducer first, then lower owner handle value, then lower indexInOwner.
    /// Distances 3 and 1 put the distance-1 point in a.
    /// </summary>
    public unsafe ConnectionPair(World world, ConnectionPointHandle aHandle, ConnectionPointHandle bHandle)
    {
        if (compareGreaterThan(world.get(aHandle), world.get(bHandle)))
        {
            this.a = bHandle;
            this.b = aHandle;
        }
        else
        {
            this.a = aHandle;
            this.b = bHandle;
        }
    }

    private static unsafe bool compareGreaterThan(ConnectionPoint* a, ConnectionPoint* b)
    {
        if (a->distanceFromProducer != b->distanceFromProducer) return a->distanceFromProducer > b->distanceFromProducer;
        if (!a->owner.Equals(b->owner)) return a->owner.real.v > b->owner.real.v;
        else return a->indexInOwner > b->indexInOwner;
    }

    public bool Equals(ConnectionPair other) => this.a.Equals(other.a) && this.b.Equals(other.b);

    public override int GetHashCode() => HashCode.Combine(a, b);
}

public unsafe partial struct NetUid : IEquatable<NetUid>
{
    public static readonly NetUid Empty = new NetUid(Guid.Empty);

    public fixed byte data[16];

    /// <summary>
    /// Guid.Parse throws on text that is not a GUID.
    /// </summary>
    public NetUid(string guid) : this(Guid.Parse(guid))
    {
    }

    public static bool operator ==(NetUid a, NetUid b) => a.Equals(b);

    public static bool operator !=(NetUid a, NetUid b) => !a.Equals(b);
}

public unsafe partial struct Inventory
{
    fixed int _count[(int)InventoryItemPrototypeId.MAX_VALUE];
    fixed byte _seen[4];

    /// <summary>
    /// Reads through getCount and writes through setCount; a count of 5 adjusted by -2 becomes 3.
    /// </summary>
    public void adjustCount(InventoryItemPrototypeId id, int value) => setCount(id, getCount(id) + value);
}

public struct PlayerData
{
    public NetUid id;
    public Vec3f position;
    public Vec3f rotation;
    public const int SizeOf = 40;

    public PlayerData(NetUid id, FirstPersonController player)
    {
        this.id = id;
        this.position = player.transform.position;
        // Uses the camera's world rotation rather than the body's, so the stored angles include
        // the camera's tilt.
        this.rotation = player.characterCamera.transform.rotation.eulerAngles;
    }
}
public struct ConnectionPointHandle : IEquatable<ConnectionPointHandle>
{
    public SlabHandle real;

    public static ConnectionPointHandle Null => new ConnectionPointHandle { real = SlabHandle.Null };

    public bool Equals(ConnectionPointHandle other) => this.real.Equals(other.real);

    public override unsafe bool Equals(object obj) {
        // A null comparison asks the world whether the handle still resolves, so a freed or stale
        // handle equals null even though the struct itself is never null.
        if (obj == null) return SystemHolder.instance.world.tryGet(this) == null;
        if (obj is ConnectionPointHandle o) return this.Equals(o);
        return false;
    }

    /// <summary>
    /// The right-hand side is object, so comparing two handles boxes one of them and goes through
    /// Equals(object).
    /// </summary>
    public static bool operator ==(ConnectionPointHandle a, object b) => a.Equals(b);
    public static bool operator !=(ConnectionPointHandle a, object b) => !(a == b);

    public override int GetHashCode() => real.GetHashCode();

    public unsafe ConnectionPoint* p => SystemHolder.instance.world.get(this);
}
public struct NodeHandle : IEquatable<NodeHandle>
{
    public SlabHandle real;

    public static NodeHandle Null => new NodeHandle { real = SlabHandle.Null };

    public bool Equals(NodeHandle other) => this.real.Equals(other.real);

    public override unsafe bool Equals(object obj)
    {
        // Same null rule as ConnectionPointHandle: the comparison is true when the node no longer
        // resolves.
        if (obj == null) return SystemHolder.instance.world.tryGet(this) == null;
        if (obj is NodeHandle o) return this.Equals(o);
        return false;
    }

    public static bool operator ==(NodeHandle a, object b) => a.Equals(b);
    public static bool operator !=(NodeHandle a, object b) => !(a == b);

    public override int GetHashCode() => real.GetHashCode();

    public unsafe Node* p => SystemHolder.instance.world.get(this);
}
