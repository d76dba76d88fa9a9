/*
 * Shows or hides the target renderer by state; Awake starts it visible only when inverted,
 * matching an off state.
 */
using UnityEngine;

public class MeshEnableIndicator : BaseIndicator {
    public MeshRenderer target;

    public override void Awake() {
        target.enabled = inverted;
    }

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn();
        target.enabled = true;
    }

    protected override void SetStateOff(bool skip = false) {
        target.enabled = false;
        base.SetStateOff();
    }
}
