/*
 * Queues the player's actions and applies them to the World. add collects actions in
 * myInputActions, and moveMyActions hands them on to inputActions. apply runs a list in order
 * through applyAction, which dispatches on the action type to a handler here or to PipeLogic or
 * PlatformLogic, then empties the list. A handler that takes a prop handle drops the action
 * silently when tryGet finds no prop, so a stale action changes nothing.
 */
using System.Collections.Generic;

/// Collects the player's actions (myInputActions) and the actions to apply this tick (inputActions).
public class InputActionManager
{
    public List<InputAction> myInputActions = new List<InputAction>();
    public List<InputAction> inputActions = new List<InputAction>();

    /// <summary>
    /// Only queues the action; the world does not change until moveMyActions and apply have run.
    /// </summary>
    public void add(InputAction action)
    {
        myInputActions.Add(action);
    }

    /// <summary>
    /// Appends rather than replaces, so actions already waiting in inputActions stay ahead of the
    /// new ones; the clear keeps an action from being moved twice.
    /// </summary>
    public void moveMyActions()
    {
        inputActions.AddRange(myInputActions);
        myInputActions.Clear();
    }

    /// <summary>
    /// Actions run in list order, then the list is cleared, so passing the same list every tick
    /// never replays an action.
    /// </summary>
    public static void apply(World world, List<InputAction> actions)
    {
        foreach (InputAction action in actions)
        {
            applyAction(world, action);
        }
        actions.Clear();
    }

    static void applyAction(World world, InputAction action)
    {
        switch (action.type)
        {
            // one case for each InputActionType, handing on to PropLogic's rules
            case InputActionType.PlacePropWithCost: placePropWithCost(world, action.placePropWithCost); break;
            case InputActionType.RemovePropWithCraftCostRefund: removePropWithCraftCostRefund(world, action.removePropWithCraftCostRefund); break;
            case InputActionType.MoveProp: moveProp(world, action.moveProp); break;
            case InputActionType.Disintegrate: disintegrate(world, action.disintegrate); break;
            case InputActionType.CollectCollectable: collectCollectable(world, action.collectCollectable); break;
            case InputActionType.SetPropUpgradeSlot: setPropUpgradeSlot(world, action.setPropUpgradeSlot); break;
            case InputActionType.CollectMakerOutput: collectMakerOutput(world, action.collectMakerOutput); break;
            case InputActionType.InsertMakerInput: insertMakerInput(world, action.insertMakerInput); break;
            case InputActionType.BuyMachine: buyMachine(world, action.buyMachine); break;
            case InputActionType.BuyItem: buyItem(world, action.buyItem); break;
            case InputActionType.CycleGoalSinkInput: cycleGoalSinkInput(world, action.cycleGoalSinkInput); break;
            case InputActionType.CollectSubstrate: collectSubstrate(world); break;
            // Pipe and platform actions go straight to their own logic classes with the action's
            // data.
            case InputActionType.ConnectPipe: PipeLogic.connect(world, action.connectPipe); break;
            case InputActionType.PlacePipeSphere: PipeLogic.placeSphere(world, action.placePipeSphere); break;
            case InputActionType.RemovePipe: PipeLogic.remove(world, action.removePipe); break;
            case InputActionType.RemoveBrokenPipe: PipeLogic.removeBrokenPipe(world, action.removeBrokenPipe); break;
            case InputActionType.PlacePlatform: PlatformLogic.place(world, action.placePlatform); break;
            case InputActionType.RemovePlatform: PlatformLogic.remove(world, action.removePlatform); break;
            // Any type without a case is ignored.
            default:
                break;
        }
    }

    // a prop leaves the world: its nodes are disconnected and removed, then it is freed
    public static unsafe void removeProp(World world, Prop* prop)
    {
        // Each node is removed through NodeLogic while the prop is still allocated; world.free
        // comes last because it releases the prop that getNode reads from.
        for (var i = 0; i < prop->nodeCount; i++)
        {
            NodeLogic.removeNode(world, prop->getNode(i));
        }
        world.free(prop->getHandleToSelf());
    }

    // the research that the item's recipe needs is unlocked
    static bool recipeUnlocked(World world, InventoryItemPrototypeId itemId)
    {
        var item = InventoryItemPrototypes.instance[itemId];
        // A null recipe counts as locked, so an item without a recipe can never be bought.
        return item.recipe != null && world.data.researchData.getUnlocked(item.recipe.requiredResearch);
    }

