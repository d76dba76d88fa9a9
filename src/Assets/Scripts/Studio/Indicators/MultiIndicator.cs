/*
 * Drives every indicator found on this object and below it, in addition to its childIndicators
 * array, passing on Init and each state change.
 */
using UnityEngine;

public class MultiIndicator : BaseIndicator {
    public override void Init(bool startingState) {
        // the children first: setting this one's state sets theirs, which needs them set up
        var children = GetComponentsInChildren<BaseIndicator>();
        foreach (BaseIndicator child in children) {
            // GetComponentsInChildren includes this object's own components, so this one is
            // skipped to avoid calling itself.
            if (child == this) {
                continue;
            }

            child.Init(startingState);
        }
        base.Init(startingState);
    }

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn(skip);
        var children = GetComponentsInChildren<BaseIndicator>();
        foreach (BaseIndicator child in children) {
            if (child == this) {
                continue;
            }

            // Children are set with skip false, so they play their transitions even when this
            // change was skipped.
            child.SetState(true);
        }
    }

    protected override void SetStateOff(bool skip = false) {
        base.SetStateOff(skip);
        var children = GetComponentsInChildren<BaseIndicator>();
        foreach (BaseIndicator child in children) {
            if (child == this) {
                continue;
            }

            child.SetState(false, false);
        }
    }
}
