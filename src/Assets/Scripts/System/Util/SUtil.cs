/*
 * Holds assertion helpers that throw on failure, plus an in-place list shuffle extension.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Some "miscellaneous" utilities

public static class SUtil
{
    public static void ReleaseAssert(bool val, string message = "")
    {
        // An empty message gives just "assertion failed"; otherwise the message follows a colon.
        if (!val)
            throw new Exception($"assertion failed{(message.Length == 0 ? "" : ": " + message)}");
    }

    public static void ReleaseAssertEqual(int expected, int actual)
    {
        if (expected != actual)
            throw new Exception($"assertion failed, expected: {expected.ToString()}, actual: {actual.ToString()}");
    }

    public static void DebugAssert(bool val, string message = "")
    {
    }

    public static void shuffle<T>(this IList<T> list, System.Random random)
    {
        int n = list.Count;
        // This is a Fisher-Yates shuffle working back from the end, and lists with 0 or 1 items
        // stay unchanged.
        while (n > 1)
        {
            n--;
            // Next(n + 1) gives 0..n inclusive, so for n = 2, k is 0, 1 or 2, and k == n leaves
            // that item in place.
            int k = random.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
