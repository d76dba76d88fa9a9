/*
 * Runs the per-tick simulation and player actions for placed props in a slab-allocated world,
 * working on raw Prop pointers. setupProp builds a prop's nodes from its prototype and seeds its
 * per-type data. update then advances refill timers, production counters and research unlocks each
 * tick. It also drains life support and accrues research points once every 60 ticks. update
 * rebuilds the goal list and the sink-to-goal map before its prop loop, because the goal-juice
 * calculations that drive machine makers, life support and research read that map. The remaining
 * methods spend or grant inventory items and turn research points and goal juice into substrate
 * and timing figures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PropLogic
{
    /// <summary>
    /// Creates one node per prototype node entry, in list order, so each node's indexInOwner
    /// matches its position in the prototype and in the prop's own node list. It then seeds
    /// type-specific data; prototypeId must already be set, since both the prototype lookup and the
    /// switch read it.
    /// </summary>
    public unsafe static void setupProp(World world, Prop* prop)
    {
        var prototype = PropPrototypes.instance[prop->prototypeId];

        for (var i = 0; i < prototype.nodes.Count; i++)
        {
            var nodeHandle = NodeLogic.addNode(world, prototype.nodes[i].connections);

            var node = world.get(nodeHandle);
            node->owner = prop->getHandleToSelf();
            node->indexInOwner = i;

            prop->addNode(nodeHandle);
        }

        switch (prop->prototypeId)
        {
            case PropPrototypeId.ToolRack:
                {
                    // UInt64.MaxValue is the idle sentinel: no refill is scheduled until update
                    // sees spare capacity and sets a real tick.
                    prop->data.refreshable.nextRefreshTick = UInt64.MaxValue;
                    break;
                }
            case PropPrototypeId.OverheadLocker:
                {
                    prop->data.refreshable.nextRefreshTick = UInt64.MaxValue;
                    break;
                }
            case PropPrototypeId.OxyRack:
                {
                    prop->data.refreshable.nextRefreshTick = UInt64.MaxValue;
                    break;
                }
            case PropPrototypeId.LootablePanel:
                {
                    prop->data.refreshable.nextRefreshTick = UInt64.MaxValue;
                    break;
                }
            case PropPrototypeId.CanisterRack:
                {
                    prop->data.refreshable.nextRefreshTick = UInt64.MaxValue;
                    break;
                }
            case PropPrototypeId.PlaceableLamp:
                {
                    // A placeable lamp returns a LightUnit to the inventory when
                    // tryDisintegrateJunk removes it.
                    prop->data.junk.givenItem = InventoryItemPrototypeId.LightUnit;
                    break;
                }
            case PropPrototypeId.Recycler:
                {
                    // Caps follow upgrade slot 0, matching the values trySetUpgradeSlot applies
                    // when that slot is toggled later.
                    prop->data.itemMaker.maxInput = prop->getUpgraded(0) ? 50 : 10;
                    prop->data.itemMaker.maxStored = prop->getUpgraded(0) ? 50 : 10;
                    break;
                }
            case PropPrototypeId.MachineMaker:
                {
                    // A new maker starts with full juice, so tryBuyMachine can succeed on it
                    // immediately.
                    prop->data.machineMaker.storedGoalJuice = Constants.machineMakerGoalJuiceNeeded;
                    break;
                }
            case PropPrototypeId.Consolidator:
                {
                    // Output cap follows upgrade slot 0: 250 when upgraded, 100 otherwise.
                    prop->data.itemMaker.maxStored = prop->getUpgraded(0) ? 250 : 100;
                    break;
                }
            case PropPrototypeId.CollectableComponent:
            case PropPrototypeId.BoxCrate:
            case PropPrototypeId.CollectableGeneric:
            case PropPrototypeId.Locker:
            case PropPrototypeId.MakerCrate:
                break;
        }
    }

    /// <summary>
    /// Advances every allocated prop by one tick. Research unlocks are rebuilt from scratch each
    /// call, so anything reading researchData mid-tick only sees nodes already visited in slab
    /// order.
    /// </summary>
    public unsafe static void update(World world)
    {
        // auto research
        world.data.researchData = new();
        // Base research is re-granted right after the research data is replaced; every other
        // unlock must be re-earned by a ResearchNode in the loop below.
        world.data.researchData.setUnlocked(ResearchId.Base, true);

        // Must run before the loop, because MachineMaker and the life-support and research
        // calculations read goalSinkToGoalMap.
        recalculateGoalAssignments(world);

        for (var i = 0; i < world.props.slabs.size; i++)
        {
            var prop = world.props.slabs.get(i);

            // Slabs can contain freed entries; skipping unallocated ones avoids simulating dead
            // props.
            if (!prop->slabHeader.allocated)
            {
                continue;
            }

            switch (prop->prototypeId)
            {
                case PropPrototypeId.BoxCrate:
                case PropPrototypeId.CollectableGeneric:
                case PropPrototypeId.CollectableComponent:
                case PropPrototypeId.MakerCrate:
                case PropPrototypeId.Locker:
                    {
                        // no update everyday!
                        break;
                    }
                case PropPrototypeId.ToolRack:
                case PropPrototypeId.OverheadLocker:
                case PropPrototypeId.OxyRack:
                case PropPrototypeId.LootablePanel:
                case PropPrototypeId.CanisterRack:
                    {
                        // A refill is scheduled only while upgrade slot 0 is empty and stock is
                        // below max. The delay is 9000 ticks per unit of amountPerPull, so an
                        // amountPerPull of 2 gives 18000 ticks, which is 300 seconds at the 60
                        // ticks per second used elsewhere in update.
                        if (!prop->getUpgraded(0) && prop->data.refreshable.storedAmount < prop->data.refreshable.maxAmount)
                        {
                            // right now, we can refresh
                            if (prop->data.refreshable.nextRefreshTick == UInt64.MaxValue)
                            {
                                // not currently ready to dispense. set tick to dispense.
                                prop->data.refreshable.nextRefreshTick = world.data.currentTick + 9000UL * (UInt64)prop->data.refreshable.amountPerPull;
                            }
                        }
                        else
                        {
                            // Full or upgraded racks drop back to the idle sentinel, which keeps
                            // the check below from ever firing.
                            prop->data.refreshable.nextRefreshTick = UInt64.MaxValue;
                        }

                        // The stock check is repeated so a rack never exceeds maxAmount. After
                        // each refill the timer restarts for the next unit.
                        if (world.data.currentTick >= prop->data.refreshable.nextRefreshTick && prop->data.refreshable.storedAmount < prop->data.refreshable.maxAmount)
                        {
                            // we should refresh!
                            prop->data.refreshable.storedAmount++;
                            prop->data.refreshable.nextRefreshTick = world.data.currentTick + 9000UL * (UInt64)prop->data.refreshable.amountPerPull;
                        }

                        break;
                    }
                case PropPrototypeId.MachineMaker:
                    {
                        // Juice is added once every 60 ticks, so goalJuicePerSecond is applied at
                        // a per-second rate.
                        if (world.data.currentTick % 60 != 0)
                        {
                            // Calculate Goal Juice only once per second
                            break;
                        }

                        // This adds at least the base rate of 1 from calculateGoalJuicePerSecond
                        // plus whatever the sinks mapped to this maker contribute.
                        var goalJuicePerSecond = calculateGoalJuicePerSecond(world, prop->getHandleToSelf());

                        // increment, but don't go above needed
                        prop->data.machineMaker.storedGoalJuice = Math.Min(prop->data.machineMaker.storedGoalJuice + goalJuicePerSecond, Constants.machineMakerGoalJuiceNeeded);

                        break;
                    }
                case PropPrototypeId.Consolidator:
                    {
                        // Each satisfied node counts as one input. Output grows by that many units
                        // every 9000 ticks.
                        var satisfiedInputs = 0;
                        for (var j = 0; j < prop->nodeCount; j++)
                        {
                            if (world.get(prop->getNode(j))->satisfied)
                            {
                                satisfiedInputs++;
                            }
                        }

                        // Production is skipped when no input is satisfied, when this is not a
                        // 9000-tick boundary, or when output is already at capacity.
                        if (satisfiedInputs <= 0 || world.data.currentTick % 9000 != 0 || prop->data.itemMaker.storedCount >= prop->data.itemMaker.maxStored)
                        {
                            break;
                        }

                        prop->data.itemMaker.storedCount += satisfiedInputs;
                        // Clamps overshoot. With 3 satisfied inputs, 98 stored and a max of 100,
                        // the count goes to 101 and is cut back to 100.
                        prop->data.itemMaker.storedCount = Math.Min(prop->data.itemMaker.storedCount, prop->data.itemMaker.maxStored);

                        break;
                    }
                case PropPrototypeId.Recycler:
                    {
                        // The recycler runs only while its first node is satisfied, there is room
                        // in the output and at least one unit of input is loaded.
                        if (world.get(prop->getNode(0))->satisfied && prop->data.itemMaker.storedCount < prop->data.itemMaker.maxStored && prop->data.itemMaker.inputCount >= 1)
                        {
                            // can run machine
                            if (prop->data.itemMaker.nextMakeTick == UInt64.MaxValue)
                            {
                                // not currently ready to dispense. set tick to dispense.
                                prop->data.itemMaker.nextMakeTick = world.data.currentTick + 300UL;
                            }
                        }
                        else
                        {
                            // was just satisfied, not currently running
                            prop->data.itemMaker.nextMakeTick = UInt64.MaxValue;
                        }

                        // Each round takes 300 ticks and turns one input into one stored unit.
                        // When the round fills the output or empties the input, the next update
                        // takes the else branch and idles the timer.
                        if (world.data.currentTick >= prop->data.itemMaker.nextMakeTick)
                        {
                            // we finished a round
                            prop->data.itemMaker.storedCount++;
                            prop->data.itemMaker.inputCount--;
                            prop->data.itemMaker.nextMakeTick = world.data.currentTick + 300UL; // calculate for next round
                        }
                        break;
                    }
                case PropPrototypeId.ResearchNode:
                    {
                        // Upgrade slot 0 acts as the base unlock state. Any unsatisfied typed
                        // input then forces the node locked.
                        var unlocked = prop->getUpgraded(0);
                        var node = world.get(prop->getNode(0));

                        // for each connection, unlock if it's satisfied
                        for (var j = 0; j < node->connectionPointCount; j++)
                        {
                            var point = world.get(node->getConnectionPoint(j));

                            // Only input points with a fixed item type gate the unlock; untyped
                            // points and outputs are ignored.
                            if (point->connectionType == ConnectionPointType.Input && point->staticItemType != FluidPrototypeId.None && !point->satisfied)
                            {
                                unlocked = false;
                                break;
                            }
                        }

                        world.data.researchData.setUnlocked(prop->data.researchNode.researchId, unlocked);

                        // This flag is only ever set to true here, so it stays true after pipes
                        // lock again.
                        if (unlocked && prop->data.researchNode.researchId == ResearchId.Pipes)
                        {
                            world.data.goalData.hasEverUnlockedPipes = true;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        // Life support drains once per second by the current decay rate.
        if (world.data.currentTick % 60 == 0)
        {
            var lifeSupportDecay = calculateLifeSupportDecayPerSecond(world);
            world.data.goalData.lifeSupportPointsRemaining -= lifeSupportDecay;
        }

        // Research points only accrue while every substrate earned so far has been claimed. Once
        // the threshold for the next substrate is reached, production pauses until the player
        // claims it.
        if (world.data.goalData.substratesClaimed >= getTotalSubstratesAtCurrentResearchLevel(world))
        {
            // once per second, update research points produced
            if (world.data.currentTick % 60 == 0)
            {
                world.data.goalData.researchPointsProduced += calculateResearchPointsProducedPerSecond(world);
            }
        }
    }

    public static double calculateLifeSupportSecondsRemaining(World world)
    {
        // Remaining points divided by points lost per second, giving seconds left at the current
        // feed rate.
        return world.data.goalData.lifeSupportPointsRemaining / calculateLifeSupportDecayPerSecond(world);
    }

    /// <summary>
    /// Decay is driven by the goal juice reaching the first LifeSupport goal in world.goals, so
    /// goals must already be rebuilt. The release assert stops the game when none is placed.
    /// </summary>
    public unsafe static double calculateLifeSupportDecayPerSecond(World world)
    {
        Prop* lifeSupport = null;
        for (var i = 0; i < world.goals.Count; i++)
        {
            var goal = world.tryGet(world.goals[i]);

            if (goal != null)
            {
                if (goal->prototypeId == PropPrototypeId.LifeSupport)
                {
                    lifeSupport = goal;
                    break;
                }
            }
        }

        SUtil.ReleaseAssert(lifeSupport != null, ""); // player placed enough goals?

        // Juice is capped at 1,000,000, which makes the feed fraction range from 0 to 1.
        var goalJuicePerSecond = Math.Min(calculateGoalJuicePerSecond(world, lifeSupport->getHandleToSelf()), 1000000L);
        var percentOfJuiceProvided = goalJuicePerSecond / 1000000d;
        var unFedSeconds = 172800d;
        var fedSeconds = 6307200000d;
        // Interpolates the cooldown between 172800 (unfed) and 6307200000 (fully fed). With only
        // the base juice of 1, the fraction is 1e-6 and the cooldown is about 172800 × 0.999999 +
        // 6307.2 ≈ 179107.
        var lifeSupportFormulaSecondsCooldown = unFedSeconds * (1d - percentOfJuiceProvided) + fedSeconds * percentOfJuiceProvided;

        // Decay is 1 point per second when unfed and about 2.74e-5 when fully fed. The 179107
        // cooldown above gives about 0.965.
        return unFedSeconds / lifeSupportFormulaSecondsCooldown;
    }

    /// <summary>
    /// Rebuilds both goal collections from scratch, so removed or added goals and sinks are picked
    /// up every call.
    /// </summary>
    public unsafe static void recalculateGoalAssignments(World world)
    {
        world.goals.Clear();
        world.goalSinkToGoalMap.Clear();

        // find all goals
        for (var i = 0; i < world.props.slabs.size; i++)
        {
            var prop = world.props.slabs.get(i);

            if (!prop->slabHeader.allocated)
            {
                continue;
            }

            // SubstrateMaker, MachineMaker and LifeSupport props are the goals that can receive
            // sink contributions.
            if (prop->prototypeId != PropPrototypeId.SubstrateMaker && prop->prototypeId != PropPrototypeId.MachineMaker && prop->prototypeId != PropPrototypeId.LifeSupport)
            {
                continue;
            }

            world.goals.Add(prop->getHandleToSelf());
        }

        // For each Goal Sink, find the closest Goal
        for (var i = 0; i < world.props.slabs.size; i++)
        {
            var prop = world.props.slabs.get(i);

            if (!prop->slabHeader.allocated)
            {
                continue;
            }

            if (prop->prototypeId != PropPrototypeId.EndGoalSink)
            {
                continue;
            }

            // Each EndGoalSink is assigned to its nearest goal. Strict less-than means a tie goes
            // to the goal found first in slab order.
            var closestDist = Double.MaxValue;
            var closestGoal = PropHandle.Null;

            foreach (var goalHandle in world.goals)
            {
                var goal = world.get(goalHandle);
                // Squared distance avoids a square root and ranks distances the same way.
                var dist = ((Vector3)(goal->position - prop->position)).sqrMagnitude;

                if (dist < closestDist)
                {
                    closestDist = dist;
                    closestGoal = goalHandle;
                }
            }

            if (closestGoal != null)
            {
                world.goalSinkToGoalMap[prop->getHandleToSelf()] = closestGoal;
            }
        }
    }

    /// <summary>
    /// The research rate is the goal juice reaching the first SubstrateMaker in world.goals. If
    /// there is none, PropHandle.Null is passed as the consumer.
    /// </summary>
    public unsafe static long calculateResearchPointsProducedPerSecond(World world)
    {
        var substrateMakerHandle = PropHandle.Null;

        for (var i = 0; i < world.goals.Count; i++)
        {
            var goal = world.tryGet(world.goals[i]);

            if (goal != null)
            {
                if (goal->prototypeId == PropPrototypeId.SubstrateMaker)
                {
                    substrateMakerHandle = world.goals[i];
                    break;
                }
            }
        }

        var points = calculateGoalJuicePerSecond(world, substrateMakerHandle);
        return points;
    }

    /// <summary>
    /// Sums a base of 1 plus a value for every satisfied node on every sink mapped to goalConsumer.
    /// The result depends on the mapping made by recalculateGoalAssignments.
    /// </summary>
    public unsafe static long calculateGoalJuicePerSecond(World world, PropHandle goalConsumer)
    {
        // base contributions
        long speedPerSecond = 1;

        // goal sink contributions
        foreach (var goalSinkHandlePair in world.goalSinkToGoalMap)
        {
            var goalSink = world.get(goalSinkHandlePair.Key);

            // Sinks assigned to a different goal contribute nothing here.
            if (world.goalSinkToGoalMap[goalSink->getHandleToSelf()] != goalConsumer)
            {
                continue;
            }

            for (var nodeIndex = 0; nodeIndex < goalSink->nodeCount; nodeIndex++)
            {
                var node = world.get(goalSink->getNode(nodeIndex));
                if (!node->satisfied)
                {
                    continue;
                }

                // A node's value is looked up by the static item type of its first connection
                // point.
                var adjustMulti = Constants.goalSinkNodeValues[world.get(node->getConnectionPoint(0))->staticItemType];
                // Each filled upgrade slot doubles that value. A node worth 5 with both slots
                // filled adds 20.
                if (goalSink->getUpgraded(0))
                {
                    adjustMulti *= 2;
                }
                if (goalSink->getUpgraded(1))
                {
                    adjustMulti *= 2;
                }

                speedPerSecond += adjustMulti;
            }
        }

        return speedPerSecond;
    }

    /// <summary>
    /// Decides whether an output point currently delivers. It defaults to the node's own satisfied
    /// flag and overrides that for a few owner types.
    /// </summary>
    public unsafe static bool outputPointSatisfied(World world, Node* node, ConnectionPoint* point)
    {
        // A node whose owner no longer exists maps to None and falls through to the default.
        var owner = world.tryGet(node->owner);

        switch (owner != null ? owner->prototypeId : PropPrototypeId.None)
        {
            case PropPrototypeId.BioVat:
            case PropPrototypeId.NanitePress:
                // Spark outputs on these machines are live only when the same node has a satisfied
                // spark input. Their other outputs use the default.
                if (point->staticItemType == FluidPrototypeId.Spark)
                {
                    // bio vats and nanite presses use power
                    return hasConnectedSparkInput(world, node);
                }
                break;
            case PropPrototypeId.SourceMulti:
                {
                    // first empty upgrade slot should allow second point
                    if (point->indexInOwner == 0)
                    {
                        return true;
                    }
                    else
                    {
                        // Point k needs upgrade slot k − 1, so point 2 needs slot 1 while point 0
                        // is always on.
                        return owner->getUpgraded(point->indexInOwner - 1);
                    }
                }
            // This reads this tick's unlock state, which update rebuilds while looping over props.
            case PropPrototypeId.ResearchNode:
                return world.data.researchData.getUnlocked(owner->data.researchNode.researchId);
        }

        // default
        return node->satisfied;
    }

    /// <summary>
    /// Scans every connection point of the node for a satisfied spark input and stops at the first
    /// one found.
    /// </summary>
    unsafe static bool hasConnectedSparkInput(World world, Node* node)
    {
        for (var i = 0; i < node->connectionPointCount; i++)
        {
            var point = world.get(node->getConnectionPoint(i));
            if (point->satisfied && point->connectionType == ConnectionPointType.Input && point->staticItemType == FluidPrototypeId.Spark)
            {
                // has spark
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Toggles an upgrade slot and moves its item between the inventory and the prop. Requests that
    /// match the current state do nothing.
    /// </summary>
    public unsafe static void trySetUpgradeSlot(World world, Prop* prop, int index, bool upgraded)
    {
        var slot = PropPrototypes.instance[prop->prototypeId].upgradeSlots[index];

        if (upgraded && !prop->getUpgraded(index))
        {
            // Installing needs one of the slot's item in the inventory, unless the slot's item
            // type is None, which makes it free.
            if (world.data.inventory.getCount(slot.itemType) > 0 || slot.itemType == InventoryItemPrototypeId.None)
            {
                prop->setUpgraded(index, true);

                if (slot.itemType != InventoryItemPrototypeId.None)
                {
                    world.data.inventory.adjustCount(slot.itemType, -1);
                }

                world.data.dirty = true;

                // Raises Recycler and Consolidator caps to the upgraded values that setupProp
                // would give.
                switch (prop->prototypeId)
                {
                    case PropPrototypeId.Recycler:
                        prop->data.itemMaker.maxInput = 50;
                        prop->data.itemMaker.maxStored = 50;
                        break;
                    case PropPrototypeId.Consolidator:
                        prop->data.itemMaker.maxStored = 250;
                        break;
                }
            }
        }
        else if (!upgraded && prop->getUpgraded(index))
        {
            // Removing an upgrade returns its item, if the slot has one, before shrinking
            // capacity.
            prop->setUpgraded(index, false);

            if (slot.itemType != InventoryItemPrototypeId.None)
            {
                world.data.inventory.adjustCount(slot.itemType, 1);
            }

            world.data.dirty = true;

            // Output is collected first, so stored units above the lower cap are paid out instead
            // of being left over the limit.
            switch (prop->prototypeId)
            {
                case PropPrototypeId.Recycler:
                    // empty output
                    tryCollectItems(world, prop);

                    prop->data.itemMaker.maxInput = 10;
                    prop->data.itemMaker.maxStored = 10;

                    // return excess inputs
                    if (prop->data.itemMaker.inputCount > 10)
                    {
                        // Input beyond the new cap of 10 goes back as Scrap. An input count of 35
                        // returns 25 Scrap and keeps 10.
                        var excess = prop->data.itemMaker.inputCount - 10;
                        prop->data.itemMaker.inputCount = 10;
                        world.data.inventory.adjustCount(InventoryItemPrototypeId.Scrap, excess);
                    }
                    break;
                case PropPrototypeId.Consolidator:
                    // empty output
                    tryCollectItems(world, prop);
                    prop->data.itemMaker.maxStored = 100;
                    break;
            }
        }
    }

    /// <summary>
    /// Buys one item for its recipe cost in Obtainium. Nothing changes if the prototype is missing
    /// or the player cannot afford the whole cost.
    /// </summary>
    public static void tryBuyItem(World world, InventoryItemPrototypeId itemId)
    {
        var itemPrototype = InventoryItemPrototypes.instance[itemId];

        if (itemPrototype == null)
        {
            return;
        }

        if (world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) >= itemPrototype.recipe.cost)
        {
            world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, itemPrototype.recipe.cost * -1);
            world.data.inventory.adjustCount(itemId, 1);
        }
    }

    /// <summary>
    /// The output spot counts as occupied while the last machine this maker built still exists with
    /// the maker's exact position and rotation. Once it is moved, rotated or gone, the maker can
    /// build again.
    /// </summary>
    public unsafe static bool IsMakerOutputFull(World world, Prop* machineMaker)
    {
        var lastMachineCreated = world.tryGet(machineMaker->data.machineMaker.lastMachineCreated);
        if (lastMachineCreated != null && lastMachineCreated->position == machineMaker->position && lastMachineCreated->eulerRotation == machineMaker->eulerRotation)
        {
            return true;
        }
        return false;
    }

    public unsafe static void tryBuyMachine(World world, PropPrototypeId machineId, Prop* machineMaker)
    {
        // Three gates must all pass: juice at the full requirement, a free output spot and enough
        // Obtainium for the prototype's craftCost.
        if (machineMaker->data.machineMaker.storedGoalJuice < Constants.machineMakerGoalJuiceNeeded)
        {
            return;
        }
        if (IsMakerOutputFull(world, machineMaker))
        {
            return;
        }
        var obtainiumCost = PropPrototypes.instance[machineId].craftCost;
        if (obtainiumCost > world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium))
        {
            return;
        }

        // The new prop's pose is copied from the maker, which is what IsMakerOutputFull later
        // compares against.
        var machine = world.get(world.props.allocate());
        machine->prototypeId = machineId;
        machine->position = machineMaker->position;
        machine->eulerRotation = machineMaker->eulerRotation;
        setupProp(world, machine);

        // The stored handle is what IsMakerOutputFull checks to block the next build.
        machineMaker->data.machineMaker.lastMachineCreated = machine->getHandleToSelf();

        // decrement resources
        machineMaker->data.machineMaker.storedGoalJuice -= Constants.machineMakerGoalJuiceNeeded;
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, -obtainiumCost);

        world.data.goalData.machinesMade++;
    }
    
    /// <summary>
    /// Moves a prop's ready output into the inventory. Prop types not listed here are ignored.
    /// </summary>
    public unsafe static void tryCollectItems(World world, Prop* prop)
    {
        switch (prop->prototypeId)
        {
            case PropPrototypeId.ToolRack:
            case PropPrototypeId.OverheadLocker:
            case PropPrototypeId.OxyRack:
            case PropPrototypeId.LootablePanel:
            case PropPrototypeId.CanisterRack:
            case PropPrototypeId.BoxCrate:
            case PropPrototypeId.CollectableGeneric:
            case PropPrototypeId.CollectableComponent:
            case PropPrototypeId.MakerCrate:
            case PropPrototypeId.Locker:
                {
                    // One call is one pull: it grants amountPerPull of givenItem and removes one
                    // unit of stock.
                    if (prop->data.refreshable.storedAmount == 0)
                    {
                        // no stock
                        return;
                    }

                    world.data.inventory.adjustCount(prop->data.refreshable.givenItem, prop->data.refreshable.amountPerPull);
                    prop->data.refreshable.storedAmount--;
                    // Resetting to the sentinel makes update start a fresh full interval from the
                    // current tick.
                    prop->data.refreshable.nextRefreshTick = UInt64.MaxValue;
                    break;
                }
            case PropPrototypeId.Recycler:
                {
                    if (prop->data.itemMaker.storedCount == 0)
                    {
                        // no stock
                        return;
                    }

                    // Each stored unit pays out stackMod Obtainium, so 4 stored with a stackMod of
                    // 5 gives 20.
                    world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, prop->data.itemMaker.storedCount * InventoryItemPrototypes.instance[InventoryItemPrototypeId.Obtainium].stackMod);
                    prop->data.itemMaker.storedCount = 0;
                    prop->data.itemMaker.nextMakeTick = UInt64.MaxValue;

                    break;
                }
            case PropPrototypeId.Consolidator:
                {
                    if (prop->data.itemMaker.storedCount == 0)
                    {
                        // no stock
                        return;
                    }

                    world.data.inventory.adjustCount(InventoryItemPrototypeId.Scrap, prop->data.itemMaker.storedCount * InventoryItemPrototypes.instance[InventoryItemPrototypeId.Scrap].stackMod);
                    prop->data.itemMaker.storedCount = 0;
                    prop->data.itemMaker.nextMakeTick = UInt64.MaxValue;
                    break;
                }
        }
    }

    /// <summary>
    /// Returns a recycler's unprocessed input as Scrap one for one, without stackMod, and idles its
    /// timer.
    /// </summary>
    public unsafe static void tryCollectInput(World world, Prop* prop)
    {
        switch (prop->prototypeId)
        {
            case PropPrototypeId.Recycler:
                {
                    if (prop->data.itemMaker.inputCount == 0)
                    {
                        // no stock
                        return;
                    }

                    world.data.inventory.adjustCount(InventoryItemPrototypeId.Scrap, prop->data.itemMaker.inputCount);
                    prop->data.itemMaker.inputCount = 0;
                    prop->data.itemMaker.nextMakeTick = UInt64.MaxValue;
                }
                break;
        }
    }

    /// <summary>
    /// Loads as much Scrap as fits. With maxInput 10, inputCount 7 and 20 Scrap, 3 are moved.
    /// </summary>
    public unsafe static void tryInsertInput(World world, Prop* prop)
    {
        SUtil.ReleaseAssert(prop->prototypeId == PropPrototypeId.Recycler, "");

        var maxInput = prop->data.itemMaker.maxInput;
        var inputCount = prop->data.itemMaker.inputCount;
        var scrapCount = world.data.inventory.getCount(InventoryItemPrototypeId.Scrap);
        var inserted = Math.Min(maxInput - inputCount, scrapCount);

        world.data.inventory.adjustCount(InventoryItemPrototypeId.Scrap, -inserted);
        prop->data.itemMaker.inputCount += inserted;
        // Any round in progress restarts, because update sets a new 300-tick deadline on its next
        // pass.
        prop->data.itemMaker.nextMakeTick = UInt64.MaxValue;
    }

    /// <summary>
    /// Grants amount times stackMod of the collectable's item. The prop's own data is left
    /// unchanged.
    /// </summary>
    public unsafe static void CollectCollectable(World world, Prop* prop)
    {
        var itemPrototypeMod = InventoryItemPrototypes.instance[prop->data.collectable.givenItem].stackMod;
        world.data.inventory.adjustCount(prop->data.collectable.givenItem, itemPrototypeMod * prop->data.collectable.amount);
    }

    /// <summary>
    /// Returns true when the prop was disintegrated and its costs and rewards were applied, and
    /// false when the player lacked the required item.
    /// </summary>
    public unsafe static bool tryDisintegrateJunk(World world, Prop* prop)
    {
        switch (prop->prototypeId)
        {
            case PropPrototypeId.JunkObject:
            case PropPrototypeId.PlaceableLamp:
                {
                    // Junk with no required item is removed for free. Its givenItem is granted
                    // only when it is above zero.
                    if (prop->data.junk.neededItem == InventoryItemPrototypeId.None)
                    {
                        if (prop->data.junk.givenItem > 0)
                        {
                            world.data.inventory.adjustCount(prop->data.junk.givenItem, 1);
                        }
                        return true;
                    }

                    // Otherwise one unit of the required item is consumed.
                    if (world.data.inventory.getCount(prop->data.junk.neededItem) > 0)
                    {
                        world.data.inventory.adjustCount(prop->data.junk.neededItem, -1);

                        if (prop->data.junk.givenItem > 0)
                        {
                            world.data.inventory.adjustCount(prop->data.junk.givenItem, 1);
                        }

                        return true;
                    }
                    break;
                }
            case PropPrototypeId.Locker:
            case PropPrototypeId.BoxCrate:
            case PropPrototypeId.CollectableGeneric:
            case PropPrototypeId.CollectableComponent:
            case PropPrototypeId.MakerCrate:
                {
                    if (world.data.inventory.getCount(InventoryItemPrototypeId.DisintegratorCharge) > 0)
                    {
                        // Stock is read once before the loop because each pull decrements
                        // storedAmount. Every remaining pull is paid out before removal.
                        for (int i = 0, stored = prop->data.refreshable.storedAmount; i < stored; i++)
                        {
                            tryCollectItems(world, prop);
                        }

                        // One disintegrator charge yields 10 Scrap and leaves a SourceSmall at the
                        // same position and rotation.
                        world.data.inventory.adjustCount(InventoryItemPrototypeId.DisintegratorCharge, -1);
                        world.data.inventory.adjustCount(InventoryItemPrototypeId.Scrap, 10);

                        var spawner = world.get(world.props.allocate());
                        spawner->prototypeId = PropPrototypeId.SourceSmall;
                        spawner->position = prop->position;
                        spawner->eulerRotation = prop->eulerRotation;
                        setupProp(world, spawner);

                        return true;
                    }

                    break;
                }
            case PropPrototypeId.OverheadLocker:
            case PropPrototypeId.OxyRack:
            case PropPrototypeId.LootablePanel:
            case PropPrototypeId.CanisterRack:
            case PropPrototypeId.ToolRack:
                {
                    // Racks give 60 Scrap for a charge. Any stock still stored in them is not paid
                    // out.
                    if (world.data.inventory.getCount(InventoryItemPrototypeId.DisintegratorCharge) > 0)
                    {
                        world.data.inventory.adjustCount(InventoryItemPrototypeId.DisintegratorCharge, -1);
                        world.data.inventory.adjustCount(InventoryItemPrototypeId.Scrap, 60);

                        return true;
                    }

                    break;
                }
        }

        return false;
    }

    /// <summary>
    /// Clamps the index into the substrate cost table. For a table of 5 costs, index 7 returns the
    /// last cost and −1 returns the first.
    /// </summary>
    public static long getResearchPointsRequired(int substrateCount)
    {
        if (substrateCount > Constants.substrateCosts.Length - 1)
        {
            return Constants.substrateCosts.Last();
        }
        else if (substrateCount < 0)
        {
            return Constants.substrateCosts.First();
        }
        else
        {
            return Constants.substrateCosts[substrateCount];
        }
    }

    public static long getResearchPointsRequiredForNextSubstrate(World world)
    {
        return getResearchPointsRequired(world.data.goalData.substratesClaimed);
    }

    public static int getTotalSubstratesAtCurrentResearchLevel(World world)
    {
        return getTotalSubstratesAtResearchLevel(world.data.goalData.researchPointsProduced);
    }

    public static int getAvailableSubstrates(World world)
    {
        return getTotalSubstratesAtCurrentResearchLevel(world) - world.data.goalData.substratesClaimed;
    }

    public static double GetSecondsUntilNextSubstrate(World world)
    {
        // Points still needed for the next substrate divided by the current research rate. The
        // result is negative when the threshold has already been passed.
        var researchRequiredIncrement = getResearchPointsRequired(world.data.goalData.substratesClaimed) - world.data.goalData.researchPointsProduced;
        var researchPID = calculateResearchPointsProducedPerSecond(world);

        var secondsLeft = (double)researchRequiredIncrement / (double)researchPID;

        return secondsLeft;
    }

    public unsafe static double getSecondsUntilNextMachine(World world, Prop* machineMaker)
    {
        // Same division, using goal juice still missing and this maker's juice rate.
        var researchRequiredIncrement = Constants.machineMakerGoalJuiceNeeded - machineMaker->data.machineMaker.storedGoalJuice;
        var researchPID = calculateGoalJuicePerSecond(world, machineMaker->getHandleToSelf());

        var secondsLeft = (double)researchRequiredIncrement / (double)researchPID;

        return secondsLeft;
    }

    public static float GetNextSubstrateCompletion(World world)
    {
        var currentSubGoal = getResearchPointsRequired(world.data.goalData.substratesClaimed);
        // The previous threshold comes from the clamped lookup, so with 0 claimed both thresholds
        // are the first cost.
        var prevSubGoal = getResearchPointsRequired(world.data.goalData.substratesClaimed - 1);

        var proportion = (world.data.goalData.researchPointsProduced - prevSubGoal);
        var total = currentSubGoal - prevSubGoal;

        // Progress between the two thresholds. With thresholds of 100 and 300 and 200 points
        // produced, the result is 0.5.
        var fillAmount = (float)proportion / (float)total;


        return fillAmount;
    }

    public static int getTotalSubstratesAtResearchLevel(long points)
    {
        var tally = 0;
        var costIndex = 0;

        while (true)
        {
            // Counts thresholds from the start of the table until the first one not met. For costs
            // 100, 300 and 700, 350 points gives 2.
            if (costIndex >= Constants.substrateCosts.Length || points < getResearchPointsRequired(costIndex))
            {
                break;
            }

            tally++;
            costIndex++;

            continue;
        }

        return tally;
    }
}

/// <summary>
/// Static template for a prop type. setupProp builds one node per entry in nodes, and
/// trySetUpgradeSlot indexes upgradeSlots by slot number.
/// </summary>
public class PropPrototype
{
    public PropPrototypeId id;
    public String name;
    public String description;

    public InventoryItemPrototypeId itemId;
    /// <summary>
    /// tryBuyMachine spends this many Obtainium to build a prop of this type.
    /// </summary>
    public int craftCost;
    public PropBehaviour prefab;

    // slots
    public List<NodePrototype> nodes = new();
    /// <summary>
    /// Slot indexes here match the indexes passed to getUpgraded and setUpgraded.
    /// </summary>
    public List<UpgradeSlotPrototype> upgradeSlots = new();
}

public class NodePrototype
{
    /// <summary>
    /// Passed to NodeLogic.addNode when setupProp creates the node.
    /// </summary>
    public List<ConnectionPointPrototype> connections = new();
}

public class UpgradeSlotPrototype
{
    /// <summary>
    /// Consumed on install and returned on removal. None makes the slot free to toggle.
    /// </summary>
    public InventoryItemPrototypeId itemType;
    public int group;
}
