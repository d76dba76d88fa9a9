/*
 * Lets the player craft one recipe, recipeToSet, from the owning prop. GetPrimaryVerb explains the
 * first blocking reason, or offers "Craft". Interact queues BuyMachineData for a Machine Maker
 * owner or BuyItemData for a Vending Machine owner. Update refreshes three state objects on a
 * staggered tick schedule. setOwnerRecipe forces an immediate refresh.
 */
using System;
using UnityEngine;

public class RecipeSelector : MachinePart, IInteractable, TooltipProvider
{
    public enum RecipeState
    {
        Locked,
        Unlocked,
        Selected,
    }
    /// <summary>
    /// Only Interact reads this field, refusing when Locked; the verb and visual checks ignore it.
    /// </summary>
    public RecipeState state = RecipeState.Unlocked;
    public InventoryItemPrototypeId recipeToSet;
    public GameObject lockedObject;
    public GameObject unlockedObject;
    public GameObject selectedObject;

    [NonSerialized]
    private InventoryItemPrototypeId ownerRecipe;

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        var prototype = InventoryItemPrototypes.instance[recipeToSet].recipe;
        var itemName = InventoryItemPrototypes.instance[recipeToSet].name;
        // The checks run in order and the first failure wins. For example, a researched recipe on
        // a charged maker with a free output but too little Obtainium shows "Not enough
        // Obtainium".
        if (!SystemHolder.instance.world.data.researchData.getUnlocked(prototype.requiredResearch))
        {
            text = $"Recipe not researched {prototype.requiredResearch}";
            actionEnabled = false;
            return;
        }

        var ownerProp = owner.gameObject.GetComponent<PropBehaviour>().propHandle.p;
        // The charge and output checks apply only to Machine Maker owners; for other owners only
        // research and cost gate the verb.
        if (ownerProp->prototypeId == PropPrototypeId.MachineMaker && ownerProp->data.machineMaker.storedGoalJuice < Constants.machineMakerGoalJuiceNeeded)
        {
            text = "Machine Maker not charged";
            actionEnabled = false;
            return;
        }
        if (ownerProp->prototypeId == PropPrototypeId.MachineMaker 
            && PropLogic.IsMakerOutputFull(SystemHolder.instance.world, ownerProp))
        {
            text = "Output platform blocked";
            actionEnabled = false;
            return;
        }
        // A cost exactly equal to the Obtainium count is enough.
        if (InventoryItemPrototypes.instance[recipeToSet].recipe.cost > SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium))
        {
            text = "Not enough Obtainium";
            actionEnabled = false;
            return;
        }

        text = "Craft " + itemName;
        actionEnabled = true;
    }

    public unsafe void Interact(InteractionMode interactionMode)
    {
        // Interact does not re-run the verb's checks; apart from the Locked state it queues the
        // purchase unconditionally.
        if (state == RecipeState.Locked)
        {
            return;
        }
        var ownerProp = owner.GetComponent<PropBehaviour>().propHandle.p;

        if (ownerProp->prototypeId == PropPrototypeId.MachineMaker)
        {
            // A Machine Maker buys the placed building linked to the item, not the item itself.
            SystemHolder.instance.inputActionManager.add(new BuyMachineData()
            {
                machineToBuy = InventoryItemPrototypes.instance[recipeToSet].placedBuildingId,
                machineMaker = new PropNetworkIdentifier(ownerProp),
            });
        }
        else if (ownerProp->prototypeId == PropPrototypeId.VendingMachine)
        {
            SystemHolder.instance.inputActionManager.add(new BuyItemData()
            {
                itemToBuy = recipeToSet,
            });
        }
        else
        {
            // Owners other than Machine Maker and Vending Machine reach this ReleaseAssert with a
            // false condition.
            SUtil.ReleaseAssert(false, "");
        }
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    void Update()
    {
        // Reduce visual update rate cuz its hella slow
        ulong rate = 6;
        // Staggers the work so each object refreshes on one tick in six. For example, an instance
        // ID of 14 gives residue 2, so it updates on ticks 2, 8, 14 and so on.
        if ((ulong)gameObject.GetInstanceID() % rate != SystemHolder.instance.world.data.currentTick % rate)
        {
            return;
        }
        doVisualUpdate();
    }

    unsafe void doVisualUpdate()
    {
        var itemProto = InventoryItemPrototypes.instance[recipeToSet];
        bool isUnlocked
            = SystemHolder.instance.world.data.researchData.getUnlocked(itemProto.recipe.requiredResearch);
        bool canAfford
            = itemProto.recipe.cost <= SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium);

        bool notReady = false;
        bool outputFull = false;
        var ownerProp = owner.gameObject.GetComponent<PropBehaviour>().propHandle.p;
        // notReady and outputFull stay false for owners that are not Machine Makers.
        if (ownerProp->prototypeId == PropPrototypeId.MachineMaker)
        {
            notReady = ownerProp->data.machineMaker.storedGoalJuice < Constants.machineMakerGoalJuiceNeeded;
        }
        if (ownerProp->prototypeId == PropPrototypeId.MachineMaker)
        {
            outputFull = PropLogic.IsMakerOutputFull(SystemHolder.instance.world, ownerProp);
        }

        // Exactly one object is active. lockedObject shows when unresearched, selectedObject when
        // researched, affordable, charged and unblocked, and unlockedObject in every other
        // researched case.
        lockedObject.SetActive(!isUnlocked);
        unlockedObject.SetActive(isUnlocked && (!canAfford || notReady || outputFull));
        selectedObject.SetActive(isUnlocked && canAfford && !notReady && !outputFull);
    }

    public void setOwnerRecipe(InventoryItemPrototypeId newRecipe)
    {
        ownerRecipe = newRecipe;
        // Refreshes right away instead of waiting for this object's slot in Update's tick
        // schedule.
        doVisualUpdate();
    }

    public TooltipElement createTooltip()
    {
        // A new tooltip is built on each call. updateTooltip leaves an existing one unchanged.
        TooltipElement tooltip = new TooltipElement() { };
        InventoryItemPrototypes.instance.addItemTooltip(tooltip, recipeToSet, true, true);

        return tooltip;
    }

    public void updateTooltip(TooltipElement tooltip)
    {
    }
}
