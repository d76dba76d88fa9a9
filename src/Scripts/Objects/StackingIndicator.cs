using System;
using UnityEngine;

// All indicators on the list always get called on an update.
/// <summary>
///     Stacks any number of indicators to have them enable and disable based on steps
///     e.g. passwordPad
///     indicatorStack = [[indicator00, indicator01, indicator02], [indicator10, indicator11, indicator12], ...]
/// </summary>
public class StackingIndicator : BaseStep
{
    [Serializable]
    public class IndicatorCollection
    {
        public BaseIndicator[] indicators;
    }

    public IndicatorCollection[] indicatorStack;

    protected override void UpdateSetStates() {
        // Turn everything off, then turn on the indicators of the current state
        foreach (var stack in indicatorStack) {
            foreach (var indicator in stack.indicators) {
                indicator.SetState(false);
            }
        }

        foreach (var indicator in indicatorStack[state].indicators) {
            indicator.SetState(true);
        }
    }
}
