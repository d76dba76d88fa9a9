/*
 * Passes an on state to the children only after a random wait of minInterval to maxInterval
 * seconds. A value of -1 marks no pending event, so turning off before the wait ends cancels it.
 */
using System;
using UnityEngine;


public class RandomPausePassthroughIndicator : BaseIndicator
{
    private float _nextOnEvent = -1;
    public float minInterval = 0.5f;
    public float maxInterval = 0.75f;
    
    protected override void SetStateOn(bool skip = false) {
        _nextOnEvent = Time.time + UnityEngine.Random.Range(minInterval, maxInterval);
    }

    protected override void SetStateOff(bool skip = false) {
        _nextOnEvent = -1;
        base.SetStateOff();
    }

    void Update() {
        if (_nextOnEvent > -1 && _nextOnEvent < Time.time) {
            SetChildrenState(true);
        }
    }
}
