/*
 * Locks or frees a hinge by its indicator state: off freezes the rigidbody's rotation and uses
 * offAxis, on removes all constraints and uses onAxis.
 */
using UnityEngine;

/// <summary>
/// Disallow motion between a hinge and its parent until set true. 
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(HingeJoint))]
public class HingeAxisIndicator : BaseIndicator {
    private HingeJoint _joint;
    private Rigidbody _rigidbody;
    public Vector3 onAxis;
    public Vector3 offAxis;
    public bool falseStateRotationReset = false;

    public override void Awake() {
        _joint = GetComponent<HingeJoint>();
        _rigidbody = GetComponent<Rigidbody>();
    }

    public override void Start() {
        base.Start();
        _joint.axis = offAxis;
        _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        // A zero connected mass scale stops the joint from pushing on the connected body.
        _joint.connectedMassScale = 0;
    }

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn();
        _rigidbody.constraints = RigidbodyConstraints.None;
        _joint.axis = onAxis;
    }

    protected override void SetStateOff(bool skip = false) {
        base.SetStateOff();
        _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        _joint.axis = offAxis;
        // Optionally snaps the hinge back to its rest rotation when turned off.
        if (falseStateRotationReset) {
            _joint.transform.localRotation = Quaternion.identity;
        }
    }
}
