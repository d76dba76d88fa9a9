/*
 * Machine output slot holding a stack of one item type, mirroring its fill level on optional
 * on/off and continuous indicators. SetAmount is the route that keeps those indicators in step
 * with the count. Interacting queues a collect request for the owning prop instead of changing the
 * amount here.
 */
using System;
using System.Linq;
using UnityEngine;

public class StackOutputSlotContinuous : MachinePart, IInteractable
{
    public BaseIndicator hasItemIndicator;
    public BaseContinuousIndicator itemAmountContinuousIndicator;
    public int amount;
    public int maxAmount;
    public InventoryItemPrototypeId containedItem;

    public void SetAmount(int newAmount)
    {
        // Only the upper bound is clamped; a value below zero is stored as given.
        amount = Math.Min(newAmount, maxAmount);
        if (hasItemIndicator != null)
        {
            hasItemIndicator.SetState(amount > 0);
        }
        if (itemAmountContinuousIndicator != null)
        {
            // Fill fraction, e.g. 3 of maxAmount 12 gives 0.25.
            itemAmountContinuousIndicator.SetState((float)amount / maxAmount);
        }
    }

    public bool IsFull()
    {
        // Equality suffices when amount is set through SetAmount, which never stores more than
        // maxAmount.
        return amount == maxAmount;
    }

    public void ClearToInventory()
    {
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        var proto = InventoryItemPrototypes.instance[containedItem];
        // Shown count is scaled by stackMod, e.g. amount 3 with stackMod 5 reads "x15".
        text = $"Take {proto.name} x{amount * proto.stackMod}";
        actionEnabled = true;
    }

    public void Interact(InteractionMode interactionMode)
    {
        // The request identifies the owner's PropBehaviour; the local amount is left untouched.
        SystemHolder.instance.inputActionManager.add(new CollectMakerOutputData()
        {
            prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
        });
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return amount > 0;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public override void resetVisualization()
    {
        base.resetVisualization();
    }
}
