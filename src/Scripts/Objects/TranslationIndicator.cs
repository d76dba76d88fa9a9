/*
 * Builds one paused tween from the target's world position at Start to that position plus
 * onOffset. The tween is delayed by firstTimeDelay and its auto-kill is turned off, so it is kept
 * for reuse.
 */
using UnityEngine;
using DG.Tweening;

public class TranslationIndicator : BaseTweenIndicator
{
    public Transform target;
    public Vector3 onOffset = Vector3.zero;
    private Vector3 _offPosition;

    public override void Start()
    {
        _offPosition = target.position;
        tween = target.DOMove(_offPosition + onOffset, duration)
            .SetEase(ease);
        tween.SetDelay(firstTimeDelay);
        tween.SetAutoKill(false);
        tween.Pause();
    }
}
