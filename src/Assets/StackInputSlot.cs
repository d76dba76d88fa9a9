/*
 * Input slot that shows and fills the owner's Scrap input, for a Vending Machine or a Recycler.
 * resetVisualization indexes the child step indicators by the integer in their names.
 * SetSlotMaxSize then picks one of them to show. SetAmount updates that indicator and the optional
 * has-item indicator. Interacting queues InsertMakerInputData, and the verb reports how much Scrap
 * would go in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StackInputSlot : MachinePart, IInteractable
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
        // Every direct child must have an integer name and a BaseStepIndicator. int.Parse throws
        // on other names, and Add throws on duplicate numbers.
        for (int i = 0; i < transform.childCount; ++i)
        {
            var ind = transform.GetChild(i);
            var amount = int.Parse(ind.gameObject.name);
            stackIndicators.Add(amount, ind.GetComponent<BaseStepIndicator>());
        }
    }

    public void SetAmount(int newAmount)
    {
        // The amount is capped at maxAmount, so SetSlotMaxSize must run first for the cap to mean
        // anything.
        amount = Math.Min(newAmount, maxAmount);
        if (hasItemIndicator != null)
        {
            hasItemIndicator.SetState(amount > 0);
        }
        // Needs itemAmountIndicator, set in the inspector or by SetSlotMaxSize.
        itemAmountIndicator.SetState(amount);
    }

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        var prop = owner.GetComponent<PropBehaviour>().propHandle.p;
        int max = 0, cur = 0;
        if (prop->prototypeId == PropPrototypeId.VendingMachine)
        {
            max = prop->data.itemMaker.maxInput;
            cur = prop->data.itemMaker.inputCount;
        }
        else if (prop->prototypeId == PropPrototypeId.Recycler)
        {
            // The Recycler's capacity is a fixed 50 rather than read from the prop.
            max = 50;
            cur = prop->data.itemMaker.inputCount;
        }
        else
        {
            SUtil.ReleaseAssert(false, "");
        }

        int available = SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.Scrap);
        // The request is free space capped by Scrap held. For example, max 50, current 45 and 20
        // Scrap give 5; with zero the verb is disabled.
        int request = Math.Min(max - cur, available);

        string itemName = InventoryItemPrototypes.instance[InventoryItemPrototypeId.Scrap].name;

        if (request == 0)
        {
            text = "Insert " + itemName;
            actionEnabled = false;
        }
        else
        {
            text = $"Insert {itemName} x{request}";
            actionEnabled = true;
        }
    }

    public void Interact(InteractionMode interactionMode)
    {
        Debug.Log("Interacted with StackInput");
        SystemHolder.instance.inputActionManager.add(new InsertMakerInputData()
        {
            prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
        });
    }
    public void SetSlotMaxSize(int newMax)
    {
        maxAmount = newMax;
        // Every indicator is hidden first, so only the chosen one ends up visible. Requires
        // resetVisualization to have filled stackIndicators.
        foreach (var indc in stackIndicators)
        {
            indc.Value.gameObject.SetActive(false);
        }

        BaseStepIndicator found = null;
        // Counting down keeps overwriting found, so the smallest key ≥ newMax is kept. For
        // example, with keys 5, 10 and 20 and newMax 8, found ends as 10.
        for (int i = stackIndicators.Keys.Max(); i > 0; --i) // the smallest that holds newMax
        {
            if (stackIndicators.ContainsKey(i) && i >= newMax)
            {
                found = stackIndicators[i];
            }
        }
        if (found == null) // not found.
        {
            // With no key ≥ newMax, it falls back to the last entry the dictionary enumerates.
            found = stackIndicators.Last().Value;
        }
        itemAmountIndicator = found;

        itemAmountIndicator.gameObject.SetActive(true);
        itemAmountIndicator.SetState(amount);
    }

    public  bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
