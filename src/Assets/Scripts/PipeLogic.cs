using UnityEngine;

/// The pipe tool's actions on the world (InputActionManager hands them on here). A pipe costs one Obtainium per metre
/// of its length, rounded up (the length that PipeBase.CurrentPipeLength gives), and removing it refunds that.
public static unsafe class PipeLogic
{
    // the longest pipe the world accepts: the pipe tool's default reach (PipeInteraction.maxPipeLength)
    public const float maxPipeLength = 20f;

    /// <summary>
    /// Rounds up: 3.2 m costs 4, 3.0 m costs 3, and 0 costs 0.
    /// </summary>
    public static int cost(float length) => (int)System.MathF.Ceiling(length);

    // why a pipe from a to b (b null: to a new sphere) ending at end can't be built, or null when it can
    public static string refusal(World world, ConnectionPoint* a, ConnectionPoint* b, Vector3 end, float maxLength, bool noCost)
    {
        // a is checked for null first, because every later check reads it. a == b would join a
        // point to itself.
        if (a == null || a == b || world.tryGet(a->connectedTo) != null || (b != null && world.tryGet(b->connectedTo) != null))
        {
            return "Already connected";
        }
        if (b != null && b->pipeType != a->pipeType)
        {
            return "Pipe types differ";
        }
        // The length runs to end, not to b. connect passes b's position as end.
        float length = Vector3.Distance(a->getPosition(world), end);
        if (length > maxLength)
        {
            return "Too long";
        }
        if (!noCost && cost(length) > world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium))
        {
            return "Can't afford";
        }
        return null;
    }

    static void pay(World world, ConnectionPoint* a, Vector3 end, bool noCost)
    {
        if (!noCost)
        {
            // This is the same distance and rounding as refusal, so the charge equals the cost
            // that was checked.
            world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, -cost(Vector3.Distance(a->getPosition(world), end)));
        }
    }

    public static void connect(World world, ConnectPipeData data)
    {
        ConnectionPoint* a = data.a.tryGet(world);
        ConnectionPoint* b = data.b.tryGet(world);
        // connect needs an existing b. A pipe to open space goes through placeSphere instead.
        if (b == null || refusal(world, a, b, b->getPosition(world), maxPipeLength, data.noCost) != null)
        {
            return;
        }
        pay(world, a, b->getPosition(world), data.noCost);
        NodeLogic.connect(world, a, b);
    }

    // a sphere of the pipe's type, connected by its first point; its second point is free to build on
    public static void placeSphere(World world, PlacePipeSphereData data)
    {
        ConnectionPoint* a = data.from.tryGet(world);
        if (refusal(world, a, null, data.position, maxPipeLength, data.noCost) != null)
        {
            return;
        }
        pay(world, a, data.position, data.noCost);
        // The handle and type of a are kept rather than a itself. Allocating and setting up the
        // sphere adds to the slabs, which may move a.
        ConnectionPointHandle from = a->getHandleToSelf();
        PipeType pipeType = a->pipeType;
        Prop* sphere = world.get(world.props.allocate());
        sphere->prototypeId = PropPrototypeId.IntermediatePipeSphere;
        sphere->position = data.position;
        PropLogic.setupProp(world, sphere);
        Node* node = world.get(sphere->getNode(0));
        // Every point of the sphere takes the pipe's type, so a pipe from its second point passes
        // the type check.
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            world.get(node->getConnectionPoint(i))->pipeType = pipeType;
        }
        NodeLogic.connect(world, from, node->getConnectionPoint(0));
    }

    // refunds the pipe; a sphere left with no pipe goes too, unless the tool goes on building from it
    public static void remove(World world, RemovePipeData data)
    {
        ConnectionPoint* a = data.point.tryGet(world);
        if (a == null || world.tryGet(a->connectedTo) == null)
        {
            return;
        }
        ConnectionPoint* b = world.get(a->connectedTo);
        // The refund is taken before disconnecting, while connectedTo still leads to b. It matches
        // the cost paid if neither end has moved.
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, cost(Vector3.Distance(a->getPosition(world), b->getPosition(world))));
        // With detach, a's node is left out, so the sphere the tool is building from stays.
        NodeHandle[] ends = { data.detach ? NodeHandle.Null : a->owner, b->owner };
        NodeLogic.disconnect(world, a);
        foreach (NodeHandle end in ends)
        {
            Node* node = world.tryGet(end);
            if (node == null)
            {
                continue;
            }
            Prop* prop = world.get(node->owner);
            // Only an IntermediatePipeSphere with every point free is removed. Other props stay
            // even when unconnected.
            bool unused = prop->prototypeId == PropPrototypeId.IntermediatePipeSphere;
            for (int i = 0; i < node->connectionPointCount; i++)
            {
                unused &= world.tryGet(world.get(node->getConnectionPoint(i))->connectedTo) == null;
            }
            if (unused)
            {
                InputActionManager.removeProp(world, prop);
            }
        }
    }

    // a broken pipe pays one stack of Obtainium, as collectables and the recycler pay theirs
    public static void removeBrokenPipe(World world, RemoveBrokenPipeData data)
    {
        Prop* prop = data.prop.tryGet(world);
        if (prop == null || prop->prototypeId != PropPrototypeId.BrokenPipe)
        {
            return;
        }
        InputActionManager.removeProp(world, prop);
        // Pays one stackMod of Obtainium.
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, InventoryItemPrototypes.instance[InventoryItemPrototypeId.Obtainium].stackMod);
    }
}
