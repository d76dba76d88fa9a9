using System;
using UnityEngine;


/// <summary>
/// A Base class for steps via states like wine glasses, empty icons, etc.
/// </summary>
public class BaseStep : MonoBehaviour {
    // The current state of this step
    public int state = 0;

    // This value specifies at which state this Step has the highest state.
    // e.g. A two-state step would have a maxState of 1 [0-1].
    public int maxState = 1;

    // This is used if generically this object should start at full.
    // e.g. a wine glass that is expected to start full.
    public bool startsFull;

    // Call this to get the step initialized properly
    public void Init() {
        if (startsFull) {
            state = maxState;
        }
        UpdateSetStates();
    }

    // Change the stage only if it changes
    // the new state gets capped at maxState to avoid any out of bounds accesses.
    public virtual void SetState(int newState) {
        if (state != newState) {
            state = Math.Min(newState, maxState);
            UpdateSetStates();
        }
    }

    // Override this function to specify a function to set
    protected virtual void UpdateSetStates() {
    }
}
