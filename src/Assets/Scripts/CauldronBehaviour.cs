/*
 * Lets a cauldron prop be moved and gives it a tooltip. The tooltip has the base content plus
 * active-status and fluid-need sections, and each update refreshes the fluid need.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CauldronBehaviour : PropBehaviour, IAmMovable, TooltipProvider
{
    public CauldronBehaviour() : base(PropPrototypeId.Cauldron)
    {
    }

    public PropHandle GetHandle()
    {
        return propHandle;
    }

    public override TooltipElement createTooltip()
    {
        TooltipElement tooltip = base.createTooltip();

        addActiveStatusTooltip(tooltip);
        addFluidOnlyNeedTooltip(tooltip);
        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        updateFluidOnlyNeedTooltip(tooltip);

        // Only node 0 decides Active or Inactive. The "satisfied" element is found by name, so
        // createTooltip must already have built it.
        Node* node = propHandle.p->getNode(0).p;

        tooltip.Q<StatusElement>("satisfied").status = node->satisfied ? "Active" : "Inactive";
        tooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
