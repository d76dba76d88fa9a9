using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls the falloff of a Light, and also allows temporarily adjusting its intensity.
/// </summary>
[RequireComponent(typeof(Light))]
public class TweenLightIntensity : MonoBehaviour {
    /// <summary>
    /// The falloff time.
    /// </summary>
    public float falloffTime = 0.5f;

    /// <summary>
    /// The ease to use for falloff.
    /// </summary>
    public Ease ease = Ease.OutQuad;

    private Light flasher; //The managed flashing light.
    private Tween tween; //The tween representing the light.
    private float intensity = 1; //The intensity the tween has reached.
    /// <summary>
    /// This is captured before Awake zeroes the light, and it is the tween's start value.
    /// </summary>
    private float startingIntensity; //The intensity of the Light this script originally pointed at. Saved because we are going to set the intensity to 0.

    private List<int> triggers; //The light triggers.
 
    private void Awake() {
        triggers = new List<int>();
        flasher = GetComponent<Light>();
        startingIntensity = flasher.intensity;
        flasher.intensity = 0;

        // AutoKill is off so the tween survives completion and Rewind/PlayForward can replay it on
        // every flash.
        tween = DOTween.To((x) => { intensity = x; }, startingIntensity, 0, falloffTime).SetEase(ease).SetAutoKill(false);
        tween.Play();
    }

    /// <summary>
    /// Rewinds and replays the light tween. Can be used as a trigger with OnPropStarted, OnPropEnded, etc.
    /// If the parameter passed here equals the parameter here that's in the triggers list, 
    /// then the parameters are removed from the list. This prevents conditional situations where
    /// propagation spaghettis into another triggering.
    /// </summary>
    /// <param name="trigger"></param>
    public void Flash(int trigger) {
        // Calls with the same trigger alternate. The first flashes and records it, the second only
        // removes it, and the third flashes again.
        if (triggers.Contains(trigger)) {
            triggers.Remove(trigger);
            return;
        }

        // Rewinding puts intensity back at startingIntensity before it fades to 0 again.
        tween.Rewind();
        tween.PlayForward();
        triggers.Add(trigger);
    }

    void Update() {
        // The tween only writes the field. The light is updated here once per frame.
        flasher.intensity = intensity;
    }
}
