using UnityEngine;

/// <summary>
/// A very simple indicator to switch off all children of the object ,
/// e.g. to disable flickers in a bad lighting situation. 
/// </summary>
public class ChildGameobjectEnablerIndicator : BaseIndicator {

    /// <summary>
    /// Forces the off look at start without touching _state. For an inverted indicator that means
    /// the children are enabled.
    /// </summary>
    public override void Start() {
        base.Start();
        if (inverted) {
            SetStateOn();
        } else {
            SetStateOff();
        }

    }

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn();
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    protected override void SetStateOff(bool skip = false) {
        base.SetStateOff();
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
}
