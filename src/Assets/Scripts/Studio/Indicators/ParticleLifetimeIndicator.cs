/*
 * Scales the particle start lifetime by state, from the constant lifetime read in Awake.
 */
using UnityEngine;

/// <summary>
/// Modify a particle system's lifetime demand.
/// </summary>
public class ParticleLifetimeIndicator : BaseContinuousIndicator {
    private ParticleSystem _system;
    private float _baseLifetime;

    private void Awake() {
        _system = GetComponent<ParticleSystem>();
        _baseLifetime = _system.main.startLifetime.constant;
    }

    public override void SetState(float newState) {
        base.SetState(newState);
        ParticleSystem.MainModule main = _system.main;
        // For example a base of 2 and a state of 0.5 give a multiplier of 1.
        main.startLifetimeMultiplier = state * _baseLifetime;
    }
}
