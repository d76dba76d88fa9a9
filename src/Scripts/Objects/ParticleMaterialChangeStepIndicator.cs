/*
 * Swaps the target particle system's renderer material by step state; Awake sets maxState so that,
 * for example, three materials allow states 0 to 2.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ParticleMaterialChangeStepIndicator : BaseStep
{
    public Material[] materials;
    public ParticleSystem target;

    public void Awake() {
        maxState = materials.Length - 1;
    }

    protected override void UpdateSetStates() {
        target.GetComponent<Renderer>().material = materials[state];
    }
}
