using UnityEngine;

/// <summary>
/// A very simple but surprisingly powerful indicator. Scale any object to its state.
/// Note that this won't actually linearly scale the objects; instead, it will start where the object's scale is set.
/// </summary>
public class ContinuousToScale : BaseContinuousIndicator {
    public Vector3 baseScale;
    public float startScale;
    public float endScale;
    public Vector3 scaleMod;
    public Transform target;

    public override void SetState(float newState) {
        base.SetState(newState);
        // Example: startScale 1, endScale 3 and state 0.5 give baseScale plus scaleMod times 1.
        target.localScale = baseScale + scaleMod * ((endScale - startScale) * state);
    }
}
