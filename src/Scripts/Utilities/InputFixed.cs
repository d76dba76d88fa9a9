/*
 * Keeps its own key snapshots indexed by KeyCode value and finds key-down edges by comparing two
 * successive update calls.
 */
using System;
using System.Linq;
using UnityEngine;

// Sometimes input is ignored, this wrapper fixes it.
public static class InputFixed {
    static bool[] previous;
    static bool[] current;
    static int maxValue;
    
    static InputFixed() {
        // Sized to the largest KeyCode value plus one, so every KeyCode cast to int is a valid
        // index.
        maxValue = Enum.GetValues (typeof(KeyCode)).Cast<KeyCode>().Select(x => (int)x).Max() + 1;
        previous = new bool[maxValue];
        current = new bool[maxValue];
    }

    public static void update() {
        // Swapping reuses the two arrays without allocating. The last snapshot becomes previous,
        // and current is refilled.
        bool[] tmp = current;
        current = previous;
        previous = tmp;
        for (int i = 0; i < maxValue; i++) {
            // Gaps in the KeyCode numbering are skipped.
            if (Enum.IsDefined (typeof (KeyCode), i)) {
                current[i] = Input.GetKey ((KeyCode)i);
            }
        }
    }
    
    public static bool GetKeyDown(KeyCode key) {
        // True only when the key is held in the latest snapshot and was not held in the one
        // before.
        return current[(int)key] && !previous[(int)key];
    }
    
    // button is 0 to 6
    public static bool GetMouseButtonDown(int button) {
        SUtil.ReleaseAssert(button <= 6);
        return GetKeyDown(KeyCode.Mouse0 + button);
    }
}
