using UnityEngine;

/// <summary>
/// Just move a variable in an animator with the BaseTweenIndicator tween curve
/// </summary>
public class AnimationVariableIndicator : BaseTweenIndicator {
    public Animator targetAnimator;

    private void Update() {
        // Needs a float parameter named motion on the target Animator's controller.
        targetAnimator.SetFloat("motion", progress);
    }
}
