/*
 * Toggles the Collider and MeshRenderer on each target GameObject together with its state, so the
 * targets appear and become solid as one.
 */
using UnityEngine;

public class MultiMeshAndColliderEnableIndicator : BaseIndicator {
    public GameObject[] targets;

    public override void Awake() {
        base.Awake();

        // Targets start enabled only when inverted, matching an off state; a target missing either
        // component just has the other set.
        foreach (var t in targets) {
            var cTarget = t.GetComponent<Collider>();
            var mrTarget = t.GetComponent<MeshRenderer>();

            // GetComponent returns null when the object has no such component, hence the checks
            // here and in both state methods.
            if (cTarget != null) {
                cTarget.enabled = inverted;
            }

            if (mrTarget != null) {
                mrTarget.enabled = inverted;
            }
        }
    }

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn();

        foreach (var t in targets) {
            var cTarget = t.GetComponent<Collider>();
            var mrTarget = t.GetComponent<MeshRenderer>();

            if (cTarget != null) {
                cTarget.enabled = true;
            }

            if (mrTarget != null) {
                mrTarget.enabled = true;
            }
        }
    }

    protected override void SetStateOff(bool skip = false) {
        base.SetStateOff();

        foreach (var t in targets) {
            var cTarget = t.GetComponent<Collider>();
            var mrTarget = t.GetComponent<MeshRenderer>();

            if (cTarget != null) {
                cTarget.enabled = false;
            }

            if (mrTarget != null) {
                mrTarget.enabled = false;
            }
        }
    }
}
