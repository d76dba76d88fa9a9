/*
 * Drives a research node prop's visuals and tooltip. On reset it hides connection points that
 * carry no fixed fluid type and initialises the active indicator. Every twelfth tick it refreshes
 * sockets, parts and the indicator. The tooltip lists the fluid needs, the item that must be
 * inserted, the research name and its description, and updateTooltip later finds these elements by
 * the names given here.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public class ResearchNodeBehaviour : PropBehaviour, TooltipProvider {
    [FormerlySerializedAs("startingResearchId")][SerializeField] public ResearchId editorOnly_startingResearchId;

    public BaseIndicator activeIndicator;

    public ResearchNodeBehaviour() : base(PropPrototypeId.ResearchNode) {

    }

    /// <summary>
    /// HackSpikes' own node shows its unlock state. Every other node shows as active while
    /// HackSpikes is still locked, and shows its own unlock state once HackSpikes is unlocked.
    /// </summary>
    unsafe void UpdateActiveIndicator()
    {
        var active = SystemHolder.instance.world.data.researchData.getUnlocked(propHandle.p->data.researchNode.researchId);
        if (propHandle.p->data.researchNode.researchId == ResearchId.HackSpikes)
        {
            activeIndicator.SetState(active, false);
            return;
        }
        if (!SystemHolder.instance.world.data.researchData.getUnlocked(ResearchId.HackSpikes))
        {
            activeIndicator.SetState(true, false);
            return;
        }
        activeIndicator.SetState(active, false);
    }

    public override unsafe void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);

        // The search includes inactive children so that a point hidden on an earlier reset can be
        // shown again.
        var cps = GetComponentsInChildren<ConnectionPointBody>(true);
        foreach (var cp in cps)
        {
            // A point whose static fluid type is None is hidden by deactivating its parent object.
            var disable = cp.getConnectionPoint()->staticItemType == FluidPrototypeId.None;
            cp.transform.parent.gameObject.SetActive(!disable);
        }
        if (activeIndicator != null)
        {
            activeIndicator.Init(false);
        }
    }

    public override void Update() {
        var tickrate = 12ul;
        // Same staggered one-in-twelve tick throttle as the other props, keyed on the instance ID.
        if ((ulong)gameObject.GetInstanceID()%tickrate != SystemHolder.instance.world.data.currentTick%tickrate) {
            return;
        }

        updateVisualisation();
        if (activeIndicator != null)
        {
            UpdateActiveIndicator();
        }
    }

    public override unsafe TooltipElement createTooltip()
    {
        var tooltip = base.createTooltip();
        // These add the rows named "satisfied" and the fluid statuses that updateTooltip and
        // updateFluidOnlyNeedTooltip later look up.
        addActiveStatusTooltip(tooltip);
        addFluidOnlyNeedTooltip(tooltip);

        var prop = propHandle.p;
        var config = PropPrototypes.instance[prop->prototypeId];
        // The prototype config must have at least one upgrade slot, or this index throws.
        var itemToBeConsumed = config.upgradeSlots[0].itemType;
        var itemElement = new StatusElement();
        itemElement.name = "itemNeed";
        itemElement.AddToClassList("tooltip_list_item");
        itemElement.title = $"Item {itemToBeConsumed}";
        itemElement.status = "Missing";
        itemElement.SetCorrectness(false);

        tooltip.Add(itemElement);

        var researchLabel = new Label();
        researchLabel.name = "researchname";
        researchLabel.text = $"{prop->data.researchNode.researchId}";
        researchLabel.AddToClassList("hudtext");
        tooltip.Add(researchLabel);

        var unlocksLabel = new Label();
        unlocksLabel.name = "unlocks";
        // The research id must have an entry in researchDescriptions, or the lookup fails.
        unlocksLabel.text = $"{Constants.researchDescriptions[prop->data.researchNode.researchId]}";
        unlocksLabel.AddToClassList("hudtext");
        tooltip.Add(unlocksLabel);

        return tooltip;
    }

    public override unsafe void updateTooltip(TooltipElement tooltip)
    {
        base.updateTooltip(tooltip);

        updateFluidOnlyNeedTooltip(tooltip);
        
        var prop = propHandle.p;

        var researchUnlocked = SystemHolder.instance.world.data.researchData.getUnlocked(prop->data.researchNode.researchId);
        // True once an item sits in upgrade slot 0.
        var itemInserted = prop->getUpgraded(0);

        var itemElement = tooltip.Q<StatusElement>("itemNeed");
        itemElement.SetCorrectness(itemInserted);
        itemElement.status = itemInserted ? "Present" : "Missing";

        var satisfiedElement = tooltip.Q<StatusElement>("satisfied");
        // Here "Active" tracks whether the research is unlocked, not whether the node's fluids are
        // satisfied.
        satisfiedElement.status = researchUnlocked ? "Active" : "Inactive";
        satisfiedElement.SetCorrectness(researchUnlocked);
    }
}
