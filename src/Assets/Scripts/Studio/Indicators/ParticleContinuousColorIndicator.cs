using UnityEngine;

/// <summary>
/// Modify any particle system's color based on input 
/// </summary>
public class ParticleContinuousColorIndicator : BaseContinuousIndicator {
    private ParticleSystem _system;
    public Gradient gradient;

    private void Awake() {
        _system = GetComponent<ParticleSystem>();
    }

    public override void SetState(float newState) {
        base.SetState(newState);
        ParticleSystem.MainModule main = _system.main;
        // The gradient is sampled from 0 to 1, the same range SetState accepts.
        main.startColor = gradient.Evaluate(newState);
    }
}
