/*
 * Packs boolean flags into the bits of an int or a byte: set turns bit i on with an OR mask or off
 * with an AND-NOT mask, and get tests it. i must be below 32 or 8.
 */
using UnityEngine;

public static class Bit
{
    public static void set(ref int bits, int i, bool value)
    {
        SUtil.DebugAssert(i < 32);
        if (value)
        {
            bits |= (1 << i);
        }
        else
        {
            bits &= ~(1 << i);
        }
    }

    public static bool get(int bits, int i)
    {
        SUtil.DebugAssert(i < 32);
        return (bits & (1 << i)) != 0;
    }

    public static void set(ref byte bits, int i, bool value)
    {
        SUtil.DebugAssert(i < 8);
        if (value)
        {
            bits |= (byte)(1 << i);
        }
        else
        {
            bits &= (byte)~(1 << i);
        }
    }

    public static bool get(byte bits, int i)
    {
        SUtil.DebugAssert(i < 8);
        return (bits & (1 << i)) != 0;
    }
}
