/*
 * Gives a reducer prop the shared tooltip: heading, status row and fluid needs. On each update it
 * marks the prop "Active" exactly when its first node is satisfied.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ReducerBehaviour : PropBehaviour, IAmMovable, TooltipProvider {
    public ReducerBehaviour() : base(PropPrototypeId.Reducer) {

    }

    public PropHandle GetHandle()
    {
        return propHandle;
    }

    

    

    public override TooltipElement createTooltip()
    {
        var tooltip = base.createTooltip();

        addActiveStatusTooltip(tooltip);
        addFluidOnlyNeedTooltip(tooltip);

        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        updateFluidOnlyNeedTooltip(tooltip);

        var prop = propHandle.p;
        var node = prop->getNode(0).p;

        // The status element is the one named "satisfied" that addActiveStatusTooltip created.
        tooltip.Q<StatusElement>("satisfied").status = node->satisfied ? "Active" : "Inactive";
        tooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied);
    }

    public GameObject GetGameObject() {
        return gameObject;
    }
}
