/*
 * Keeps unmanaged records in one growable array and hands out handles that carry a 1-based index
 * and a generation. Each record type must start with a SlabHeader holding that index, an allocated
 * bit and the generation. allocate reuses the first free slot or doubles the array. get asserts,
 * and tryGet returns null, when a handle's slot is out of range, free, or of another generation;
 * free wipes the record but keeps the generation, so handles to freed slots stop resolving.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;


public struct SlabHeader
{
    /// <summary>
    /// Bit 31 is the allocated flag and bits 0-30 hold the index; index 5 while allocated is stored
    /// as 0x8000_0005.
    /// </summary>
    uint indexAndAllocated;

    public uint generation;

    public bool allocated
    {
        get => (indexAndAllocated & 0x8000_0000) != 0;
        set
        {
            uint unallocatedIndex = indexAndAllocated & 0x7FFF_FFFF;
            uint allocatedBit = value ? 1u << 31 : 0;
            indexAndAllocated = unallocatedIndex | allocatedBit;
        }
    }

    public int index
    {
        get => (int)(indexAndAllocated & 0x7FFF_FFFF);
        set
        {
            SUtil.DebugAssert(value >= 0, "");
            uint unallocatedIndex = (uint)value;
            uint allocatedBit = indexAndAllocated & 0x8000_0000;
            indexAndAllocated = unallocatedIndex | allocatedBit;
        }
    }
}

public struct SlabHandle : IEquatable<SlabHandle>
{
    // 0 is null
    public int v;
    public uint generation;

    public static SlabHandle Null => new SlabHandle { v = 0, generation = 0 };

    public bool Equals(SlabHandle other) => v == other.v && generation == other.generation;

    public override int GetHashCode() => HashCode.Combine(v, generation);
}

public abstract class SlabAllocator<T> where T : unmanaged
{
    public UnManagedArray<T> slabs;
    protected SlabAllocator(int initialSize = 256)
    {
        FieldInfo field = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)[0];
        SUtil.DebugAssert(field.FieldType == typeof(SlabHeader));
        // Keeping the header at offset zero lets get, allocate and free cast a T* straight to a
        // SlabHeader*.
        SUtil.DebugAssert(Marshal.OffsetOf(typeof(T), field.Name) == IntPtr.Zero);
        this.slabs = new UnManagedArray<T>(initialSize);
        // Zeroed slots start out unallocated, with generation 0.
        this.slabs.zeroMemory();
    }

    protected unsafe T* get(SlabHandle handle)
    {
        // A handle's v is the index plus one, so v 3 reads slot 2, and the Null handle's 0 becomes
        // -1 and fails the range check.
        int index = handle.v - 1;
        SUtil.ReleaseAssert(index >= 0 && index < slabs.size);
        SlabHeader* header = (SlabHeader*)slabs.get(index);
        SUtil.ReleaseAssert(header->allocated);
        SUtil.ReleaseAssert(header->generation == handle.generation);
        return (T*)header;
    }

    protected unsafe T* tryGet(SlabHandle handle)
    {
        int index = handle.v - 1;
        if (index < 0 || index >= slabs.size)
            return null;
        SlabHeader* item = (SlabHeader*)slabs.get(index);
        if (!item->allocated)
            return null;
        if (item->generation != handle.generation)
            return null;
        return (T*)item;
    }

    protected unsafe SlabHandle allocate()
    {
        // find free slot...
        int index = -1;
        for (int i = 0; i < slabs.size; i++)
        {
            SlabHeader* header = (SlabHeader*)slabs.get(i);
            if (!header->allocated)
            {
                index = i;
                break;
            }
        }
        if (index == -1)
        {
            int oldSize = slabs.size;
            // A full array of 256 grows to 512 and uses the first new slot, 256; an empty array
            // grows to 1.
            slabs.realloc(Math.Max(1, oldSize * 2), true);
            index = oldSize;
        }

        SlabHeader* slab = (SlabHeader*)slabs.get(index);
        slab->allocated = true;
        slab->index = index + 1;
        // A slot's first use gives it generation 1, so a zeroed header or the Null handle never
        // matches it.
        ++slab->generation;
        return fabricateHandleFromPointer((T*)slab);
    }

    public static SlabHandle fabricateHandleFromHeader(SlabHeader header) => new SlabHandle {v = header.index, generation = header.generation};

    protected static unsafe SlabHandle fabricateHandleFromPointer(T* item) => fabricateHandleFromHeader(*(SlabHeader*)item);

    protected unsafe void free(SlabHandle handle)
    {
        SlabHeader* state = (SlabHeader*)get(handle);
        SUtil.ReleaseAssert(state->allocated);
        uint generation = state->generation;
        // The wipe also clears the allocated bit and the index; restoring the generation makes the
        // next allocate of this slot move past every older handle's value.
        NativeFuncs.memset((IntPtr)state, 0, (UIntPtr)sizeof(T));
        state->generation = generation;
    }
}
