using UnityEngine;
/// <summary>
/// Indicators are low magnitude primarily-unidirectional information indicators.
/// To use them, simply call their SetState method. They will decide how (if) they should play.
/// Only use the indicators if you can't easily use the BaseEvent system. The system is meant to be more accessible.
/// </summary>
public class BaseIndicator : MonoBehaviour {
    private bool _state = false;
    public BaseIndicator[] childIndicators;
    public bool latching = false;
    public bool inverted = false;

    public virtual void Awake() { }

    public virtual void Start() { }

    /// <summary>
    /// Applies the starting state even when it is unchanged, skipping transitions, then gives
    /// children the same starting state.
    /// </summary>
    public virtual void Init(bool startingState) {
        _state = startingState;
        OnStateChanged(true);
        foreach (BaseIndicator child in childIndicators) {
            child.Init(startingState);
        }
    }

    /// <summary>
    /// Unlike SetState, this ignores latching and always runs the state handlers, even when the
    /// value does not change.
    /// </summary>
    public void OverrideState(bool state) {
        _state = state;
        OnStateChanged();
    }

    public void SetState(bool inState, bool skip = false) {
        // Once a latching indicator is on, it can only be turned off through OverrideState or
        // Init.
        if (!inState && latching) {
            return;
        }

        if (inState != _state) {
            _state = inState;
            OnStateChanged(skip);
        }
    }

    /// <summary>
    /// Inverted swaps which handler runs, while _state still holds the requested value.
    /// </summary>
    private void OnStateChanged(bool skip = false) {
        if (_state) {
            if (inverted) {
                SetStateOff(skip);
            } else {
                SetStateOn(skip);
            }
        } else {
            if (inverted) {
                SetStateOn(skip);
            } else {
                SetStateOff(skip);
            }
        }
    }

    protected virtual void SetStateOn(bool skip = false) {
        SetChildrenState(true);
    }

    protected virtual void SetStateOff(bool skip = false) {
        SetChildrenState(false);
    }

    /// <summary>
    /// Children receive the value after this indicator's inversion, then apply their own inversion
    /// and latching.
    /// </summary>
    protected virtual void SetChildrenState(bool state) {
        foreach (BaseIndicator child in childIndicators) {
            child.SetState(state);
        }
    }
}
