/*
 * Enables or disables every listed SpriteRenderer to match the indicator state, then hands the
 * change to the base indicator with skip false.
 */
using UnityEngine;

public class SpriteEnablerIndicator : BaseIndicator
{
    public SpriteRenderer[] renderers;

    protected override void SetStateOn(bool skip = false) {
        foreach (var r in renderers) {
            r.enabled = true;
        }
        base.SetStateOn(false);
    }

    protected override void SetStateOff(bool skip = false) {
        foreach (var r in renderers) {
            r.enabled = false;
        }
        base.SetStateOff(false);
    }
}
