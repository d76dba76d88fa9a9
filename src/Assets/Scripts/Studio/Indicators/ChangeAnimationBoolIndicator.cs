using UnityEngine;

/// <summary>
/// Swap an indicator variable false true between two indicator states
/// </summary>
public class ChangeAnimationBoolIndicator : BaseIndicator {
    public Animator target;
    /// <summary>
    /// Must match a bool parameter on the target Animator's controller.
    /// </summary>
    public string animBoolName = "default";

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn();
        target.SetBool(animBoolName, true);
    }

    protected override void SetStateOff(bool skip = false) {
        base.SetStateOff();
        target.SetBool(animBoolName, false);
    }
}
