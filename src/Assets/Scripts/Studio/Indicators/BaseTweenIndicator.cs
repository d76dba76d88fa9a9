using DG.Tweening;
using UnityEngine;

/// <summary>
/// Manages playing a tween when needed.
/// </summary>
public class BaseTweenIndicator : BaseIndicator {
    public float duration = 2f;
    public Ease ease = Ease.Linear;
    protected Tween tween;
    protected float progress = 0;
    public float firstTimeDelay = 0;

    public override void Init(bool startingState) {
        tween?.Kill(); // one set up before
        // Drives progress from 0 to 1 over duration. The tween is kept paused and not auto-killed,
        // so the state changes can play it forward and back many times.
        tween = DOTween.To(x => { progress = x; }, 0, 1, duration);
        tween.SetDelay(firstTimeDelay);
        tween.SetEase(ease);
        tween.SetAutoKill(false);
        tween.Pause();
        base.Init(startingState);
    }

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn(skip);
        if (!skip) {
            tween.PlayForward();
        }

        if (skip) {
            // Skip jumps straight to the end value without animating.
            tween.Goto(1f);
        }
    }

    protected override void SetStateOff(bool skip = false) {
        base.SetStateOff(skip);
        if (!skip) {
            tween.PlayBackwards();
        }

        if (skip) {
            tween.Goto(0f);
        }
    }

    // the tween lives on while the object is disabled, so it still plays once enabled again
    private void OnDestroy() {
        // Auto-kill is off, so the tween is only killed here.
        tween?.Kill();
    }
}
