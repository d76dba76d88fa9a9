/*
 * Drives one upgrade slot of the owning prop, chosen by upgradeIndex in the prototype's
 * upgradeSlots. Interact queues a SetPropUpgradeSlotData action that flips the slot's upgraded
 * flag. GetPrimaryVerb builds the matching Take or Insert text and disables Insert when the
 * inventory has none of the slot's item. UpdateVisuals and resetVisualization copy the prop's flag
 * into hasItem. Together with latching, hasItem blocks interaction once the slot is filled.
 * Highlighting shows highlightGO and sets its child indicators by whether the item could be
 * inserted.
 */
using System;
using UnityEngine;

public class ItemSocket : MachinePart, IInteractable, IGetHighlighted
{
    public BaseIndicator        lockedOnIndicator;
    public BaseIndicator        lockedOffIndicator;
    public BaseIndicator        filledIndicator;
    public int                  upgradeIndex;
    public GameObject           highlightGO;
    /// <summary>
    /// Optional verb text. "{itemName}" is replaced with the slot item's name, except for slots of
    /// type None, where the text is used as is.
    /// </summary>
    public string               customInsertText = "";
    /// <summary>
    /// When set, a filled socket can no longer be used: the verb is blank and IsInteractable and
    /// Interact refuse.
    /// </summary>
    public bool                 latching;
    /// <summary>
    /// Only refreshed by UpdateVisuals and resetVisualization, so it reflects the prop as of the
    /// last of those calls.
    /// </summary>
    bool hasItem;
    public BaseIndicator couldPutIndicator;

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        actionEnabled = true;
        if (hasItem && latching)
        {
            text = "";
            return;
        }
        var ownerProp = SystemHolder.instance.world.get(owner.GetComponent<PropBehaviour>().propHandle);
        var itemType = PropPrototypes.instance[ownerProp->prototypeId].upgradeSlots[upgradeIndex].itemType;
        // A None item type accepts anything. It shows customInsertText and is always enabled, with
        // no inventory check.
        if (itemType == InventoryItemPrototypeId.None /* can be anything */)
        {
            text = customInsertText;
            actionEnabled = true;
            return;
        }
        var itemName = InventoryItemPrototypes.instance[itemType].name;
        // Take is always enabled. Insert is enabled only with at least one of the item in
        // inventory; with a count of 0 the verb stays but is greyed out.
        if (ownerProp->getUpgraded(upgradeIndex))
        {
            text = "Take " + itemName;
            actionEnabled = true;
        }
        else
        {
            if (customInsertText != "")
            {
                text = customInsertText.Replace("{itemName}", itemName);
                actionEnabled = SystemHolder.instance.world.data.inventory.getCount(itemType) > 0;
            }
            else
            {
                text = "Insert " + itemName;
                actionEnabled = SystemHolder.instance.world.data.inventory.getCount(itemType) > 0;
            }
        }
    }

    public unsafe void Interact(InteractionMode interactionMode)
    {
        if (hasItem && latching)
            return;
        var ownerProp = SystemHolder.instance.world.get(owner.GetComponent<PropBehaviour>().propHandle);
        var isUpgraded = ownerProp->getUpgraded(upgradeIndex);

        // Queues the opposite of the current flag, so the same interaction inserts into an empty
        // slot or removes from a filled one.
        SystemHolder.instance.inputActionManager.add(new SetPropUpgradeSlotData()
        {
            prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
            index = upgradeIndex,
            upgraded = !isUpgraded,
        });
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        if (hasItem && latching)
            return false;
        return true;
    }
    public unsafe void HighlightOn()
    {
        if (highlightGO != null)
        {
            highlightGO.SetActive(true);

            var ownerProp = SystemHolder.instance.world.get(owner.GetComponent<PropBehaviour>().propHandle);

            if (ownerProp == null)
                return;

            // couldPut is true when the inventory holds at least one of the slot's item type.
            // Every indicator under highlightGO, inactive ones included, gets that state.
            bool couldPut = SystemHolder.instance.world.data.inventory
                .getCount(PropPrototypes.instance[ownerProp->prototypeId].upgradeSlots[upgradeIndex].itemType) > 0;

            var inds = highlightGO.GetComponentsInChildren<BaseIndicator>(true);
            foreach (var ind in inds)
            {
                ind.SetState(couldPut);
            }
        }
    }

    public void HighlightOff()
    {
        if (highlightGO != null)
        {
            highlightGO.SetActive(false);
        }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public unsafe void UpdateVisuals()
    {
        var ownerProp = SystemHolder.instance.world.get(owner.GetComponent<PropBehaviour>().propHandle);
        var itemType = PropPrototypes.instance[ownerProp->prototypeId].upgradeSlots[upgradeIndex].itemType;

        hasItem = ownerProp->getUpgraded(upgradeIndex);
        filledIndicator.SetState(hasItem);

        // Lit when the slot is filled or could be filled from inventory; the update is skipped for
        // None slots.
        if (couldPutIndicator != null  && itemType != InventoryItemPrototypeId.None)
        {
            couldPutIndicator.SetState(hasItem || SystemHolder.instance.world.data.inventory.getCount(itemType) > 0);
        }
    }

    public override unsafe void resetVisualization()
    {
        base.resetVisualization();
        // Indicators are reset with Init: the could-put and highlight indicators start off, and
        // the filled indicator starts at the prop's current flag.
        if (couldPutIndicator != null)
        {
            couldPutIndicator.Init(false);
        }
        // Returning here also leaves hasItem and the highlight indicators untouched.
        if (filledIndicator == null)
            return; // cant do much

        var ownerProp = SystemHolder.instance.world.get(owner.GetComponent<PropBehaviour>().propHandle);
        hasItem = ownerProp->getUpgraded(upgradeIndex);
        filledIndicator.Init(hasItem);

        if (highlightGO != null)
        {
            var inds = highlightGO.GetComponentsInChildren<BaseIndicator>(true);
            foreach (var ind in inds)
            {
                ind.Init(false);
            }
        }
    }
}
