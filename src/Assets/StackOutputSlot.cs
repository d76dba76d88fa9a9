/*
 * Output slot showing the owner's stored product. It uses the same scheme as the input slot: step
 * indicators indexed by name, one of them selected by SetSlotMaxSize, and updates through
 * SetAmount. The verb reads the prop's refreshable data directly. Interacting queues
 * CollectMakerOutputData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StackOutputSlot : MachinePart, IInteractable
{
    public BaseIndicator hasItemIndicator;
    public BaseStepIndicator itemAmountIndicator;
    Dictionary<int, BaseStepIndicator> stackIndicators;
    public int amount;
    public int maxAmount;

    public override void resetVisualization()
    {
        base.resetVisualization();

        // Assume indicators' name is equal to the amount they represent
        stackIndicators = new Dictionary<int, BaseStepIndicator>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            var ind = transform.GetChild(i);
            var amount = int.Parse(ind.gameObject.name);
            // Child names must parse as unique integers, or this throws.
            stackIndicators.Add(amount, ind.GetComponent<BaseStepIndicator>());
        }
    }

    public void SetAmount(int newAmount)
    {
        // Capped at maxAmount; unlike the input slot, a missing amount indicator is tolerated.
        amount = Math.Min(newAmount, maxAmount);
        if (hasItemIndicator != null)
        {
            hasItemIndicator.SetState(amount > 0);
        }
        if (itemAmountIndicator != null)
        {
            itemAmountIndicator.SetState(amount);
        }
    }

    public bool IsFull()
    {
        // Exact equality; SetAmount never stores more than maxAmount.
        return amount == maxAmount;
    }

    public void ClearToInventory()
    {
    }

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        var prop = owner.GetComponent<PropBehaviour>().propHandle.p;
        var itemName = InventoryItemPrototypes.instance[prop->data.refreshable.givenItem].name;
        // Enabled only while storedAmount > 0. The count shown is amountPerPull, not the stored
        // total.
        if (prop->data.refreshable.storedAmount > 0)
        {
            text = $"Take {itemName} x{prop->data.refreshable.amountPerPull}";
            actionEnabled = true;
        }
        else
        {
            text = "Take " + itemName + " x0";
            actionEnabled = false;
        }
    }

    public unsafe void Interact(InteractionMode interactionMode)
    {
        var prop = owner.GetComponent<PropBehaviour>().propHandle.p;
        Debug.Log("Interacted with Slot");
        SystemHolder.instance.inputActionManager.add(new CollectMakerOutputData()
        {
            prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
        });
    }
    public void SetSlotMaxSize(int newMax)
    {
        maxAmount = newMax;
        foreach (var indc in stackIndicators)
        {
            indc.Value.gameObject.SetActive(false);
        }

        BaseStepIndicator found = null;
        // Same selection as the input slot: the smallest key ≥ newMax wins. For example, keys 4
        // and 8 with newMax 3 give 4.
        for (int i = stackIndicators.Keys.Max(); i > 0; --i) // the smallest that holds newMax
        {
            if (stackIndicators.ContainsKey(i) && i >= newMax)
            {
                found = stackIndicators[i];
            }
        }
        if (found == null) // not found.
        {
            found = stackIndicators.Last().Value;
        }
        itemAmountIndicator = found;

        itemAmountIndicator.gameObject.SetActive(true);
        itemAmountIndicator.SetState(amount);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        // Uses the amount cached by SetAmount, while the verb reads storedAmount from the prop, so
        // the two can disagree until SetAmount runs.
        return amount > 0;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
