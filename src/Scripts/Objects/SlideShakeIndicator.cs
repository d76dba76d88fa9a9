/*
 * Builds a paused DOTween position shake on target, with firstTimeDelay as its start delay. Any
 * earlier tween is killed first, so only one shake is kept for this indicator.
 */
using UnityEngine;
using DG.Tweening;

public class SlideShakeIndicator : BaseTweenIndicator
{
    public Transform target;
    public Vector3 shakeStrength = Vector3.one;
    public int vibrato = 1;
    public float randomness = 1;
    public bool fadeOut = true;
    public ShakeRandomnessMode mode = ShakeRandomnessMode.Full;

    public override void Start() {
        SetTween();
    }

    private void SetTween() {
        if (tween != null) {
            tween.Kill();
        }

        tween = target.DOShakePosition(duration, shakeStrength, vibrato, randomness, false, fadeOut, mode);
        tween.SetDelay(firstTimeDelay);
        tween.Pause();
    }
}
