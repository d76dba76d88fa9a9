/*
 * Switches the particle system's start color between onColor and the color it had at Awake as the
 * indicator turns on or off.
 */
using UnityEngine;
using DG.Tweening;

public class ParticleColorIndicator : BaseIndicator
{
    public ParticleSystem system;
    public Color onColor = Color.red;
    private Color _offColor;
    public override void Awake() {
        base.Awake();
        // This is read once, so turning the indicator off always restores the start color from
        // before the first change.
        _offColor = system.main.startColor.color;
    }

    protected override void SetStateOn(bool skip = false)
    {
        base.SetStateOn(false);
        var startColor = system.main.startColor;
        startColor.color = onColor;
        // MainModule is a struct wrapper over the system, so assigning startColor through this
        // local copy applies the change to the particle system itself.
        ParticleSystem.MainModule main = system.main;
        main.startColor = startColor;
    }

    protected override void SetStateOff(bool skip = false)
    {
        base.SetStateOff(false);
        var startColor = system.main.startColor;
        startColor.color = _offColor;
        ParticleSystem.MainModule main = system.main;
        main.startColor = startColor;
    }
}
