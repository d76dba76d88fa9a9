using UnityEngine;

/// <summary>
/// Indicators are simple continuous variable change showcases. The most basic of these is the setting of values.
/// Draw inspiration from the way we set things like emission on particle effects to indicate an object's state.
/// </summary>
public class BaseContinuousIndicator : MonoBehaviour {
    public float state;

    private float _maxState = 1;

    /// <summary>
    /// Only values from 0 to 1 are accepted. Values outside that range are dropped, not clamped, so
    /// state keeps its previous value.
    /// </summary>
    public virtual void SetState(float newState) {
        if (newState > _maxState) {
            return;
        }

        if (newState < 0) {
            return;
        }

        if (newState == state) {
            return;
        }

        state = newState;
    }
}
