/*
 * Drives the pipe and platform actions end to end. Each test builds props with place, sends
 * batches of InputActions through apply, and then checks satisfaction, the Obtainium or Platform
 * count and the links the actions leave. Connection points are passed in the network identifier
 * form that the actions carry. The static constructor loads the prototypes before any prop is set
 * up, and every test sets its own starting inventory count because all costs are read back from
 * it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The pipe and platform tools' actions, applied as the game applies them (InputActionManager.apply) to props made
// from the real prototypes. A source's Out0 is 1.1 m to its +x, a refinery's Aether input 1.1 m to its -x.
public unsafe class PipeAndPlatformTests
{
    static PipeAndPlatformTests()
    {
        // The loading runs only when PropPrototypes.instance is still unset, so it happens once
        // however many tests run.
        if (PropPrototypes.instance == null)
            SystemInit.init(); // loads the prefabs, as SystemHolder.Awake does
    }

    static Prop* place(World world, PropPrototypeId id, Vector3 position)
    {
        Prop* prop = world.get(world.props.allocate());
        prop->prototypeId = id;
        prop->position = position;
        // setupProp gives the prop its nodes and points, which is why place takes no point lists,
        // unlike TestWorld.addProp.
        PropLogic.setupProp(world, prop);
        return prop;
    }

    /// <summary>
    /// This always reads node 0, the only node these tests address, and index picks the connection
    /// point within it.
    /// </summary>
    static ConnectionPoint* pointOf(World world, Prop* prop, int index) => world.get(world.get(prop->getNode(0))->getConnectionPoint(index));

    /// <summary>
    /// Wraps a point in the identifier form that pipe actions carry.
    /// </summary>
    static ConnectionPointNetworkIdentifier id(World world, Prop* prop, int index) => new ConnectionPointNetworkIdentifier(world, pointOf(world, prop, index));

    static void apply(World world, params InputAction[] actions)
    {
        InputActionManager.apply(world, new List<InputAction>(actions));
        // Satisfaction is refreshed only by updateIfNeeded, so it runs after every batch and
        // before anything is asserted.
        NodeLogic.updateIfNeeded(world);
    }

    static int obtainium(World world) => world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium);

    static bool satisfied(World world, Prop* prop) => world.get(prop->getNode(0))->satisfied;

    [Fact]
    public void PipeSatisfiesTheConsumerForOneObtainiumAMetreAndRemovalRefundsIt()
    {
        var world = new World();
        world.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 10);
        Prop* source = place(world, PropPrototypeId.SourceAether, Vector3.zero);
        // Out0 sits at x 1.1 and the Aether input at x 5 - 1.1 = 3.9, so the pipe charged below is
        // 2.8 m long.
        Prop* refinery = place(world, PropPrototypeId.Refinery, new Vector3(5, 0, 0));

        apply(world, new ConnectPipeData { a = id(world, source, 0), b = id(world, refinery, 0) });
        Assert.True(satisfied(world, refinery));
        Assert.Equal(10 - 3, obtainium(world)); // 2.8 m

        // The pipe is removed by its refinery end, and the source end is cleared as well.
        apply(world, new RemovePipeData { point = id(world, refinery, 0) });
        Assert.False(satisfied(world, refinery));
        Assert.True(pointOf(world, source, 0)->connectedTo.Equals(ConnectionPointHandle.Null));
        // The full 3 comes back, which restores the starting 10.
        Assert.Equal(10, obtainium(world));
    }

    [Fact]
    public void RefusesTooLongOtherPipeTypeAlreadyConnectedAndUnaffordablePipes()
    {
        var world = new World();
        world.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 100);
        Prop* source = place(world, PropPrototypeId.SourceAether, Vector3.zero);
        // The input lands at maxPipeLength + 1.2 and Out0 at 1.1, so this pipe would be
        // maxPipeLength + 0.1 long, just over the limit.
        Prop* far = place(world, PropPrototypeId.Refinery, new Vector3(PipeLogic.maxPipeLength + 2.3f, 0, 0));
        Prop* near = place(world, PropPrototypeId.Refinery, new Vector3(5, 0, 0));
        Prop* other = place(world, PropPrototypeId.Refinery, new Vector3(-5, 0, 0));

        apply(world, new ConnectPipeData { a = id(world, source, 0), b = id(world, far, 0) });
        // A non-standard pipe type on near's input makes this one connect refused; the type is set
        // back right after so that later connects to near can succeed.
        pointOf(world, near, 0)->pipeType = (PipeType)1;
        apply(world, new ConnectPipeData { a = id(world, source, 0), b = id(world, near, 0) });
        pointOf(world, near, 0)->pipeType = PipeType.Standard;
        Assert.False(satisfied(world, far) || satisfied(world, near));
        // Neither of the refused connects cost anything.
        Assert.Equal(100, obtainium(world));

        // With its standard type restored, near now connects for the 3 Obtainium of a 2.8 m pipe.
        apply(world, new ConnectPipeData { a = id(world, source, 0), b = id(world, near, 0) });
        // Both actions in this batch hit an end that is already connected: source Out0 going to
        // other, and near's input being linked from Out1.
        apply(world, new ConnectPipeData { a = id(world, source, 0), b = id(world, other, 0) },
            new ConnectPipeData { a = id(world, source, 1), b = id(world, near, 0) });
        Assert.False(satisfied(world, other));
        // Only the earlier 3 were spent, because neither refused pipe was charged.
        Assert.Equal(100 - 3, obtainium(world));

        // The asserts show that 2 Obtainium is less than the Out1-to-other pipe costs, so the
        // first try is refused.
        world.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 2);
        apply(world, new ConnectPipeData { a = id(world, source, 1), b = id(world, other, 0) });
        Assert.False(satisfied(world, other));
        // noCost lets the same pipe go in without charging, so the count stays at 2.
        apply(world, new ConnectPipeData { a = id(world, source, 1), b = id(world, other, 0), noCost = true });
        Assert.True(satisfied(world, other));
        Assert.Equal(2, obtainium(world));
    }

    [Fact]
    public void SpherePlacedOnTheWayPassesTheFluidOnAndGoesWithItsLastPipe()
    {
        var world = new World();
        world.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 10);
        Prop* source = place(world, PropPrototypeId.SourceAether, Vector3.zero);
        Prop* refinery = place(world, PropPrototypeId.Refinery, new Vector3(4.1f, 0, 3));

        // One action creates a sphere at the given position and pipes it from Out0.
        apply(world, new PlacePipeSphereData { from = id(world, source, 0), position = new Vector3(3, 1, 0) });
        // The new sphere is found by following the pipe: from the source point to its connected
        // point, then to that point's node, then to the node's owner prop.
        ConnectionPoint* sphereIn = world.get(pointOf(world, source, 0)->connectedTo);
        Prop* sphere = world.get(world.get(sphereIn->owner)->owner);
        Assert.Equal(PropPrototypeId.IntermediatePipeSphere, sphere->prototypeId);
        Assert.Equal(10 - 2, obtainium(world)); // 1.9 m

        // Sphere point 1 is its free side, and this pipe costs a further 3.
        apply(world, new ConnectPipeData { a = id(world, sphere, 1), b = id(world, refinery, 0) });
        Assert.True(satisfied(world, refinery));
        Assert.Equal(10 - 2 - 3, obtainium(world));

        PropHandle sphereHandle = sphere->getHandleToSelf();
        // The pipe to the source is still in place, so the sphere stays.
        apply(world, new RemovePipeData { point = id(world, refinery, 0) });
        Assert.True(world.tryGet(sphereHandle) != null);
        // Removing its last pipe deletes the sphere too, and both pipes are refunded, back to 10.
        apply(world, new RemovePipeData { point = id(world, source, 0) });
        Assert.True(world.tryGet(sphereHandle) == null);
        Assert.Equal(10, obtainium(world));
    }

    [Fact]
    public void DetachingKeepsTheSphereToBuildFrom()
    {
        var world = new World();
        world.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 10);
        Prop* source = place(world, PropPrototypeId.SourceAether, Vector3.zero);
        apply(world, new PlacePipeSphereData { from = id(world, source, 0), position = new Vector3(3, 1, 0) });
        Prop* sphere = world.get(world.get(world.get(pointOf(world, source, 0)->connectedTo)->owner)->owner);

        // detach disconnects the sphere's only pipe but keeps the sphere, so building can carry on
        // from it.
        apply(world, new RemovePipeData { point = id(world, sphere, 0), detach = true });
        Assert.True(pointOf(world, sphere, 0)->connectedTo.Equals(ConnectionPointHandle.Null));
        Assert.Equal(PropPrototypeId.IntermediatePipeSphere, sphere->prototypeId);
    }

    [Fact]
    public void RemovingABrokenPipePaysAStackOfObtainium()
    {
        var world = new World();
        Prop* brokenPipe = place(world, PropPrototypeId.BrokenPipe, Vector3.zero);
        Prop* source = place(world, PropPrototypeId.SourceAether, new Vector3(5, 0, 0));

        // A prop that is not a broken pipe is ignored: it stays, and nothing is paid.
        apply(world, new RemoveBrokenPipeData { prop = new PropNetworkIdentifier(source) });
        Assert.Equal(PropPrototypeId.SourceAether, source->prototypeId);
        Assert.Equal(0, obtainium(world));

        PropHandle handle = brokenPipe->getHandleToSelf();
        apply(world, new RemoveBrokenPipeData { prop = new PropNetworkIdentifier(brokenPipe) });
        Assert.True(world.tryGet(handle) == null);
        // The payment is one full stack of Obtainium, read from the item prototype's stackMod.
        Assert.Equal(InventoryItemPrototypes.instance[InventoryItemPrototypeId.Obtainium].stackMod, obtainium(world));
    }

    /// <summary>
    /// Builds a point just above the ground at x; the flag ends up in the platform's grounded
    /// field, as the asserts on c and d show.
    /// </summary>
    static PlatformPointNetworkIdentifier at(float x, bool grounded = true) => new PlatformPointNetworkIdentifier(new Vector3(x, 0.1f, 0), grounded);

    /// <summary>
    /// The tests treat a null result as no platform at that point.
    /// </summary>
    static Prop* platformAt(World world, float x) => PlatformLogic.find(world, at(x));

    [Fact]
    public void PlatformChainLinksBothWaysAndDeletingOneUnlinksItsNeighbours()
    {
        var world = new World();
        world.data.inventory.setCount(InventoryItemPrototypeId.Platform, 4);
        // Three segments that share their ends make four platforms, and one item each uses up all
        // four; the ends at 10 and 20 are reused, not placed twice.
        apply(world, new PlacePlatformData { start = at(0), end = at(10) },
            new PlacePlatformData { start = at(10), end = at(20, grounded: false) },
            new PlacePlatformData { start = at(20, grounded: false), end = at(30) });
        Prop* a = platformAt(world, 0), b = platformAt(world, 10), c = platformAt(world, 20), d = platformAt(world, 30);
        Assert.True(a->data.platform.next.Equals(b->getHandleToSelf()) && b->data.platform.previous.Equals(a->getHandleToSelf()));
        Assert.True(b->data.platform.next.Equals(c->getHandleToSelf()) && c->data.platform.previous.Equals(b->getHandleToSelf()));
        Assert.True(c->data.platform.next.Equals(d->getHandleToSelf()) && d->data.platform.previous.Equals(c->getHandleToSelf()));
        Assert.False(c->data.platform.grounded);
        Assert.True(d->data.platform.grounded);
        Assert.Equal(0, world.data.inventory.getCount(InventoryItemPrototypeId.Platform));

        // Deleting b clears a.next and c.previous instead of joining a to c, leaves the link from
        // c to d, and returns b's one item.
        apply(world, new RemovePlatformData { platform = new PropNetworkIdentifier(b) });
        Assert.True(platformAt(world, 10) == null);
        Assert.True(a->data.platform.next.Equals(PropHandle.Null) && c->data.platform.previous.Equals(PropHandle.Null));
        Assert.True(c->data.platform.next.Equals(d->getHandleToSelf()));
        Assert.Equal(1, world.data.inventory.getCount(InventoryItemPrototypeId.Platform));
    }

    [Fact]
    public void SegmentIntoTheMiddleOfAChainLinksOneWayAndUnaffordableOnesAreRefused()
    {
        var world = new World();
        world.data.inventory.setCount(InventoryItemPrototypeId.Platform, 4);
        // Two segments make platforms at 0, 10 and 20, leaving one item.
        apply(world, new PlacePlatformData { start = at(0), end = at(10) },
            new PlacePlatformData { start = at(10), end = at(20) });
        Prop* a = platformAt(world, 0), b = platformAt(world, 10);

        // The first action runs from b back to a, which are already linked the other way, and the
        // asserts below show that it changes no link.
        apply(world, new PlacePlatformData { start = new PlatformPointNetworkIdentifier(b), end = new PlatformPointNetworkIdentifier(a) },
            new PlacePlatformData { start = at(5), end = new PlatformPointNetworkIdentifier(b) });
        Prop* e = platformAt(world, 5);
        Assert.True(e->data.platform.next.Equals(b->getHandleToSelf()) && e->data.platform.nextInMiddle);
        Assert.True(b->data.platform.previous.Equals(a->getHandleToSelf()));
        Assert.True(a->data.platform.previous.Equals(PropHandle.Null));

        // The last item went on e, so this two-platform segment cannot be paid for and nothing is
        // placed.
        apply(world, new PlacePlatformData { start = at(40), end = at(50) });
        Assert.True(platformAt(world, 40) == null);
        Assert.Equal(0, world.data.inventory.getCount(InventoryItemPrototypeId.Platform));
    }
}
