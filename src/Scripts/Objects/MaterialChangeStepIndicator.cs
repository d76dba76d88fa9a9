/*
 * Puts one material per step state on the target renderer. maxState is set from the array length
 * in Awake, so three materials give states 0 to 2.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class MaterialChangeStepIndicator : BaseStep
{
    public Material[] materials;
    public MeshRenderer target;

    public void Awake() {
        maxState = materials.Length - 1;
    }

    protected override void UpdateSetStates() {
        target.material = materials[state];
    }
}
