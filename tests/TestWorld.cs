using System.Collections.Generic;
using UnityEngine;

// Builds worlds for the tests through the game's own allocators and NodeLogic.addNode.
public static unsafe class TestWorld
{
    public static ConnectionPointPrototype point(ConnectionPointType type, FluidPrototypeId fluid = FluidPrototypeId.None)
    {
        return new ConnectionPointPrototype { pipeType = PipeType.Standard, connectionType = type, staticItemType = fluid };
    }

    /// <summary>
    /// Each list becomes one node, at its position in the arguments. setupProp is not called, so no
    /// prototypes are needed.
    /// </summary>
    public static Prop* addProp(World world, PropPrototypeId id, Vector3 position, params List<ConnectionPointPrototype>[] nodes)
    {
        PropHandle handle = world.props.allocate();
        Prop* prop = world.get(handle);
        prop->prototypeId = id;
        prop->position = position;
        for (int i = 0; i < nodes.Length; i++)
        {
            NodeHandle nodeHandle = NodeLogic.addNode(world, nodes[i]);
            // Owner and index are set, so a node can be traced back to its prop.
            world.get(nodeHandle)->owner = handle;
            world.get(nodeHandle)->indexInOwner = i;
            prop->addNode(nodeHandle);
        }
        return prop;
    }

    public static ConnectionPointHandle pointOf(World world, Prop* prop, int node, int index)
    {
        return world.get(prop->getNode(node))->getConnectionPoint(index);
    }

    // the goal props that the world's update expects whenever it runs
    public static void addGoals(World world)
    {
        addProp(world, PropPrototypeId.LifeSupport, new Vector3(100, 0, 0));
        addProp(world, PropPrototypeId.SubstrateMaker, new Vector3(-100, 0, 0));
    }

    // a SystemHolder on a GameObject, as the program has it, holding this world (PropHandle compares through it)
    public static SystemHolder holder(World world)
    {
        var gameObject = new GameObject("SystemHolder");
        // The object is inactive when the component is added, so Unity does not run
        // SystemHolder.Awake and load the prefabs.
        gameObject.SetActive(false);
        SystemHolder holder = gameObject.AddComponent<SystemHolder>();
        // Replaces any holder a previous test set.
        SystemHolder.instance = holder;
        holder.world = world;
        return holder;
    }
}
