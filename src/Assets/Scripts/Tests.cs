using UnityEngine;

/// Run with "-- run_tests": the in-game self tests, after SystemInit.init() has loaded the prototypes.
public static class Tests
{
    public static unsafe void testsMain(string[] args)
    {
        // a source feeding a consumer through a connection satisfies it
        var world = new World();
        // Only the handle outlives the next addProp call, because the source pointer is not used
        // again until it has been fetched afresh.
        PropHandle sourceHandle = addProp(world, PropPrototypeId.SourceAether, new Vector3(0, 0, 0))->getHandleToSelf();
        Prop* refinery = addProp(world, PropPrototypeId.Refinery, new Vector3(4, 0, 0));
        Prop* source = world.get(sourceHandle); // allocating the refinery may have moved the props
        NodeLogic.updateIfNeeded(world);
        SUtil.ReleaseAssert(!world.get(refinery->getNode(0))->satisfied, "refinery satisfied without input");
        NodeLogic.connect(world, world.get(source->getNode(0))->getConnectionPoint(0), world.get(refinery->getNode(0))->getConnectionPoint(0));
        NodeLogic.updateIfNeeded(world);
        SUtil.ReleaseAssert(world.get(refinery->getNode(0))->satisfied, "connected refinery not satisfied");
        Debug.Log("run_tests: source feeds consumer ok");

        // a save then load keeps the world
        world.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 7);
        // Round trip: the loaded world is saved again and must match these bytes exactly, so no
        // state may be dropped or reordered on load.
        byte[] saved = world.save();
        var loaded = new World();
        loaded.load(saved);
        SUtil.ReleaseAssert(System.Linq.Enumerable.SequenceEqual(loaded.save(), saved), "save then load differs");
        SUtil.ReleaseAssert(loaded.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) == 7, "inventory lost");
        // The node handle from the first world is looked up in the loaded one, so load has to keep
        // the slab positions.
        SUtil.ReleaseAssert(loaded.get(refinery->getNode(0))->satisfied, "connection lost");
        Debug.Log("run_tests: save and load ok");
    }

    /// <summary>
    /// The returned pointer is valid only until the next allocation in world.props.
    /// </summary>
    static unsafe Prop* addProp(World world, PropPrototypeId id, Vector3 position)
    {
        Prop* prop = world.get(world.props.allocate());
        prop->prototypeId = id;
        prop->position = position;
        PropLogic.setupProp(world, prop);
        return prop;
    }
}
