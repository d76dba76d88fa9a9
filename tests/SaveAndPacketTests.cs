/*
 * Round-trips a world through save and load, then checks that the bytes, the inventory and the
 * pipe network state survive.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestWorld;

public unsafe class SaveAndPacketTests
{
    [Fact]
    public void SavedWorldLoadsBackTheSame()
    {
        var world = new World();
        addGoals(world);
        var output = new List<ConnectionPointPrototype> { point(ConnectionPointType.Output, FluidPrototypeId.Aether) };
        var input = new List<ConnectionPointPrototype> { point(ConnectionPointType.Input, FluidPrototypeId.Aether) };
        Prop* source = addProp(world, PropPrototypeId.SourceAether, new Vector3(1, 2, 3), output);
        Prop* consumer = addProp(world, PropPrototypeId.Refinery, new Vector3(4, 5, 6), input);
        NodeLogic.connect(world, pointOf(world, source, 0, 0), pointOf(world, consumer, 0, 0));
        world.data.inventory.setCount(InventoryItemPrototypeId.Obtainium, 42);
        // One update runs before saving so that the consumer's satisfied flag is already part of
        // the saved data.
        world.update();
        byte[] saved = world.save();

        var loaded = new World();
        loaded.load(saved);
        // Saving the loaded world must give the same bytes again.
        Assert.Equal(saved, loaded.save());
        Assert.Equal(42, loaded.data.inventory.getCount(InventoryItemPrototypeId.Obtainium));
        Assert.True(loaded.data.inventory.getSeen(InventoryItemPrototypeId.Obtainium));
        // A handle from the first world resolves in the loaded world to the same prop.
        Prop* loadedConsumer = loaded.get(consumer->getHandleToSelf());
        Assert.Equal(PropPrototypeId.Refinery, loadedConsumer->prototypeId);
        Assert.True(loadedConsumer->position == new Vector3(4, 5, 6));
        Assert.True(loaded.get(loadedConsumer->getNode(0))->satisfied);
    }
}
