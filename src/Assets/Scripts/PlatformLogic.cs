using UnityEngine;

/// The platform tool's actions on the world (InputActionManager hands them on here). A segment joins two Platform
/// props: the first's `next` is the second, whose `previous` is the first unless it has one already (then the first's
/// `nextInMiddle` says the segment ends in the middle of a chain). Each new Platform prop takes one Platform item from
/// the inventory; deleting one gives it back.
public static unsafe class PlatformLogic
{
    // the platform at this end: the prop named, or the one standing at the position (an earlier segment's end)
    public static Prop* find(World world, PlatformPointNetworkIdentifier point)
    {
        if (point.isInvalid())
        {
            return null;
        }
        if (point.isPlatform)
        {
            return point.u.platform.tryGet(world);
        }
        // This is a linear scan, and the first match wins. Unity's Vector3 == treats very close
        // positions as equal.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated && prop->prototypeId == PropPrototypeId.Platform && prop->position == (Vector3)point.u.position)
            {
                return prop;
            }
        }
        return null;
    }

    static bool hasNext(World world, Prop* platform) => world.tryGet(platform->data.platform.next, PropPrototypeId.Platform) != null;

    // whether a segment can join the two (null: a platform still to be made)
    public static bool canJoin(World world, Prop* a, Prop* b)
    {
        // A platform still to be made has no links, so it can join anything.
        if (a == null || b == null)
        {
            return true;
        }
        // The two must differ, must not already be joined in either direction, and at least one
        // must have a free next.
        return a != b && !a->data.platform.next.Equals(b->getHandleToSelf()) && !b->data.platform.next.Equals(a->getHandleToSelf())
            && (!hasNext(world, a) || !hasNext(world, b));
    }

    // the Platform items a segment takes: one for each end that is not a platform yet
    public static int cost(World world, PlacePlatformData data)
    {
        // Two new ends cost 2, one new end costs 1, and joining two existing platforms costs 0.
        return (find(world, data.start) == null ? 1 : 0) + (find(world, data.end) == null ? 1 : 0);
    }

    public static void place(World world, PlacePlatformData data)
    {
        Prop* a = find(world, data.start);
        Prop* b = find(world, data.end);
        // The cost is worked out before anything is made, while find still sees only the existing
        // platforms.
        int cost = PlatformLogic.cost(world, data);
        if (data.start.isInvalid() || data.end.isInvalid() || (data.start.isPlatform && a == null) || (data.end.isPlatform && b == null)
            || data.start.getPosition(world) == data.end.getPosition(world) || !canJoin(world, a, b)
            || cost > world.data.inventory.getCount(InventoryItemPrototypeId.Platform))
        {
            return;
        }
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Platform, -cost);
        // the handles first: making a platform may grow the props slab and move a and b
        PropHandle aHandle = a != null ? a->getHandleToSelf() : PropHandle.Null;
        PropHandle bHandle = b != null ? b->getHandleToSelf() : PropHandle.Null;
        if (a == null)
        {
            aHandle = make(world, data.start);
        }
        if (b == null)
        {
            bHandle = make(world, data.end);
        }
        a = world.get(aHandle);
        b = world.get(bHandle);
        // If a's next is taken, the ends swap so the segment hangs off b. canJoin ensured at least
        // one next is free.
        if (hasNext(world, a))
        {
            a = b;
            b = world.get(aHandle);
        }
        a->data.platform.next = b->getHandleToSelf();
        // b keeps an existing previous. a instead marks that its segment ends in the middle of a
        // chain.
        if (world.tryGet(b->data.platform.previous, PropPrototypeId.Platform) == null)
        {
            b->data.platform.previous = a->getHandleToSelf();
        }
        else
        {
            a->data.platform.nextInMiddle = true;
        }
    }

    static PropHandle make(World world, PlatformPointNetworkIdentifier point)
    {
        PropHandle handle = world.props.allocate();
        Prop* prop = world.get(handle);
        prop->prototypeId = PropPrototypeId.Platform;
        prop->position = point.u.position;
        PropLogic.setupProp(world, prop);
        prop->data.platform.grounded = point.grounded;
        return handle;
    }

    // unlinks its neighbours and gives its Platform item back
    public static void remove(World world, RemovePlatformData data)
    {
        Prop* platform = data.platform.tryGet(world);
        if (platform == null || platform->prototypeId != PropPrototypeId.Platform)
        {
            return;
        }
        PropHandle handle = platform->getHandleToSelf();
        // Clears every link to this platform so no handle points to the removed prop. nextInMiddle
        // goes with next.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated || prop->prototypeId != PropPrototypeId.Platform)
            {
                continue;
            }
            if (prop->data.platform.next.Equals(handle))
            {
                prop->data.platform.next = PropHandle.Null;
                prop->data.platform.nextInMiddle = false;
            }
            if (prop->data.platform.previous.Equals(handle))
            {
                prop->data.platform.previous = PropHandle.Null;
            }
        }
        InputActionManager.removeProp(world, platform);
        // Gives back the one Platform item this prop took.
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Platform, 1);
    }
}
