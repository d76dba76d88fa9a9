/*
 * Scales a transform between its scale at Awake and that scale times onScale as the indicator
 * turns on or off. Each change plays a DOTween sequence that sets the child state once the scale
 * finishes. Any running sequence is killed first, so switching back starts from the current scale
 * and does not queue behind the old tween.
 */
using UnityEngine;
using DG.Tweening;

public class ScaleTweenIndicator : BaseSequenceIndicator
{
    public Transform controlledTransform;
    public float onScale;
    public float scaleTime;
    public Ease ease;
    private Vector3 _startLocalScale;

    public override void Awake() {
        base.Awake();
        // Both targets are relative to this. For example, (1,2,1) with onScale 1.5 grows to
        // (1.5,3,1.5) and shrinks back to (1,2,1).
        _startLocalScale = controlledTransform.localScale;
    }
 
    private void StartScaleToTarget() {
        if (sequence != null) {
            sequence.Kill();
        }

        // Children are turned on only after the scale-up completes, and the callback is lost if
        // the sequence is killed early.
        sequence = DOTween.Sequence()
            .Append(
                controlledTransform.DOScale(
                    _startLocalScale * onScale, scaleTime
                ).SetEase(ease)
            )
            .AppendCallback(
                delegate { SetChildrenState(true); }
            )
            .Play();
    }
    
    private void StartScaleToStart() {
        if (sequence != null) {
            sequence.Kill();
        }

        sequence = DOTween.Sequence()
            .Append(
                controlledTransform.DOScale(
                    _startLocalScale, scaleTime
                ).SetEase(ease)
            )
            .AppendCallback(
                delegate { SetChildrenState(false); }
            )
            .Play();
    }

    protected override void SetStateOn(bool skip = false)
    {
        StartScaleToTarget();
    }

    protected override void SetStateOff(bool skip = false)
    {
        StartScaleToStart();
    }

    private void OnDestroy() {
        sequence.Kill();
    }

    private void OnDisable() {
        sequence.Kill();

    }
}
