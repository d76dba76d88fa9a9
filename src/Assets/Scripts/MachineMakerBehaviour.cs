/*
 * Drives a machine maker prop's visuals and its single status tooltip row. Update is throttled to
 * every twelfth tick by instance ID, and calls updateVisualisation only while the handle still
 * resolves to a MachineMaker prop. The row reports either that enough goal juice is stored or how
 * long remains.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class MachineMakerBehaviour : PropBehaviour, TooltipProvider
{
    private InventoryItemPrototype lastRecipeSeen;
    public RecipeSelector[] recipeButtons;

    public MachineMakerBehaviour() : base(PropPrototypeId.MachineMaker)
    {
    }

    public override unsafe void Update()
    {
        ulong tickrate = 12;
        if ((ulong)gameObject.GetInstanceID() % tickrate != SystemHolder.instance.world.data.currentTick % tickrate)
        {
            return;
        }
        
        // A missing or wrongly typed prop skips updateVisualisation for this tick.
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.MachineMaker);

        if (prop == null)
        {
            return;
        }

        this.updateVisualisation();
    }

    public PropHandle GetHandle()
    {
        return propHandle;
    }

    public override TooltipElement createTooltip()
    {
        TooltipElement tooltip = base.createTooltip();

        var statusElement = new StatusElement() { name = "charge", title = "Status:" };
        tooltip.Add(statusElement);
        
        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        // Leaves the tooltip as it was if the prop is gone or of another type.
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.MachineMaker);
        if (prop == null)
        {
            return;
        }

        // Only an exact match with machineMakerGoalJuiceNeeded counts as ready; any other amount
        // shows the countdown from PropLogic.
        if (prop->data.machineMaker.storedGoalJuice == Constants.machineMakerGoalJuiceNeeded)
        {
            tooltip.Q<StatusElement>("charge").status = "Ready to Make";
            tooltip.Q<StatusElement>("charge").AddToClassList("correct");
        }
        else
        {
            tooltip.Q<StatusElement>("charge").status = "Ready in " + Utils.formatSecondsAsTime(PropLogic.getSecondsUntilNextMachine(SystemHolder.instance.world, prop));
            // Clears the correct class the ready branch may have added, since a class stays on the
            // element until removed.
            tooltip.Q<StatusElement>("charge").RemoveFromClassList("correct");
        }
    }
}
