/*
 * Sets the Light's intensity each frame from the tween progress; for example progress 0.5 between
 * 0 and 1 gives 0.5.
 */
using UnityEngine;

public class LightFadeIndicator : BaseTweenIndicator {
    public float onIntensity = 1;
    public float offIntensity = 0;

    public override void Awake() {
        base.Awake();
    }

    private void Update() {
        if (tween != null) {
            var val = (onIntensity - offIntensity) * progress + offIntensity;
            GetComponent<Light>().intensity = val;
        }
    }
}
