using UnityEngine;

/// <summary>
/// Set a particle system's size output to its state
/// </summary>
public class ParticleStartSizeIndicator : BaseContinuousIndicator {
    private ParticleSystem _system;
    private float _baseStartSize;

    private void Awake() {
        _system = GetComponent<ParticleSystem>();
        // The size at Awake is the full value. State 0.5 halves it, and state 0 gives size 0.
        _baseStartSize = _system.main.startSizeMultiplier;
    }

    public override void SetState(float newState) {
        base.SetState(newState);
        ParticleSystem.MainModule main = _system.main;
        main.startSizeMultiplier = state * _baseStartSize;
    }
}
