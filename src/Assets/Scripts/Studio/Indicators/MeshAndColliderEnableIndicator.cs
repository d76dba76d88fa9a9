/*
 * Extends the mesh toggle to a collider, turning it on and off with the mesh.
 */
using UnityEngine;

/// <summary>
/// Make a mesh appear and become collidable.
/// </summary>
public class MeshAndColliderEnableIndicator : MeshEnableIndicator {
    public Collider colliderTarget;

    public override void Awake() {
        base.Awake();
        // Starts matching the mesh, which the base Awake also sets to inverted.
        colliderTarget.enabled = inverted;
    }

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn();
        colliderTarget.enabled = true;
    }

    protected override void SetStateOff(bool skip = false) {
        base.SetStateOff();
        colliderTarget.enabled = false;
    }
}
