/*
 * Maps state to the particle emission rate, playing the system while state is above zero and
 * stopping and clearing it at zero.
 */
using UnityEngine;

/// <summary>
/// Modify a particle system's emission count
/// </summary>
public class ParticleEmissionCountIndicator : BaseContinuousIndicator {
    private ParticleSystem _system;
    public float minEmission = 1;
    public float maxEmission = 4;
    private float _variableEmission;

    private void Awake() {
        _system = GetComponent<ParticleSystem>();
        _variableEmission = maxEmission - minEmission;
    }

    public override void SetState(float newState) {
        base.SetState(newState);
        ParticleSystem.EmissionModule emission = _system.emission;

        if (state > 0) {
            // For example state 0.5 with min 1 and max 4 gives 0.5 × 3 + 1 = 2.5 per second.
            emission.rateOverTime = state * _variableEmission + minEmission;
            if (!_system.isPlaying) {
                _system.Play();
            }
        } else {
            _system.Stop();
            _system.Clear();
        }
    }
}
