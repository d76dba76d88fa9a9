/*
 * Checks NodeLogic's fluid network rules on worlds built by TestWorld.addProp, with each node's
 * point prototypes written inline. Each test links points with connect or disconnect, then calls
 * updateIfNeeded, or updateBuckets for stored fluid, before it reads satisfied, consuming,
 * currentItemType or the bucket fields. Those flags are asserted only after an update has run, so
 * the order of calls in each test matters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestWorld;

public unsafe class NodeLogicTests
{
    /// <summary>
    /// Wraps the given points into one node's prototype list, keeping their order, which gives the
    /// point indices that pointOf uses below.
    /// </summary>
    static List<ConnectionPointPrototype> node(params ConnectionPointPrototype[] points) => new List<ConnectionPointPrototype>(points);

    [Fact]
    public void ConnectedOutputSatisfiesConsumerAndDisconnectUndoesIt()
    {
        var world = new World();
        Prop* source = addProp(world, PropPrototypeId.SourceAether, Vector3.zero, node(point(ConnectionPointType.Output, FluidPrototypeId.Aether)));
        Prop* consumer = addProp(world, PropPrototypeId.Refinery, Vector3.one, node(point(ConnectionPointType.Input, FluidPrototypeId.Aether)));
        // With nothing connected, an update leaves the consumer unsatisfied, which sets the
        // baseline for the connect below.
        NodeLogic.updateIfNeeded(world);
        Assert.False(world.get(consumer->getNode(0))->satisfied);

        NodeLogic.connect(world, pointOf(world, source, 0, 0), pointOf(world, consumer, 0, 0));
        NodeLogic.updateIfNeeded(world);
        Assert.True(world.get(consumer->getNode(0))->satisfied);
        // The source's own output point is flagged as consuming once a consumer draws from it.
        Assert.True(world.get(pointOf(world, source, 0, 0))->consuming);

        // Only the consumer's end is passed to break the pipe; the source end is never named.
        NodeLogic.disconnect(world, pointOf(world, consumer, 0, 0));
        NodeLogic.updateIfNeeded(world);
        Assert.False(world.get(consumer->getNode(0))->satisfied);
    }

    [Fact]
    public void WrongFluidDoesNotSatisfy()
    {
        var world = new World();
        Prop* source = addProp(world, PropPrototypeId.SourceSpark, Vector3.zero, node(point(ConnectionPointType.Output, FluidPrototypeId.Spark)));
        Prop* consumer = addProp(world, PropPrototypeId.Refinery, Vector3.one, node(point(ConnectionPointType.Input, FluidPrototypeId.Aether)));
        // The pipe joins a Spark output to an Aether input, and the update must still leave the
        // input unsatisfied.
        NodeLogic.connect(world, pointOf(world, source, 0, 0), pointOf(world, consumer, 0, 0));
        NodeLogic.updateIfNeeded(world);
        Assert.False(world.get(consumer->getNode(0))->satisfied);
    }

    [Fact]
    public void IntermediateNodePassesTheFluidOn()
    {
        var world = new World();
        Prop* source = addProp(world, PropPrototypeId.SourceAether, Vector3.zero, node(point(ConnectionPointType.Output, FluidPrototypeId.Aether)));
        // The sphere's two IntermediateConnection points carry no fixed fluid
        // (FluidPrototypeId.None), so what arrives at one is reported on the other.
        Prop* sphere = addProp(world, PropPrototypeId.IntermediatePipeSphere, Vector3.one, node(point(ConnectionPointType.IntermediateConnection), point(ConnectionPointType.IntermediateConnection)));
        Prop* consumer = addProp(world, PropPrototypeId.Refinery, Vector3.one * 2, node(point(ConnectionPointType.Input, FluidPrototypeId.Aether)));
        NodeLogic.connect(world, pointOf(world, source, 0, 0), pointOf(world, sphere, 0, 0));
        NodeLogic.connect(world, pointOf(world, sphere, 0, 1), pointOf(world, consumer, 0, 0));
        NodeLogic.updateIfNeeded(world);
        Assert.True(world.get(consumer->getNode(0))->satisfied);
        // The sphere's outgoing point takes on the source's fluid as its current item.
        Assert.Equal(FluidPrototypeId.Aether, world.get(pointOf(world, sphere, 0, 1))->currentItemType);
    }

    [Fact]
    public void BucketFillsFromItsInputAndDrainsIntoAConsumer()
    {
        var world = new World();
        Prop* source = addProp(world, PropPrototypeId.SourceAether, Vector3.zero, node(point(ConnectionPointType.Output, FluidPrototypeId.Aether)));
        // This is the same sphere prototype, but a BucketInput and BucketOutput pair makes the
        // node store fluid in bucketAmount and bucketItem.
        Prop* bucket = addProp(world, PropPrototypeId.IntermediatePipeSphere, Vector3.one, node(point(ConnectionPointType.BucketInput), point(ConnectionPointType.BucketOutput)));
        Prop* consumer = addProp(world, PropPrototypeId.Refinery, Vector3.one * 2, node(point(ConnectionPointType.Input, FluidPrototypeId.Aether)));
        NodeLogic.connect(world, pointOf(world, source, 0, 0), pointOf(world, bucket, 0, 0));
        // Buckets change only through updateBuckets, and ten calls are enough to take an empty one
        // to BUCKET_MAX.
        for (int i = 0; i < 10; i++)
            NodeLogic.updateBuckets(world);
        Node* bucketNode = world.get(bucket->getNode(0));
        Assert.Equal(NodeLogic.BUCKET_MAX, bucketNode->bucketAmount);
        Assert.Equal(FluidPrototypeId.Aether, bucketNode->bucketItem);

        // The input is cut before the output is linked, so the draining below runs with no refill.
        NodeLogic.disconnect(world, pointOf(world, bucket, 0, 0));
        NodeLogic.connect(world, pointOf(world, bucket, 0, 1), pointOf(world, consumer, 0, 0));
        // One bucket step comes before the network update, and the filled bucket alone must
        // satisfy the consumer.
        NodeLogic.updateBuckets(world);
        NodeLogic.updateIfNeeded(world);
        Assert.True(world.get(consumer->getNode(0))->satisfied);
        // Ten more steps empty the bucket, and once bucketAmount is 0 the next update takes away
        // the consumer's supply.
        for (int i = 0; i < 10; i++)
            NodeLogic.updateBuckets(world);
        NodeLogic.updateIfNeeded(world);
        Assert.Equal(0, bucketNode->bucketAmount);
        Assert.False(world.get(consumer->getNode(0))->satisfied);
    }

    [Fact]
    public void AddNodeRefusesMixedIntermediateConnections()
    {
        var world = new World();
        // addNode throws when an IntermediateConnection shares a node with any other point type,
        // whichever of the two comes first.
        Assert.Throws<Exception>(() => NodeLogic.addNode(world, node(point(ConnectionPointType.IntermediateConnection), point(ConnectionPointType.Input, FluidPrototypeId.Aether))));
        Assert.Throws<Exception>(() => NodeLogic.addNode(world, node(point(ConnectionPointType.Output, FluidPrototypeId.Aether), point(ConnectionPointType.IntermediateConnection))));
    }
}