    static unsafe void placePropWithCost(World world, PlacePropWithCostData data)
    {
        var prototype = PropPrototypes.instance[data.propPrototypeId];

        // the lamp costs a light unit, everything else its craft cost in obtainium
        var costItem = data.propPrototypeId == PropPrototypeId.PlaceableLamp ? InventoryItemPrototypeId.LightUnit : InventoryItemPrototypeId.Obtainium;
        // Example: a prototype with craftCost 5 needs at least 5 obtainium; with 4 the action is
        // dropped and nothing is spent. The lamp always takes exactly one LightUnit, whatever its
        // craftCost.
        var cost = data.propPrototypeId == PropPrototypeId.PlaceableLamp ? 1 : prototype.craftCost;
        int have = world.data.inventory.getCount(costItem);
        if (have < cost)
        {
            return;
        }
        world.data.inventory.adjustCount(costItem, -cost);

        // Prototype, position and rotation are set on the new prop before setupProp runs on it.
        var prop = world.get(world.props.allocate());
        prop->prototypeId = data.propPrototypeId;
        prop->position = data.position;
        prop->eulerRotation = data.eulerRotation;
        PropLogic.setupProp(world, prop);
    }

    static unsafe void removePropWithCraftCostRefund(World world, RemovePropWithCraftCostRefundData data)
    {
        var prop = data.prop.tryGet(world);
        if (prop == null)
        {
            return;
        }
        // Refunds the prototype's craftCost in obtainium before the prop and its nodes are
        // removed.
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, PropPrototypes.instance[prop->prototypeId].craftCost);
        removeProp(world, prop);
    }

    // connection points take their positions from the prop, so its pipes stay connected and follow it
    static unsafe void moveProp(World world, MovePropData data)
    {
        var prop = data.prop.tryGet(world);
        if (prop == null)
        {
            return;
        }
        prop->position = data.position;
        prop->eulerRotation = data.eulerRotation;
    }

    static unsafe void disintegrate(World world, DisintegrateData data)
    {
        var prop = data.prop.tryGet(world);
        // Nothing is removed unless tryDisintegrateJunk reports success.
        if (prop == null || !PropLogic.tryDisintegrateJunk(world, prop))
        {
            return;
        }
        // tryDisintegrateJunk may allocate (and so move) props: find it again
        removeProp(world, data.prop.tryGet(world));
    }

    static unsafe void collectCollectable(World world, CollectCollectableData data)
    {
        var prop = data.prop.tryGet(world);
        if (prop == null)
        {
            return;
        }
        // Collection runs first, while the prop pointer is valid; removeProp then frees the prop.
        PropLogic.CollectCollectable(world, prop);
        removeProp(world, prop);
    }

    static unsafe void setPropUpgradeSlot(World world, SetPropUpgradeSlotData data)
    {
        var prop = data.prop.tryGet(world);
        if (prop == null)
        {
            return;
        }
        PropLogic.trySetUpgradeSlot(world, prop, data.index, data.upgraded);
    }

    static unsafe void collectMakerOutput(World world, CollectMakerOutputData data)
    {
        var prop = data.prop.tryGet(world);
        if (prop == null)
        {
            return;
        }
        PropLogic.tryCollectItems(world, prop);
    }

    static unsafe void insertMakerInput(World world, InsertMakerInputData data)
    {
        var prop = data.prop.tryGet(world);
        if (prop == null)
        {
            return;
        }
        PropLogic.tryInsertInput(world, prop);
    }

    static unsafe void buyMachine(World world, BuyMachineData data)
    {
        var machineMaker = data.machineMaker.tryGet(world);
        // The machine's inventory item needs an unlocked recipe; a missing machine maker drops the
        // purchase as well.
        if (machineMaker == null || !recipeUnlocked(world, PropPrototypes.instance[data.machineToBuy].itemId))
        {
            return;
        }
        PropLogic.tryBuyMachine(world, data.machineToBuy, machineMaker);
    }

    static void buyItem(World world, BuyItemData data)
    {
        if (!recipeUnlocked(world, data.itemToBuy))
        {
            return;
        }
        PropLogic.tryBuyItem(world, data.itemToBuy);
    }

    // the overclocker's input takes the next fluid that has a goal value, in the fluids' order
    static unsafe void cycleGoalSinkInput(World world, CycleGoalSinkInputData data)
    {
        var goalSink = data.goalSink.tryGet(world);
        if (goalSink == null)
        {
            return;
        }
        // The sink's current input is the static item type of the first connection point on its
        // first node.
        var point = world.get(world.get(goalSink->getNode(0))->getConnectionPoint(0));
        var fluid = point->staticItemType;
        // Steps at least once, so the current fluid comes back only after a full cycle, when it is
        // the only fluid with a positive goal value.
        do
        {
            // Wraps by the number of enum values: with five values and the current one at 4, (4 +
            // 1) % 5 gives 0.
            fluid = (FluidPrototypeId)(((int)fluid + 1) % System.Enum.GetValues<FluidPrototypeId>().Length);
        }
        while (!Constants.goalSinkNodeValues.TryGetValue(fluid, out var value) || value <= 0);
        point->setStaticItemType(world, fluid);
    }

    static void collectSubstrate(World world)
    {
        // With no substrate available the action is dropped; otherwise exactly one is claimed per
        // action, counted in substratesClaimed and added to the inventory.
        if (PropLogic.getAvailableSubstrates(world) <= 0)
        {
            return;
        }
        world.data.goalData.substratesClaimed++;
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Substrate, 1);
    }
}
