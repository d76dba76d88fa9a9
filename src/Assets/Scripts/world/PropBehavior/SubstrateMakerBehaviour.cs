/*
 * Lets the player take tech substrate from a maker prop once the world reports at least one
 * available. Interaction, the verb's enabled flag, both indicators and tooltip visibility all
 * derive from the count returned by PropLogic.getAvailableSubstrates. Collection is queued as an
 * input action rather than applied here.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SubstrateMakerBehaviour : PropBehaviour, IInteractable, TooltipProvider {
    public BaseIndicator substrateReadyIndicator;
    public BaseContinuousIndicator substrateProgressIndicator;

    public SubstrateMakerBehaviour() : base(PropPrototypeId.SubstrateMaker) {}

    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        text = "Take Tech Substrate";
        // The verb is enabled only when at least one substrate is available, the same test
        // IsInteractable uses.
        actionEnabled = PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;
    }

    public void Interact(InteractionMode interactionMode)
    {
        // Only queues the request; the count changes when the input action is processed.
        SystemHolder.instance.inputActionManager.add(new CollectSubstrateData());
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public override void Update() {
        base.Update();

        var activated = PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;
        // While a substrate is waiting the progress shows full (1); otherwise it shows the
        // fraction toward the next one.
        var completion = activated
            ? 1
            : PropLogic.GetNextSubstrateCompletion(SystemHolder.instance.world);

        substrateReadyIndicator.SetState(activated, false);
        substrateProgressIndicator.SetState(activated ? 1 : completion);
    }

    public override void resetVisualisation(bool isNewlyCreated) {
        base.resetVisualisation(isNewlyCreated);

        var activated = PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;
        substrateReadyIndicator.Init(activated);
    }

    public override TooltipElement createTooltip()
    {
        // Starts from a fresh element instead of base.createTooltip, so it carries the substrate
        // item's tooltip with no prop heading.
        var tooltip = new TooltipElement();
        InventoryItemPrototypes.instance.addItemTooltip(tooltip, InventoryItemPrototypeId.Substrate, false, false);
        return tooltip;
    }

    public override void updateTooltip(TooltipElement tooltip)
    {
        var activated = PropLogic.getAvailableSubstrates(SystemHolder.instance.world) > 0;
        // The whole tooltip is hidden while no substrate is available.
        tooltip.style.display = activated ? DisplayStyle.Flex : DisplayStyle.None;
    }
}
