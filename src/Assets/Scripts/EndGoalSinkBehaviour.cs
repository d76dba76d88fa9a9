/*
 * Gives the end-goal sink prop move support and a tooltip. createTooltip adds active-status and
 * fluid-need sections, a "Produces:" heading and an "outputcount" label. updateTooltip sets the
 * status from node 0 and rewrites that label with an effort value. The value comes from the item
 * type on node 0's first connection point and is doubled for each set upgrade slot.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Serialization;

public class EndGoalSinkBehaviour : PropBehaviour, IAmMovable, TooltipProvider
{
    /// <summary>
    /// Editor-only starting fluid; the methods here do not read it.
    /// </summary>
    [FormerlySerializedAs("startingInput")]
    public FluidPrototypeId editorOnly_startingInput = FluidPrototypeId.Matter;

    public EndGoalSinkBehaviour() : base(PropPrototypeId.EndGoalSink)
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
        
        var label = new Label() { text = "Produces:" };
        label.AddToClassList("hudtext");
        label.AddToClassList("tooltipsection");
        tooltip.Add(label);
        
        // Named so updateTooltip can find and overwrite it; this placeholder text shows only until
        // the first update.
        var outputLabel = new Label() { name = "outputcount", text = "Contributing 0 effort" };
        outputLabel.AddToClassList("hudtext");
        outputLabel.style.marginLeft = 5f;
        tooltip.Add(outputLabel);
        
        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        updateFluidOnlyNeedTooltip(tooltip);

        Prop* prop = propHandle.p;

        Node* node = prop->getNode(0).p;
        ConnectionPoint* connectionPoint = node->getConnectionPoint(0).p;

        tooltip.Q<StatusElement>("satisfied").status = node->satisfied ? "Active" : "Inactive";
        tooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied);

        // The table entry is divided by 1000, then doubled per upgrade. For example, an entry of
        // 3000 gives 3, then 6 with one upgrade and 12 with both.
        float value = Constants.goalSinkNodeValues[connectionPoint->staticItemType] / 1000;

        if (prop->getUpgraded(0)) {
            value *= 2.0f;
        }

        if (prop->getUpgraded(1)) {
            value *= 2.0f;
        }

        // The same value is shown either way; only the wording depends on whether node 0 is
        // satisfied.
        tooltip.Q<Label>("outputcount").text = node->satisfied ?
            string.Format("Contributing {0} effort", value) :
            string.Format("Would contribute {0} effort", value);
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
