/*
 * Swaps the target MeshFilter's mesh between onMesh and offMesh by indicator state.
 */
using UnityEngine;

public class MeshChangeIndicator : BaseIndicator {
    public Mesh onMesh;
    public Mesh offMesh;
    public MeshFilter target;

    public override void Awake() {
        // The mesh present at Awake becomes the off mesh, replacing any value set on offMesh.
        offMesh = target.mesh;
    }

    protected override void SetStateOn(bool skip = false) {
        target.mesh = onMesh;
        base.SetStateOn();
    }

    protected override void SetStateOff(bool skip = false) {
        target.mesh = offMesh;
        base.SetStateOff();
    }
}
