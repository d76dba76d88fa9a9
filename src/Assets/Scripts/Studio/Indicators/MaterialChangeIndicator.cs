/*
 * Swaps a material on the target's MeshRenderer by indicator state, either the whole material or
 * one slot of its list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialChangeIndicator : BaseIndicator {
    private MeshRenderer _stateRenderer;
    public int materialIndex = -1;
    public Material onMaterial;
    public Material offMaterial;
    public GameObject target;

    public override void Awake() {
        base.Awake();
        _stateRenderer = target.GetComponent<MeshRenderer>();
    }

    protected override void SetStateOn(bool skip = false) {
        base.SetStateOn();
        _stateRenderer = target.GetComponent<MeshRenderer>();
        // -1 replaces the renderer's material; any other value replaces only that slot and must be
        // below the renderer's material count, or the list index throws.
        if (materialIndex == -1) {
            _stateRenderer.material = onMaterial;
        } else {
            // The list is read, edited and written back as a whole, leaving the other slots as
            // they were.
            var materials = new List<Material>();
            _stateRenderer.GetMaterials(materials);
            materials[materialIndex] = onMaterial;
            _stateRenderer.SetMaterials(materials);
        }
    }

    protected override void SetStateOff(bool skip = false) {
        base.SetStateOff();
        _stateRenderer = target.GetComponent<MeshRenderer>();
        if (materialIndex == -1) {
            _stateRenderer.material = offMaterial;
        } else {
            var materials = new List<Material>();
            _stateRenderer.GetMaterials(materials);
            materials[materialIndex] = offMaterial;
            _stateRenderer.SetMaterials(materials);
        }
    }
}
