/*
 * Builds a graph of nodes whose connection points are linked in pairs, and works out how fluid
 * supply and demand move through it. addNode, removeNode, connect and disconnect change the
 * world's node and connection-point pools and set world.data.dirty. updateIfNeeded does its work
 * only when that flag is set: it recomputes which points are satisfied (carry a fluid) and
 * consuming (have demand) by repeating passes until nothing changes, then rebuilds
 * world.directedConnections. updateBuckets moves each bucket's fill level by one step per call,
 * and marks the world dirty again when a bucket turns empty or non-empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NodeLogic {
    public static unsafe NodeHandle addNode(World world, List<ConnectionPointPrototype> connections) {
        // A node with no points is rejected before anything is allocated.
        if(connections.Count == 0) throw new Exception("empty node is not allowed");
        
        NodeHandle nodeHandle = world.nodes.allocate();
        Node* node = world.get(nodeHandle);
        // Each prototype becomes one pooled connection point, owned by the new node and recording
        // its index there; the checks below run after the point is already allocated and attached.
        for(int i = 0; i < connections.Count; i++) {
            ConnectionPointPrototype prototype = connections[i];
            
            ConnectionPointHandle handle = world.connectionPoints.allocate();
            ConnectionPoint* connection = world.get(handle);
            
            connection->pipeType = prototype.pipeType;
            connection->connectionType = prototype.connectionType;
            connection->setStaticItemType(world, prototype.staticItemType);
            connection->owner = nodeHandle;
            connection->indexInOwner = i;
            
            node->addConnectionPoint(handle);

            // Every point is compared with the first one, so either all points are
            // IntermediateConnection or none are; for example [Intermediate, Input] throws when i
            // is 1.
            if(connections[0].connectionType == ConnectionPointType.IntermediateConnection && prototype.connectionType != ConnectionPointType.IntermediateConnection) {
                throw new Exception("intermediate + non intermediate connections can't be mixed");
            }
            if(connections[0].connectionType != ConnectionPointType.IntermediateConnection && prototype.connectionType == ConnectionPointType.IntermediateConnection) {
                throw new Exception("intermediate + non intermediate connections can't be mixed");
            }

            // A bucket is exactly two points, one BucketInput and one BucketOutput in either
            // order; these checks look only at the type of the first point.
            if(connections[0].connectionType == ConnectionPointType.BucketInput) {
                if(connections.Count != 2 || connections[1].connectionType != ConnectionPointType.BucketOutput) {
                    throw new Exception("buckets must have only one bucket input and one bucket output");
                }
            }
            
            if(connections[0].connectionType == ConnectionPointType.BucketOutput) {
                if(connections.Count != 2 || connections[1].connectionType != ConnectionPointType.BucketInput) {
                    throw new Exception("buckets must have only one bucket input and one bucket output");
                }
            }
            
            // Intermediate points copy their fluid from their partner or sibling points, and
            // bucket outputs emit the node's bucketItem, so a fixed static type is refused for
            // both.
            if(prototype.connectionType == ConnectionPointType.IntermediateConnection && prototype.staticItemType != FluidPrototypeId.None) {
                throw new Exception("intermediate connections are not allowed to have static types");
            }
            if(prototype.connectionType == ConnectionPointType.BucketOutput && prototype.staticItemType != FluidPrototypeId.None) {
                throw new Exception("bucket outputs are not allowed to have static types");
            }
        }
        // Marks the graph as changed so the next updateIfNeeded recomputes it.
        world.data.dirty = true;
        return nodeHandle;
    }

    public static unsafe void removeNode(World world, NodeHandle nodeHandle) {
        Node* node = world.get(nodeHandle);
        // Each point is unlinked from its partner before it is freed, so no surviving point keeps
        // a connectedTo handle to it; the node itself is freed last.
        for(int i = 0; i < node->connectionPointCount; i++) {
            ConnectionPointHandle connection = node->getConnectionPoint(i);
            NodeLogic.disconnect(world, connection);
            world.free(connection);
        }
        world.free(nodeHandle);
        world.data.dirty = true;
    }

    /// <summary>
    /// Links two points in both directions. Both points must still be free, meaning connectedTo
    /// resolves to nothing, and they must share a pipe type.
    /// </summary>
    public static unsafe void connect(World world, ConnectionPointHandle aHandle, ConnectionPointHandle bHandle) {
        ConnectionPoint* a = world.get(aHandle);
        ConnectionPoint* b = world.get(bHandle);
        if(world.tryGet(a->connectedTo) != null) throw new Exception("a is already connected");
        if(world.tryGet(b->connectedTo) != null) throw new Exception("b is already connected");
        SUtil.ReleaseAssert(a->pipeType == b->pipeType, "Trying to connect points with different pipe types");
        a->connectedTo = bHandle;
        b->connectedTo = aHandle;
        world.data.dirty = true;
    }

    public static unsafe void connect(World world, ConnectionPoint* a, ConnectionPoint* b) {
        // Pointer overload that turns both points into handles and uses the handle version.
        connect(world, a->getHandleToSelf(), b->getHandleToSelf());
    }

    public static unsafe void disconnect(World world, ConnectionPointHandle a) {
        disconnect(world, world.tryGet(a));
    }

    public static unsafe void disconnect(World world, ConnectionPoint* a) {
        // Clears the partner's back-link first, if the partner still resolves, then this point's
        // own link; on an unconnected point the call only sets the dirty flag.
        if(world.tryGet(a->connectedTo) != null) {
            world.tryGet(a->connectedTo)->connectedTo = ConnectionPointHandle.Null;
        }
        a->connectedTo = ConnectionPointHandle.Null;
        world.data.dirty = true;
    }

    /// <summary>
    /// Bucket capacity in units; updateBuckets clamps bucketAmount to 0..BUCKET_MAX, and a full
    /// bucket's input stops consuming unless the bucket is draining.
    /// </summary>
    public static int BUCKET_MAX = 6;

    public static unsafe void updateIfNeeded(World world) {
        // Recomputes all flow state from scratch, but only after a change has marked the world
        // dirty. The first loop resets every allocated node and point; the do-while loop then
        // repeats full passes, setting wasDirty each time it raises a flag, and stops after a pass
        // that raises none.
        if(!world.data.dirty) return;
        
        for(int nIndex = 0; nIndex < world.nodes.slabs.size; nIndex++) {
            Node* node = world.nodes.slabs.get(nIndex);
            if(!node->slabHeader.allocated) continue;
            node->satisfied = false;
            node->bucketFilling = false;
            node->bucketDraining = false;
            for(int i = 0; i < node->connectionPointCount; i++) {
                ConnectionPointHandle connectionHandle = node->getConnectionPoint(i);
                ConnectionPoint* connection = world.get(connectionHandle);
                
                connection->currentItemType = FluidPrototypeId.None;
                // Int16.MaxValue stands for not reached; producers set 0 and each hop adds 1.
                connection->distanceFromProducer = Int16.MaxValue;
                connection->satisfied = false;
                connection->consuming = false;
            }
        }

        bool wasDirty;
        do {
            wasDirty = false;
            for(int nIndex = 0; nIndex < world.nodes.slabs.size; nIndex++) {
                Node* node = world.nodes.slabs.get(nIndex);
                if(!node->slabHeader.allocated) continue;
                for(int i = 0; i < node->connectionPointCount; i++) {
                    ConnectionPointHandle connectionHandle = node->getConnectionPoint(i);
                    ConnectionPoint* connection = world.get(connectionHandle);
                    // Supply phase: a point becomes satisfied once fluid can reach it from a
                    // producer.
                    if(!connection->satisfied) {
                        switch(connection->connectionType) {
                            // An Output produces only when PropLogic.outputPointSatisfied accepts
                            // it; it then emits its static item at distance 0.
                            case ConnectionPointType.Output: {
                                bool outputSatisfied = PropLogic.outputPointSatisfied(world, node, connection);
                                if(!outputSatisfied) break;
                                
                                connection->currentItemType = connection->staticItemType;
                                connection->satisfied = true;
                                connection->distanceFromProducer = 0;
                                wasDirty = true;
                                break;
                            }
                            // A bucket output produces only once its node is satisfied, which for
                            // a bucket needs bucketAmount above 0; it emits the stored bucketItem.
                            case ConnectionPointType.BucketOutput: {
                                if(!node->satisfied) break;
                                
                                connection->currentItemType = node->bucketItem;
                                connection->satisfied = true;
                                connection->distanceFromProducer = 0;
                                wasDirty = true;
                                break;
                            }
                            case ConnectionPointType.IntermediateConnection: {
                                // Takes the fluid from a satisfied linked partner; otherwise it
                                // copies from any satisfied point on the same node, so fluid
                                // crosses a junction. Example: a producer Output at 0 gives the
                                // linked point 1, a sibling on the same node 2, and that sibling's
                                // partner 3.
                                if(world.tryGet(connection->connectedTo) != null && world.get(connection->connectedTo)->satisfied) {
                                    connection->currentItemType = world.get(connection->connectedTo)->currentItemType;
                                    connection->satisfied = true;
                                    connection->distanceFromProducer = (short) (world.get(connection->connectedTo)->distanceFromProducer + 1);
                                    wasDirty = true;
                                }
                                else if(!connection->satisfied) {
                                    for(int j = 0; j < node->connectionPointCount; j++) {
                                        ConnectionPointHandle otherHandle = node->getConnectionPoint(j);
                                        ConnectionPoint* other = world.get(otherHandle);
                                        if(other->satisfied) {
                                            connection->currentItemType = other->currentItemType;
                                            connection->satisfied = true;
                                            connection->distanceFromProducer = (short) (other->distanceFromProducer + 1);
                                            wasDirty = true;
                                            break;
                                        }
                                    }
                                }
                                break;
                            }
                            case ConnectionPointType.BucketInput: {
                                if(world.tryGet(connection->connectedTo) == null) break;
                                // A static type of None accepts any fluid; any other static type
                                // must match the partner's current item exactly.
                                if(connection->staticItemType != world.get(connection->connectedTo)->currentItemType && connection->staticItemType != FluidPrototypeId.None) break;
                                if(!world.get(connection->connectedTo)->satisfied) break;
                                
                                connection->currentItemType = world.get(connection->connectedTo)->currentItemType;
                                connection->satisfied = true;
                                connection->distanceFromProducer = (short) (world.get(connection->connectedTo)->distanceFromProducer + 1);
                                wasDirty = true;
                                break;
                            }
                            
                            case ConnectionPointType.Input: {
                                // An Input needs a linked, satisfied partner whose current item
                                // equals its own static type.
                                if(world.tryGet(connection->connectedTo) == null) { 
                                    break;
                                }
                                if(world.get(connection->connectedTo)->currentItemType != connection->staticItemType) { 
                                    break;
                                }
                                if(!world.get(connection->connectedTo)->satisfied) {
                                    break; 
                                }
                                connection->currentItemType = connection->staticItemType;
                                connection->satisfied = true;
                                connection->distanceFromProducer = (short) (world.get(connection->connectedTo)->distanceFromProducer + 1);
                                wasDirty = true;
                                break;
                            }
                        }
                    }
                    
                    // Demand phase: consuming spreads backward, from consumers toward producers.
                    if(!connection->consuming) {
                        switch(connection->connectionType) {
                            case ConnectionPointType.Output: {
                                // An Output consumes only while it is itself satisfied and its
                                // linked partner consumes.
                                if(connection->satisfied && world.tryGet(connection->connectedTo) != null && world.get(connection->connectedTo)->consuming) {
                                    connection->consuming = true;
                                    wasDirty = true;
                                }
                                break;
                            }
                            case ConnectionPointType.Input: {
                                // A satisfied Input consumes only once every Output on its own
                                // node is consuming; on a node with no outputs, a satisfied input
                                // consumes at once. With two outputs, one consuming and one not,
                                // the input waits.
                                if(!connection->satisfied) break;

                                bool hasFreeOutput = false;
                                Node* owner = world.tryGet(connection->owner);
                                for(int j = 0; j < owner->connectionPointCount; j++) {
                                    ConnectionPointHandle otherHandle = owner->getConnectionPoint(j);
                                    ConnectionPoint* other = world.get(otherHandle);
                                    if(other->connectionType != ConnectionPointType.Output) continue;
                                    if(!other->consuming) {
                                        hasFreeOutput = true;
                                        break;
                                    }
                                }
                                if(hasFreeOutput) break;
                                connection->consuming = true;
                                wasDirty = true;
                                break;
                            }
                            case ConnectionPointType.IntermediateConnection: {
                                // An intermediate point consumes if its partner consumes or if any
                                // point on its own node consumes, so demand crosses the junction
                                // in every direction.
                                if(world.tryGet(connection->connectedTo) != null && world.get(connection->connectedTo)->consuming) {
                                    connection->consuming = true;
                                    wasDirty = true;
                                }
                                if(connection->consuming) break;
                                Node* owner = world.tryGet(connection->owner);
                                for(int j = 0; j < owner->connectionPointCount; j++) {
                                    ConnectionPointHandle otherHandle = owner->getConnectionPoint(j);
                                    if(world.get(otherHandle)->consuming) {
                                        connection->consuming = true;
                                        wasDirty = true;
                                        break;
                                    }
                                }
                                break;
                            }
                            case ConnectionPointType.BucketInput: {
                                // Consumes while fed by a satisfied partner, unless the bucket is
                                // full and not draining; for example, bucketAmount 6 with
                                // BUCKET_MAX 6 and no draining blocks it.
                                if(world.tryGet(connection->connectedTo) == null || !world.get(connection->connectedTo)->satisfied || (node->bucketAmount >= BUCKET_MAX && !node->bucketDraining)) {
                                    break;
                                }
                                connection->consuming = true;
                                wasDirty = true;
                                break;
                            }
                            case ConnectionPointType.BucketOutput: {
                                // A bucket output consumes exactly when its linked partner
                                // consumes.
                                if(world.tryGet(connection->connectedTo) != null && world.get(connection->connectedTo)->consuming) {
                                    connection->consuming = true;
                                    wasDirty = true;
                                }
                                break;
                            }
                        }
                    }
                }

                // A satisfied input sets the bucket filling. If the input brings a different
                // fluid, the bucket switches to it: the amount drops to 0 and the node becomes
                // unsatisfied. A consuming output sets the bucket draining.
                if(node->isBucket(world)) {
                    for(int i = 0; i < node->connectionPointCount; i++) {
                        ConnectionPointHandle connectionHandle = node->getConnectionPoint(i);
                        ConnectionPoint* connection = world.get(connectionHandle);
                        if(!node->bucketFilling) {
                            if(connection->connectionType == ConnectionPointType.BucketInput && connection->satisfied) {
                                node->bucketFilling = true;
                                if(node->bucketItem != connection->currentItemType) {
                                    node->bucketItem = connection->currentItemType;
                                    node->bucketAmount = 0;
                                    node->satisfied = false;
                                }
                                wasDirty = true;
                            }
                        }
                        
                        if(!node->bucketDraining) {
                            if(connection->connectionType == ConnectionPointType.BucketOutput && connection->consuming) {
                                node->bucketDraining = true;
                                wasDirty = true;
                            }
                        }
                    }
                }
                        
                // An intermediate node is satisfied when any of its points is; a bucket when it
                // holds anything; any other node when every Input point is satisfied, so a node
                // with no inputs is satisfied at once because allSatisfied stays true.
                if(!node->satisfied) {
                    if(node->isIntermediateNode(world)) {
                        for(int i = 0; i < node->connectionPointCount; i++) {
                            ConnectionPointHandle connectionHandle = node->getConnectionPoint(i);
                            if(world.get(connectionHandle)->satisfied) {
                                node->satisfied = true;
                                wasDirty = true;
                                break;   
                            }        
                        }
                    }
                    else if (node->isBucket(world)) {
                        if(node->bucketAmount > 0) {
                            node->satisfied = true;
                            wasDirty = true;
                        }
                    }
                    else {
                        bool allSatisfied = true;
                        for(int i = 0; i < node->connectionPointCount; i++) {
                            ConnectionPointHandle connectionHandle = node->getConnectionPoint(i);
                            ConnectionPoint* connection = world.get(connectionHandle);
                            if(connection->connectionType != ConnectionPointType.Input) continue;
                            if(!connection->satisfied) {
                                allSatisfied = false;
                                break;
                            }        
                        }
                        if(allSatisfied) {
                            node->satisfied = true;
                            wasDirty = true;
                        }
                    }
                }
            }
        }
        while(wasDirty);
        
        // The pair list is rebuilt only after propagation has settled, then the flag is cleared
        // last.
        recalculateDirectedConnectionList(world);
        
        world.data.dirty = false;
    }

    /// <summary>
    /// Rebuilds the list of linked pairs; each link appears twice, once from each end, because both
    /// ends have connectedTo set.
    /// </summary>
    public static unsafe void recalculateDirectedConnectionList(World world) {
        world.directedConnections.Clear();
        for(int nIndex = 0; nIndex < world.nodes.slabs.size; nIndex++) {
            Node* node = world.nodes.slabs.get(nIndex);
            if(!node->slabHeader.allocated) continue;
            for(int i = 0; i < node->connectionPointCount; i++) {
                ConnectionPointHandle connectionHandle = node->getConnectionPoint(i);
                ConnectionPoint* connection = world.get(connectionHandle);
                if(world.tryGet(connection->connectedTo) != null) {
                    world.directedConnections.Add(new ConnectionPair(world, connectionHandle, connection->connectedTo));
                }
            }
        }
    }

    /// <summary>
    /// Brings propagation up to date, then moves each bucket by one step: +1 if filling, −1 if
    /// draining while satisfied (both together cancel out), clamped to 0..BUCKET_MAX. Only a change
    /// between empty and non-empty marks the world dirty; for example 0→1 lets the bucket become
    /// satisfied on the next update, while 3→4 or reaching BUCKET_MAX does not trigger a recompute
    /// by itself.
    /// </summary>
    public static unsafe void updateBuckets(World world) {
        updateIfNeeded(world); 
        for(int nIndex = 0; nIndex < world.nodes.slabs.size; nIndex++) {
            Node* node = world.nodes.slabs.get(nIndex);
            
            if(!node->slabHeader.allocated) continue;
            if(!node->isBucket(world)) continue;
            
            bool wasEmpty = node->bucketAmount == 0;
            
            if(node->bucketFilling) node->bucketAmount += 1;
            if(node->bucketDraining && node->satisfied) node->bucketAmount -= 1;
            node->bucketAmount = Math.Clamp(node->bucketAmount, 0, BUCKET_MAX);
            
            bool isEmpty = node->bucketAmount == 0;
            if(wasEmpty != isEmpty) {
                world.data.dirty = true;
            }
        }
    }
}
