using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Step which enables/disables provided indicators based on its state
/// </summary>
public class BaseStepIndicator : BaseStep
{
    [Serializable]
    public class IntBaseIndicatorPair
    {
        public int index;
        public BaseIndicator indicator;
    }

    public List<IntBaseIndicatorPair> indicators = new List<IntBaseIndicatorPair>();
    
    protected override void UpdateSetStates() {
        foreach (var pair in indicators) {
            // the value is enabled if the index is <= the state
            pair.indicator.SetState(pair.index <= state);
        }
    }
}
