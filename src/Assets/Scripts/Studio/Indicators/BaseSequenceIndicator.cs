/*
 * Builds a fresh DOTween sequence on each state change and plays it forward; subclasses override
 * the two Build methods to fill the sequence, and the base versions only log.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Manages playing a sequence when called.
/// Can be inherited to set up custom sequences.
/// </summary>
public class BaseSequenceIndicator : BaseIndicator {
    protected Sequence sequence;

    protected override void SetStateOn(bool skip = false) {
        // The base SetStateOn is not called, so childIndicators are not set from this class.
        BuildToSequence();
        sequence.PlayForward();
    }

    protected override void SetStateOff(bool skip = false) {
        BuildFromSequence();
        sequence.PlayForward();
    }

    protected virtual void BuildToSequence() {
        sequence = DOTween.Sequence();
        sequence.AppendCallback(() => { Debug.Log($"Sequence Indicator on {gameObject.name} playing its ToSequence"); });
    }

    protected virtual void BuildFromSequence() {
        sequence = DOTween.Sequence();
        sequence.AppendCallback(() => {
            Debug.Log($"Sequence Indicator on {gameObject.name} playing its FromSequence");
        });
    }

    private void OnDestroy() {
        sequence.Kill();
    }
}
