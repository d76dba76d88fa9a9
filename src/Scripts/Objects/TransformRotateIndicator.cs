/*
 * Rotates target by onRotation, in Euler degrees, when turned on, and restores the local rotation
 * saved in Awake when turned off. Off therefore returns to the starting pose instead of undoing
 * the rotation step by step.
 */
using UnityEngine;
using DG.Tweening;

public class TransformRotateIndicator : BaseIndicator
{
    public Transform target;

    private Quaternion _offRotation;
    public Vector3 onRotation;
    
    public override void Awake() {
        base.Awake();
        _offRotation = target.transform.localRotation;
    }

    protected override void SetStateOn(bool skip = false)
    {
        base.SetStateOn(false);
        target.Rotate(onRotation);
    }

    protected override void SetStateOff(bool skip = false)
    {
        base.SetStateOff(false);
        target.localRotation = _offRotation;
    }
}
