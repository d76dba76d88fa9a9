/*
 * Each player action is run by building a World and making props with make. make allocates a prop
 * slab, sets the prototype and position, and calls PropLogic.setupProp, so each prop starts as its
 * prefab defines it. Action structs then go through InputActionManager.apply, and the tests check
 * inventory counts, prop fields, how many slabs are still allocated, and whether identifiers still
 * resolve. The prototypes are loaded once for the whole class, while each test gets its own World.
 * The last test compares the save bytes from before and after, which proves that refused actions
 * change nothing in the world.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestWorld;
using Item = InventoryItemPrototypeId;
using Id = PropPrototypeId;

// Each player action through InputActionManager.apply, on props set up from the real prototypes.
public unsafe class ActionTests
{
    /// <summary>
    /// A static constructor runs once, before the class is first used. The null guard skips init
    /// when another test class in the same run has already loaded the prototypes.
    /// </summary>
    static ActionTests()
    {
        if (PropPrototypes.instance == null)
            SystemInit.init(); // loads the prefabs, as SystemHolder.Awake does
    }

    /// <summary>
    /// prototypeId and position are written before PropLogic.setupProp is called, so the setup runs
    /// with the chosen prototype and position. The returned pointer points into the world's slab,
    /// so a test can keep editing the prop's data after setup.
    /// </summary>
    static Prop* make(World world, Id id, Vector3 position = default)
    {
        Prop* prop = world.get(world.props.allocate());
        prop->prototypeId = id;
        prop->position = position;
        PropLogic.setupProp(world, prop);
        return prop;
    }

    /// <summary>
    /// The params array is copied into a new List on each call. As the first test shows, apply
    /// empties the list it is given.
    /// </summary>
    static void apply(World world, params InputAction[] actions) => InputActionManager.apply(world, new List<InputAction>(actions));

    /// <summary>
    /// Identifiers are taken while the prop exists. Later tests call tryGet on them to check that
    /// the prop is gone, even after its slot has been reused.
    /// </summary>
    static PropNetworkIdentifier idOf(Prop* prop) => new PropNetworkIdentifier(prop);

    static int count(World world, Item item) => world.data.inventory.getCount(item);

    /// <summary>
    /// This counts the slots whose SlabHeader has allocated set. It reads each slot through a
    /// SlabHeader* cast, so it relies on the header sitting at the start of T. For example, after
    /// the cauldron is removed from the source-plus-cauldron setup, allocated(world.props) gives 1.
    /// </summary>
    static int allocated<T>(SlabAllocator<T> allocator) where T : unmanaged
    {
        int n = 0;
        for (int i = 0; i < allocator.slabs.size; i++)
            if (((SlabHeader*)allocator.slabs.get(i))->allocated) n++;
        return n;
    }

    [Fact]
    public void AddedActionsWaitForMoveThenApplyEmptiesTheList()
    {
        var world = new World();
        var manager = new InputActionManager();
        manager.add(new CollectSubstrateData());
        manager.add(new CollectSubstrateData());
        // Actions only added to the manager are not in inputActions yet, so this apply collects
        // nothing.
        InputActionManager.apply(world, manager.inputActions);
        Assert.Equal(0, count(world, Item.Substrate));

        // moveMyActions moves the queued actions into inputActions and leaves myInputActions
        // empty.
        manager.moveMyActions();
        Assert.Empty(manager.myInputActions);
        // Two CollectSubstrate actions are applied, but only one takes effect, and apply then
        // clears the list.
        InputActionManager.apply(world, manager.inputActions);
        Assert.Empty(manager.inputActions);
        // only the first substrate is available at research level 0
        Assert.Equal(1, count(world, Item.Substrate));
        Assert.Equal(1, world.data.goalData.substratesClaimed);
    }

    [Fact]
    public void CollectingACollectableGivesItsItemsAndRemovesIt()
    {
        var world = new World();
        Prop* collectable = make(world, Id.CollectableGeneric);
        collectable->data.collectable.givenItem = Item.Obtainium;
        collectable->data.collectable.amount = 2;
        var id = idOf(collectable);

        // With amount 2, the test expects 10 Obtainium in the inventory. The collectable is then
        // freed, so tryGet on its identifier returns null.
        apply(world, new CollectCollectableData { prop = id });
        Assert.Equal(10, count(world, Item.Obtainium)); // 2 stacks of 5
        Assert.True(id.tryGet(world) == null);
    }

    [Fact]
    public void UpgradeSlotsTakeTheirItemAndGiveItBack()
    {
        var world = new World();
        Prop* door = make(world, Id.DoorSingleItem);
        Prop* recycler = make(world, Id.Recycler);
        world.data.inventory.setCount(Item.HackSpike, 1);
        world.data.inventory.setCount(Item.PowerCell, 1);

        // The door's slot 0 takes the HackSpike from the inventory. The recycler's slot 0 is
        // filled in the same apply, which raises maxInput to 50. Without that upgrade, the
        // recycler test below is capped at 10.
        apply(world, new SetPropUpgradeSlotData { prop = idOf(door), index = 0, upgraded = true },
            new SetPropUpgradeSlotData { prop = idOf(recycler), index = 0, upgraded = true });
        Assert.True(door->getUpgraded(0));
        Assert.Equal(0, count(world, Item.HackSpike));
        Assert.Equal(50, recycler->data.itemMaker.maxInput);

        // Clearing the slot returns the HackSpike, so the count goes from 0 back to 1.
        apply(world, new SetPropUpgradeSlotData { prop = idOf(door), index = 0, upgraded = false });
        Assert.False(door->getUpgraded(0));
        Assert.Equal(1, count(world, Item.HackSpike));
    }

    [Fact]
    public void ASubstrateInAResearchNodeUnlocksItsResearch()
    {
        var world = new World();
        // addGoals is called before the node is made. Clearing the static item type of input point
        // 0 removes the fluid need, so the unlock depends only on the substrate.
        addGoals(world);
        Prop* node = make(world, Id.ResearchNode);
        node->data.researchNode.researchId = ResearchId.Lights;
        // the prefab's first input needs Spark: as a level designer may, leave this node without needs
        world.get(pointOf(world, node, 0, 0))->setStaticItemType(world, FluidPrototypeId.None);
        world.data.inventory.setCount(Item.Substrate, 1);

        // The first update shows that a Substrate in the inventory does not unlock anything on its
        // own. The unlock only happens on the update after the slot has been filled, and the
        // Substrate is used up by then.
        world.update();
        Assert.False(world.data.researchData.getUnlocked(ResearchId.Lights));
        apply(world, new SetPropUpgradeSlotData { prop = idOf(node), index = 0, upgraded = true });
        world.update();
        Assert.True(world.data.researchData.getUnlocked(ResearchId.Lights));
        Assert.Equal(0, count(world, Item.Substrate));
    }

    [Fact]
    public void TheRecyclerTakesScrapUpToItsLimitAndGivesObtainium()
    {
        var world = new World();
        Prop* recycler = make(world, Id.Recycler);
        world.data.inventory.setCount(Item.Scrap, 15);

        // 15 Scrap against a limit of 10 puts 10 into the recycler and leaves 5 in the inventory.
        apply(world, new InsertMakerInputData { prop = idOf(recycler) });
        Assert.Equal(10, recycler->data.itemMaker.inputCount);
        Assert.Equal(5, count(world, Item.Scrap));

        // storedCount is set directly instead of running the recycler, which gives a known output
        // of 2 that one collect turns into 10 Obtainium.
        recycler->data.itemMaker.storedCount = 2;
        apply(world, new CollectMakerOutputData { prop = idOf(recycler) });
        Assert.Equal(10, count(world, Item.Obtainium)); // 2 stacks of 5
        Assert.Equal(0, recycler->data.itemMaker.storedCount);
    }

    [Fact]
    public void ARefreshableRackGivesOnePull()
    {
        var world = new World();
        Prop* rack = make(world, Id.ToolRack);
        (rack->data.refreshable.givenItem, rack->data.refreshable.amountPerPull) = (Item.Scrap, 5);
        (rack->data.refreshable.maxAmount, rack->data.refreshable.storedAmount) = (1, 1);

        // CollectMakerOutputData also serves refreshable props. With storedAmount 1 and
        // amountPerPull 5, one pull gives 5 Scrap and empties the rack.
        apply(world, new CollectMakerOutputData { prop = idOf(rack) });
        Assert.Equal(5, count(world, Item.Scrap));
        Assert.Equal(0, rack->data.refreshable.storedAmount);
    }

    [Fact]
    public void BuyingAnItemSpendsItsRecipeCost()
    {
        var world = new World();
        // Buying needs the Base research. 60 Obtainium minus a cost of 50 for EndGoalSink leaves
        // 10.
        world.data.researchData.setUnlocked(ResearchId.Base, true);
        world.data.inventory.setCount(Item.Obtainium, 60);

        apply(world, new BuyItemData { itemToBuy = Item.EndGoalSink });
        Assert.Equal(1, count(world, Item.EndGoalSink));
        Assert.Equal(10, count(world, Item.Obtainium));
    }

    [Fact]
    public void AChargedMachineMakerBuildsTheMachineOnItsPlatform()
    {
        var world = new World();
        world.data.researchData.setUnlocked(ResearchId.Base, true);
        world.data.inventory.setCount(Item.Obtainium, 250);
        // The maker is placed off the origin so the test can check that the machine copies the
        // maker's position.
        Prop* maker = make(world, Id.MachineMaker, new Vector3(3, 0, 4));

        var buy = new BuyMachineData { machineToBuy = Id.Cauldron, machineMaker = idOf(maker) };
        // 250 minus 100 leaves 150. The purchase also uses up all the stored goal juice and
        // records the new machine in lastMachineCreated, and tryGet finds it there as a Cauldron
        // with one node.
        apply(world, buy);
        Assert.Equal(150, count(world, Item.Obtainium));
        Assert.Equal(1, world.data.goalData.machinesMade);
        Assert.Equal(0, maker->data.machineMaker.storedGoalJuice);
        Prop* machine = world.tryGet(maker->data.machineMaker.lastMachineCreated, Id.Cauldron);
        Assert.True(machine != null && machine->position == new Vector3(3, 0, 4));
        Assert.Equal(1, machine->nodeCount);

        // charged again, but the machine still stands on the platform
        maker->data.machineMaker.storedGoalJuice = Constants.machineMakerGoalJuiceNeeded;
        // Even with the juice refilled, machinesMade stays at 1, so the second buy is refused
        // while the first machine still stands on the platform.
        apply(world, buy);
        Assert.Equal(1, world.data.goalData.machinesMade);
    }

    [Fact]
    public void CyclingAnOverclockerTakesTheNextFluidWithAValue()
    {
        var world = new World();
        Prop* sink = make(world, Id.EndGoalSink);
        ConnectionPoint* input = world.get(pointOf(world, sink, 0, 0));
        input->setStaticItemType(world, FluidPrototypeId.Matter);

        // From Matter, one cycle gives Sludge. Each cycle reads the point's current static type,
        // so the test sets FixFoam directly to check the wrap at the end of the list.
        apply(world, new CycleGoalSinkInputData { goalSink = idOf(sink) });
        Assert.Equal(FluidPrototypeId.Sludge, input->staticItemType);
        input->setStaticItemType(world, FluidPrototypeId.FixFoam);
        apply(world, new CycleGoalSinkInputData { goalSink = idOf(sink) });
        Assert.Equal(FluidPrototypeId.Aether, input->staticItemType); // past the last, skipping None
    }

    [Fact]
    public void PlacingAPropPaysItsCraftCostOrALightUnitForTheLamp()
    {
        var world = new World();
        var placeCauldron = new PlacePropWithCostData { propPrototypeId = Id.Cauldron, position = new Vector3(1, 0, 2), eulerRotation = new Vector3(0, 90, 0) };
        world.data.inventory.setCount(Item.Obtainium, 99);
        // 99 is one short of the Cauldron's cost of 100, so nothing is placed and the 99 stays.
        apply(world, placeCauldron);
        Assert.Equal(99, count(world, Item.Obtainium));

        world.data.inventory.setCount(Item.Obtainium, 100); // exactly the cost is enough
        world.data.inventory.setCount(Item.LightUnit, 1);
        // In one apply, the cauldron spends all 100 Obtainium and the lamp spends its one
        // LightUnit, with no Obtainium charged for the lamp.
        apply(world, placeCauldron, new PlacePropWithCostData { propPrototypeId = Id.PlaceableLamp, position = new Vector3(5, 0, 0) });
        Assert.Equal(0, count(world, Item.Obtainium));
        Assert.Equal(0, count(world, Item.LightUnit));
        // Slots 0 and 1 hold the props in the order of the actions, so the refused placement left
        // no prop behind in slot 0.
        Prop* cauldron = world.props.slabs.get(0);
        Assert.Equal(Id.Cauldron, cauldron->prototypeId);
        Assert.True(cauldron->position == new Vector3(1, 0, 2) && cauldron->eulerRotation == new Vector3(0, 90, 0));
        Assert.Equal(1, cauldron->nodeCount);
        Prop* lamp = world.props.slabs.get(1);
        Assert.Equal(Id.PlaceableLamp, lamp->prototypeId);
        // The placed lamp records LightUnit as its given item, and disintegrating it returns that
        // unit (see the disintegrate test).
        Assert.Equal(Item.LightUnit, lamp->data.junk.givenItem);
    }

    [Fact]
    public void RemovingAPropRefundsItsCostAndFreesItsNodes()
    {
        var world = new World();
        Prop* source = make(world, Id.SourceMatter);
        Prop* cauldron = make(world, Id.Cauldron, new Vector3(4, 0, 0));
        // The source's output is piped to the cauldron's first input, so removing the cauldron
        // must also clear the source's end of the connection.
        NodeLogic.connect(world, pointOf(world, source, 0, 0), pointOf(world, cauldron, 0, 0));
        int points = allocated(world.connectionPoints);

        // The refund is the Cauldron's cost of 100 Obtainium. Only the source's prop and node
        // remain, and four connection points are freed with the cauldron.
        apply(world, new RemovePropWithCraftCostRefundData { prop = idOf(cauldron) });
        Assert.Equal(100, count(world, Item.Obtainium));
        Assert.Equal(1, allocated(world.props));
        Assert.Equal(1, allocated(world.nodes));
        Assert.Equal(points - 4, allocated(world.connectionPoints));
        Assert.True(world.tryGet(world.get(pointOf(world, source, 0, 0))->connectedTo) == null);
    }

    [Fact]
    public void MovingAPropKeepsItsPipesWhichFollowIt()
    {
        var world = new World();
        Prop* source = make(world, Id.SourceMatter);
        Prop* cauldron = make(world, Id.Cauldron, new Vector3(4, 0, 0));
        var input = pointOf(world, cauldron, 0, 0);
        NodeLogic.connect(world, pointOf(world, source, 0, 0), input);

        // The half turn about y sends the point's local (-1.1, 1, -0.5) to (1.1, 1, 0.5). Adding
        // the new position (0, 0, 10) gives the expected (1.1, 1, 10.5), and the small tolerance
        // absorbs float rounding from the rotation.
        apply(world, new MovePropData { prop = idOf(cauldron), position = new Vector3(0, 0, 10), eulerRotation = new Vector3(0, 180, 0) });
        Assert.True(cauldron->position == new Vector3(0, 0, 10) && cauldron->eulerRotation == new Vector3(0, 180, 0));
        Assert.Equal(pointOf(world, source, 0, 0), world.get(input)->connectedTo);
        // the prefab's InMatter point is at (-1.1, 1, -0.5); turned half round it is at (1.1, 1, 0.5)
        Assert.True((world.get(input)->getPosition(world) - new Vector3(1.1f, 1f, 10.5f)).magnitude < 1e-4f);
    }

    [Fact]
    public void DisintegratingJunkUsesTheNeededItemALampGivesBackItsLightUnitAndACrateAllItHolds()
    {
        var world = new World();
        Prop* junk = make(world, Id.JunkObject);
        (junk->data.junk.givenItem, junk->data.junk.neededItem) = (Item.Scrap, Item.DisintegratorCharge);
        Prop* lamp = make(world, Id.PlaceableLamp);
        var (junkId, lampId) = (idOf(junk), idOf(lamp));
        Prop* crate = make(world, Id.BoxCrate);
        (crate->data.refreshable.givenItem, crate->data.refreshable.amountPerPull, crate->data.refreshable.storedAmount) = (Item.PowerCell, 1, 4);
        var crateId = idOf(crate);
        world.data.inventory.setCount(Item.DisintegratorCharge, 2);

        // All three props are removed in one apply. The two charges are used up, the lamp returns
        // one LightUnit, and the crate's 4 stored pulls of 1 PowerCell each give 4 PowerCell.
        apply(world, new DisintegrateData { prop = junkId }, new DisintegrateData { prop = lampId }, new DisintegrateData { prop = crateId });
        Assert.True(junkId.tryGet(world) == null && lampId.tryGet(world) == null && crateId.tryGet(world) == null);
        Assert.Equal(0, count(world, Item.DisintegratorCharge));
        Assert.Equal(1 + 10, count(world, Item.Scrap)); // the crate's scrap too
        Assert.Equal(1, count(world, Item.LightUnit));
        Assert.Equal(4, count(world, Item.PowerCell));
    }

    [Fact]
    public void RefusedActionsChangeNothing()
    {
        var world = new World();
        world.data.researchData.setUnlocked(ResearchId.Base, true);
        // substratesClaimed = 1 uses up the one substrate available at research level 0. 99
        // Obtainium is under the Cauldron's cost of 100.
        world.data.goalData.substratesClaimed = 1;
        world.data.inventory.setCount(Item.Obtainium, 99);
        Prop* junk = make(world, Id.JunkObject);
        junk->data.junk.neededItem = Item.DisintegratorCharge;
        Prop* door = make(world, Id.DoorSingleItem);
        Prop* rack = make(world, Id.ToolRack);
        Prop* maker = make(world, Id.MachineMaker);
        Prop* gone = make(world, Id.CollectableHackSpike);
        (gone->data.collectable.givenItem, gone->data.collectable.amount) = (Item.Scrap, 1);
        var goneId = idOf(gone);
        // The collectable is collected, which frees its slot. The Cauldron made next takes that
        // slot, so goneId becomes a stale identifier for a slot that is in use again.
        apply(world, new CollectCollectableData { prop = goneId });
        Prop* reused = make(world, Id.Cauldron); // the same slot, another prop
        // The save bytes cover the whole world, so matching bytes afterwards prove that none of
        // the refused actions changed anything.
        byte[] before = world.save();

        apply(world,
            // can't afford
            new PlacePropWithCostData { propPrototypeId = Id.Cauldron },
            new BuyItemData { itemToBuy = Item.Recycler },
            new BuyMachineData { machineToBuy = Id.Cauldron, machineMaker = idOf(maker) },
            // nothing stored
            new CollectMakerOutputData { prop = idOf(rack) },
            new CollectSubstrateData(),
            // research locked
            new BuyItemData { itemToBuy = Item.HackSpike },
            // item missing
            new DisintegrateData { prop = idOf(junk) },
            new SetPropUpgradeSlotData { prop = idOf(door), index = 0, upgraded = true },
            new PlacePropWithCostData { propPrototypeId = Id.PlaceableLamp },
            // prop gone
            new CollectCollectableData { prop = goneId },
            new RemovePropWithCraftCostRefundData { prop = goneId },
            new MovePropData { prop = goneId, position = Vector3.one },
            new DisintegrateData { prop = goneId });
        // The reused slot still holds a Cauldron, so the stale goneId actions did not act on the
        // new prop.
        Assert.Equal(before, world.save());
        Assert.Equal(Id.Cauldron, reused->prototypeId);
    }
}
