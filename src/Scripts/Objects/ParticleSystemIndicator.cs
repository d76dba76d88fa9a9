/*
 * Drives a ParticleSystem on the same object: turning on plays it, while turning off stops it only
 * when loopingParticles is set and also clears live particles when killOnStop is set. Otherwise a
 * non-looping burst finishes on its own.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ParticleSystemIndicator : BaseIndicator
{
    private ParticleSystem _particleSystem;

    public bool loopingParticles = true;
    public bool killOnStop = false;

    public override void Awake() {
        base.Awake();
        _particleSystem = GetComponent<ParticleSystem>();
    }

    protected override void SetStateOn(bool skip = false)
    {
        _particleSystem.Play();
        base.SetStateOn(false);
    }

    protected override void SetStateOff(bool skip = false)
    {
        if (loopingParticles) {
            _particleSystem.Stop();
        }

        if (killOnStop) {
            _particleSystem.Clear();
        }

        base.SetStateOff(false);
    }
}
