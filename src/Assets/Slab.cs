/*
 * Holds the world's simulation state in three natively allocated slab arrays of props, nodes and
 * connection points, reached through typed handles, and turns that state into a byte array and
 * back. UnManagedArray owns a malloc'd block and reports its size to the garbage collector, and
 * the three allocators wrap a SlabAllocator so typed handles convert to and from SlabHandle.
 * World.update advances one tick: it refreshes buckets on an interval, then runs node logic, prop
 * logic and the quest checks. save and load walk the same parts() sequence, so the slab arrays are
 * written and read in one order, and load rebuilds the connection and goal lookups afterwards.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Typed wrapper over a SlabHandle; equality and hashing use only the wrapped handle, so two
/// PropHandles are equal exactly when their SlabHandles are.
/// </summary>
public struct PropHandle : IEquatable<PropHandle>
{
    public SlabHandle real;

    static public PropHandle Null{get{return new PropHandle{real=SlabHandle.Null};}}

    public bool Equals(PropHandle other)
    {
        return this.real.Equals(other.real);
    }
    public override unsafe bool Equals(object? obj)
    {
        // The struct itself can never be null, so comparing with null asks the world whether the
        // handle still resolves; the result is true when tryGet finds no prop.
        if (obj == null)
        {
            return SystemHolder.instance.world.tryGet(this) == null;
        }
        if (obj is PropHandle)
        {
            PropHandle other = (PropHandle)obj;
            return this.Equals(other);
        }
        return false;
    }
    /// <summary>
    /// The right operand is typed Object so that p == null reaches Equals(object) and its world
    /// lookup; a PropHandle on the right is boxed and compared by handle.
    /// </summary>
    public static bool operator ==(PropHandle a, Object b)
    {
        return a.Equals(b);
    }
    public static bool operator !=(PropHandle a, Object b)
    {
        return !(a == b);
    }
    public override int GetHashCode()
    {
        return this.real.GetHashCode();
    }
    /// <summary>
    /// Resolved through the global world on every read; the pointer should not be kept across
    /// anything that reallocs the prop slab, since realloc may move the block.
    /// </summary>
    public unsafe Prop* p {get{ return SystemHolder.instance.world.get(this);}}
}

/// <summary>
/// Buffer of unmanaged T outside the managed heap; data and size change only through the
/// constructor, realloc and Dispose.
/// </summary>
public unsafe class UnManagedArray<T> : IUnmanagedArray, System.IDisposable, System.ICloneable
    where T : unmanaged
{
    
    public T* data { get; private set; }
    public int size { get; private set; }
    public UnManagedArray(int size)
    {
        this.size = size;
        this.data = (T*)NativeFuncs.malloc(size * sizeof(T));
        // Reports the native bytes to the GC so collection pressure counts memory it cannot see;
        // each add is matched by a remove in realloc or Dispose.
        System.GC.AddMemoryPressure(size * sizeof(T));
    }
    public int sizeInBytes { get { return size * sizeof(T); } }
    public void* bytes { get { return (void*)data; } }

    // do not mind the actual Dispose pattern right now, just some quick cleanup
    private void Dispose(bool disposing)
    {

        // Only an explicit Dispose suppresses the finalizer; when called from the finalizer, the
        // object is already being finalized.
        if (disposing)
        {
            System.GC.SuppressFinalize(this);
        }

        // Nulling data and zeroing size make a second Dispose, or the finalizer running after
        // Dispose, do nothing instead of freeing twice.
        if (data != null)
        {
            NativeFuncs.free((System.IntPtr)data);
            System.GC.RemoveMemoryPressure(size * sizeof(T));
            data = null;
            size = 0;
        }
    }
    public void Dispose()
    {
        Dispose(true);
    }

    ~UnManagedArray()
    {
        Dispose(false);
    }
    /// <summary>
    /// No bounds check is done, so i must lie in 0..size-1.
    /// </summary>
    public T* get(int i)
    {
        return &this.data[i];
    }
    public void zeroMemory()
    {
        NativeFuncs.memset((System.IntPtr)this.data, 0, (System.UIntPtr)(size * sizeof(T)));
    }

    /// <summary>
    /// Moves GC pressure from the old byte count to the new one. Growing from 4 to 10 elements with
    /// zeroNew clears elements 4 through 9 only; shrinking keeps the leading elements.
    /// </summary>
    public void realloc(int newSize, bool zeroNew = false)
    {
        int oldSize = size;
        size = newSize;
        this.data = (T*)NativeFuncs.realloc((System.IntPtr)data, size * sizeof(T));
        SUtil.ReleaseAssert(this.data != null);
        System.GC.RemoveMemoryPressure(oldSize * sizeof(T));
        System.GC.AddMemoryPressure(size * sizeof(T));
        if (size > oldSize)
        {
            if (zeroNew)
            {
                // The length is computed in 64-bit so the element count times sizeof(T) cannot
                // overflow an int here.
                NativeFuncs.memset((System.IntPtr)(this.data + oldSize), 0, (System.UIntPtr)((System.UInt64)((size) - (oldSize)) * (System.UInt64)sizeof(T)));
            }
        }
    }

    // realloc which sets the |size| property using sizeof(T) and |newByteSize|
    public void reallocInBytes(int newByteSize, bool zeroNew = false)
    {
        // Rejects byte counts that do not fill whole elements: with a 16-byte T, 48 bytes becomes
        // 3 elements and 50 fails.
        SUtil.ReleaseAssert(newByteSize % sizeof(T) == 0);
        this.realloc(newByteSize / sizeof(T), zeroNew);
    }
    public virtual unsafe System.Object Clone()
    {
        // The copy owns a separate native block, so disposing either array leaves the other valid.
        UnManagedArray<T> n = new UnManagedArray<T>(size);
        NativeFuncs.memcpy((System.IntPtr)n.data, (System.IntPtr)this.data, size * sizeof(T));
        return n;
    }
}
/// <summary>
/// Owns the serializable WorldData, the three slab allocators, and the connection and goal
/// collections; the collections are not part of save's output and load recalculates them.
/// </summary>
public unsafe class World
{
    public WorldData data;
    public bool resetSyncerOnNextLoad = false;
    public readonly PropAllocator props = new PropAllocator();
    public readonly NodeAllocator nodes = new NodeAllocator();
    public readonly ConnectionPointAllocator connectionPoints = new ConnectionPointAllocator();
    public System.Collections.Generic.HashSet<ConnectionPair> directedConnections = new System.Collections.Generic.HashSet<ConnectionPair>();
    public List<PropHandle> goals = new List<PropHandle>();
    public System.Collections.Generic.Dictionary<PropHandle, PropHandle> goalSinkToGoalMap = new System.Collections.Generic.Dictionary<PropHandle, PropHandle>();
    public World()
    {
        data.goalData.lifeSupportPointsRemaining = 172800.0;
    }


    public void update()
    {
        // Buckets refresh at most once per 60 ticks: with lastBucketUpdateTick at 0 they run at
        // tick 60, then 120, and so on.
        if (data.currentTick >= data.lastBucketUpdateTick + 60)
        {
            NodeLogic.updateBuckets(this);
            data.lastBucketUpdateTick = data.currentTick;
        }

        // Node logic runs before prop logic, and the tick counter advances last, so all of this
        // tick's work sees the same currentTick.
        NodeLogic.updateIfNeeded(this);
        PropLogic.update(this);
        miscQuestUpdate();
        data.currentTick++;
    }
    void miscQuestUpdate()
    {
        // The prop scan runs only while at least one of the three visit flags is still false; once
        // all three are set this block is skipped.
        if (!data.goalData.hasBeenToMachineMaker ||
            !data.goalData.hasBeenToLifeSupport ||
            !data.goalData.hasBeenToSubstrateMaker)
        {
            List<PropHandle> machineMakers = new List<PropHandle>();
            Prop* lifeSupport = null;
            Prop* substrateMaker = null;
            // Walks every slot of the prop slab and skips unallocated ones; every machine maker is
            // collected, but for life support and substrate maker only the last one found is kept.
            for (int i=0; i< this.props.slabs.size; ++i)
            {
                Prop* p = this.props.slabs.get(i);
                if (p->slabHeader.allocated)
                {
                    if (p->prototypeId == PropPrototypeId.MachineMaker)
                    {
                        machineMakers.Add(p->getHandleToSelf());
                    }
                    else if (p->prototypeId == PropPrototypeId.LifeSupport)
                    {
                        lifeSupport = p;
                    }
                    else if (p->prototypeId == PropPrototypeId.SubstrateMaker)
                    {
                        substrateMaker = p;
                    }
                }
            }
            for (int i=0; i<PlayerDataList.Count; ++i)
            {
                PlayerData player = this.data.players.get(i);
                // Slots whose id is NetUid.Empty are skipped as holding no player.
                if (!player.id.Equals(NetUid.Empty))
                {
                    foreach (var m in machineMakers)
                    {
                        Prop* mm = this.props.get(m);
                        // 10 meters
                        if ((player.position - mm->position).magnitude < 10.0)
                        {
                            this.data.goalData.hasBeenToMachineMaker = true;
                        }
                    }
                    if(lifeSupport != null && (player.position - lifeSupport->position).magnitude < 10.0)
                    {
                        this.data.goalData.hasBeenToLifeSupport = true;
                    }
                    if (substrateMaker != null && (player.position - substrateMaker->position).magnitude < 10.0)
                    {
                        this.data.goalData.hasBeenToSubstrateMaker = true;
                    }
                }
            }
        }
        // Once life support's remaining seconds exceed 315360000, this flag latches true and the
        // calculation is no longer run.
        if(!this.data.goalData.lifeSupportHasBeenOverFirstThreshold)
        {
            if(PropLogic.calculateLifeSupportSecondsRemaining(this) > 315360000.0)
            {
                this.data.goalData.lifeSupportHasBeenOverFirstThreshold = true;
            }
        }
    }

    /// <summary>
    /// This order defines the byte layout; save and load both iterate it, so reordering breaks
    /// reading bytes written earlier.
    /// </summary>
    IEnumerable<IUnmanagedArray> parts()
    {
        yield return props.slabs;
        yield return nodes.slabs;
        yield return connectionPoints.slabs;
    }

    // the layout that load reads: WorldData, then each part as an int32 byte count and its bytes
    public byte[] save()
    {
        var stream = new System.IO.MemoryStream();
        WorldData worldStruct = this.data;
        // Copies the struct to a local so its address can be taken for the span.
        stream.Write(new ReadOnlySpan<byte>(&worldStruct, sizeof(WorldData)));
        foreach (IUnmanagedArray u in parts())
        {
            // BitConverter uses the machine's byte order, and load reads the count back with the
            // same class.
            stream.Write(BitConverter.GetBytes(u.sizeInBytes));
            stream.Write(new ReadOnlySpan<byte>(u.bytes, u.sizeInBytes));
        }
        return stream.ToArray();
    }

    public void load(byte[] bytes)
    {
        // A pending reset marks the syncer's initial sync as not done and clears the request, so
        // it applies to one load only.
        if (this.resetSyncerOnNextLoad)
        {
            SystemHolder.instance.syncer.initialSyncDone = false;
            this.resetSyncerOnNextLoad = false;
        }
        int offset = 0;
        // Input shorter than one WorldData fails before any state is changed.
        SUtil.ReleaseAssert(bytes != null && bytes.Length >= sizeof(WorldData));
        fixed (byte* byteToLoad = bytes)
        {
            // 1. copy the world data
            WorldData* worldStruct = (WorldData*)(byteToLoad + offset);
            // Copies the struct out of the pinned array; pinning ends after this block and later
            // parts are read by index.
            this.data = *worldStruct;
            offset += sizeof(WorldData);
        }

        // 2. copy the other data
        foreach (IUnmanagedArray u in parts())
        {
            // a. first get the size of this part
            SUtil.ReleaseAssert(bytes.Length - offset >= 4);
            int subSize = BitConverter.ToInt32(bytes, offset);
            // account for the int we just read
            offset += 4;
            // A negative or overlong count stops the load, but by then data and any earlier parts
            // have already been overwritten.
            SUtil.ReleaseAssert(subSize >= 0 && subSize <= bytes.Length - offset);

            // Resizing without zeroNew is enough because the copy below overwrites every byte.
            u.reallocInBytes(subSize);
            System.Runtime.InteropServices.Marshal.Copy(bytes, offset, (System.IntPtr)u.bytes, subSize);
            // account for the data we just copied over
            offset += subSize;
        }
        // Leftover bytes after the last part also fail the load.
        SUtil.ReleaseAssert(offset == bytes.Length);
        // Derived lookups are recomputed from the freshly loaded slabs, since save never wrote
        // them.
        NodeLogic.recalculateDirectedConnectionList(this);
        PropLogic.recalculateGoalAssignments(this);

    }

    public Node* tryGet(NodeHandle handle)
    {
        return nodes.tryGet(handle);
    }
    public Node* get(NodeHandle handle)
    {
        return nodes.get(handle);
    }
    public void free(NodeHandle handle)
    {
        nodes.free(handle);
    }

    public ConnectionPoint* tryGet(ConnectionPointHandle handle)
    {
        return connectionPoints.tryGet(handle);
    }
    public ConnectionPoint* get(ConnectionPointHandle handle)
    {
        return connectionPoints.get(handle);
    }
    public void free(ConnectionPointHandle handle)
    {
        connectionPoints.free(handle);
    }

    public Prop* get(PropHandle handle)
    {
        return props.get(handle);
    }

    public Prop* get(PropHandle handle, PropPrototypeId prototypeId)
    {
        Prop* p = props.get(handle);
        SUtil.ReleaseAssert(p != null);
        return p;
    }
    public Prop* tryGet(PropHandle handle)
    {
        return props.tryGet(handle);
    }
    /// <summary>
    /// Returns null both when the handle does not resolve and when the prop has a different
    /// prototype.
    /// </summary>
    public Prop* tryGet(PropHandle handle, PropPrototypeId prototypeId)
    {
        Prop* p = props.tryGet(handle);
        return ((p == null)||(p->prototypeId != prototypeId)) ? null: p;
    }
    public void free(PropHandle handle)
    {
        props.free(handle);
    }
}
/// <summary>
/// Exposes typed handles over the generic SlabAllocator; convertHandle only wraps or unwraps the
/// same SlabHandle.
/// </summary>
public unsafe class ConnectionPointAllocator : SlabAllocator<ConnectionPoint>
{

    public static SlabHandle convertHandle(ConnectionPointHandle handle)
    {
        return handle.real;
    }
    public static ConnectionPointHandle convertHandle(SlabHandle handle)
    {
        return new ConnectionPointHandle { real = handle };
    }
    public new ConnectionPoint* get(ConnectionPointHandle handle)
    {
        return base.get(convertHandle(handle));
    }
    public ConnectionPoint* tryGet(ConnectionPointHandle handle)
    {
        return base.tryGet(convertHandle(handle));
    }
    public ConnectionPointHandle allocate()
    {
        return convertHandle(base.allocate());
    }
    public void free(ConnectionPointHandle handle)
    {
        // The converted SlabHandle selects the inherited free overload rather than this method, so
        // there is no recursion.
        free(convertHandle(handle));
    }
    public ConnectionPointAllocator()
        : base(256)
    { }
}


public unsafe class NodeAllocator : SlabAllocator<Node>
{
    public static SlabHandle convertHandle(NodeHandle handle)
    {
        return handle.real;
    }
    public static NodeHandle convertHandle(SlabHandle handle)
    {
        return new NodeHandle { real = handle };
    }
    public new Node* get(NodeHandle handle)
    {
        return base.get(convertHandle(handle));
    }
    public Node* tryGet(NodeHandle handle)
    {
        return base.tryGet(convertHandle(handle));
    }
    public NodeHandle allocate()
    {
        return convertHandle(base.allocate());
    }
    public void free(NodeHandle handle)
    {
        free(convertHandle(handle));
    }
    public NodeAllocator()
        : base(256)
    { }
}


public unsafe class PropAllocator : SlabAllocator<Prop>
{
    public static SlabHandle convertHandle(PropHandle handle)
    {
        return handle.real;
    }
    public static PropHandle convertHandle(SlabHandle handle)
    {
        return new PropHandle { real = handle };
    }
    public new Prop* get(PropHandle handle)
    {
        return base.get(convertHandle(handle));
    }
    public Prop* tryGet(PropHandle handle)
    {
        return base.tryGet(convertHandle(handle));
    }
    public PropHandle allocate()
    {
        return convertHandle(base.allocate());
    }
    public void free(PropHandle handle)
    {
        free(convertHandle(handle));
    }
    public PropAllocator()
        : base(256)
    { }
}
