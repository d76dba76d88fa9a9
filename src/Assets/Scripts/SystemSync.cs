/*
 * Links the World's data to Unity objects. The constructor builds prop, pipe and other-player
 * syncers over one World, and sync runs them in that order each fixed step, telling the first two
 * whether this is the first pass. movePropsFromSceneToSystem, called from initGame, turns every
 * PropBehaviour in the scene into a World prop and copies its editor-set data. It then destroys
 * the scene object, and the prop syncer later recreates the visible props from pooled prefabs.
 */
using System.Net.Http.Headers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;

/// Syncs the ECS with Unity by doing stuff like creating and destroying prefabs to match ECS state.

public class SystemSync
{
    /// <summary>
    /// PropSyncer drops the object of a prop farther than this from the player. Distances are
    /// compared squared, so the limit is 10000.
    /// </summary>
    public const float FADEOUT_DISTANCE = 100;
    /// <summary>
    /// Objects are only created within 90, which is less than the fade-out distance of 100. A prop
    /// at 95 keeps an existing object but gets no new one, so a prop near the edge does not flip
    /// between created and destroyed every step.
    /// </summary>
    public const float FADEIN_DISTANCE = 90;
    /// <summary>
    /// After the first sync, an object created within this distance (squared, 2500) is reset as
    /// newly placed. A prop 60 away is not.
    /// </summary>
    public const float COUNT_AS_NEW_PLACEMENT_DISTANCE = 50;

    /// <summary>
    /// Set only after both prop and pipe syncers have run, so both treat the same first pass as
    /// initial.
    /// </summary>
    public bool initialSyncDone = false;

    public PropSyncer propSyncer;
    public PipeSyncer pipeSyncer;
    public OtherPlayerSyncer otherPlayerSyncer;

    public SystemSync(World world)
    {
        propSyncer = new PropSyncer(world);
        pipeSyncer = new PipeSyncer(world);
        otherPlayerSyncer = new OtherPlayerSyncer(world);
    }

    public void sync()
    {
        propSyncer.sync(!initialSyncDone);
        pipeSyncer.sync(!initialSyncDone);
        otherPlayerSyncer.sync();
        initialSyncDone = true;
    }

    public unsafe void movePropsFromSceneToSystem(World world)
    {
        foreach (var behaviour in UnityEngine.GameObject.FindObjectsOfType<PropBehaviour>())
        {
            var prop = world.get(world.props.allocate());
            prop->prototypeId = behaviour.PropPrototypeId;
            prop->position = behaviour.transform.position;
            prop->eulerRotation = behaviour.transform.eulerAngles;
            // This runs before the switch, whose cases read the prop's nodes and connection points
            // and write its data.
            PropLogic.setupProp(world, prop);

            switch(prop->prototypeId)
            {
                case PropPrototypeId.BrokenPipe:
                    {
                        var junk = behaviour.GetComponent<BrokenPipeBehaviour>();
                        prop->data.junk.meshIndex = junk.meshIndex;
                        break;
                    }
                case PropPrototypeId.TeleportPad:
                    {
                        var pad = behaviour.GetComponent<TeleportPadBehavior>();
                        for (int i = 0; i < prop->nodeCount; ++i)
                        {
                            var node = world.get(prop->getNode(i));
                            for (int j = 0; j < node->connectionPointCount; ++j)
                            {
                                world.get(node->getConnectionPoint(j))->setStaticItemType(world, pad.editorOnly_fluidRequired);
                            }
                        }
                        prop->data.telepad.group = pad.editorOnly_group;
                        break;
                    }

                case PropPrototypeId.PipePassThrough:
                    {
                        // This one isn't here so we'll use the default pipe passthrough code which allows the passthrough to be any colour
                        break;
                    }

                // On each node, point 0 gets the first needed type and point 1 the second, so
                // every node needs at least two points.
                case PropPrototypeId.DoorDoubleTwinInput:
                    {
                        var door = behaviour.GetComponent<DoubleDoorTwinInputBehaviour>();
                        for (int i = 0; i < prop->nodeCount; ++i)
                        {
                            var node = world.get(prop->getNode(i));
                            world.get(node->getConnectionPoint(0))->setStaticItemType(world, door.editorOnly_neededType);
                            world.get(node->getConnectionPoint(1))->setStaticItemType(world, door.editorOnly_secondNeeded);
                        }
                        break;
                    }
                case PropPrototypeId.DoorSingle:
                case PropPrototypeId.DoorDouble:
                case PropPrototypeId.DoorGarage:
                    {
                        var door = behaviour.GetComponent<InputDoorBehaviour>();
                        for (int i = 0; i < prop->nodeCount; ++i)
                        {
                            var node = world.get(prop->getNode(i));
                            for (int j = 0; j < node->connectionPointCount; ++j)
                            {
                                world.get(node->getConnectionPoint(j))->setStaticItemType(world, door.editorOnly_neededType);
                            }
                        }
                        break;
                    }

                // Only node 0 is read, and every point on it gets the fluid type. The SourceSmall
                // and SourceSingle cases set only point 0.
                case PropPrototypeId.SourceMulti:
                    {
                        var source = behaviour.GetComponent<SourceMultiBehaviour>();
                        var node = world.get(prop->getNode(0));
                        for (int i = 0; i < node->connectionPointCount; ++i)
                        {
                            world.get(node->getConnectionPoint(i))->setStaticItemType(world, source.editorOnly_fluidType);
                        }
                        break;
                    }
                case PropPrototypeId.SourceSmall:
                    {
                        var source = behaviour.GetComponent<SourceSmallBehaviour>();
                        var node = world.get(prop->getNode(0));
                        world.get(node->getConnectionPoint(0))->setStaticItemType(world, source.editorOnly_fluidType);
                        break;
                    }
                case PropPrototypeId.SourceSingle:
                    {
                        var source = behaviour.GetComponent<SourceSingleBehaviour>();
                        var node = world.get(prop->getNode(0));
                        world.get(node->getConnectionPoint(0))->setStaticItemType(world, source.editorOnly_fluidType);
                        break;
                    }

                // The stored amount starts full. For example, a rack with a maximum of 5 begins
                // holding 5.
                case PropPrototypeId.ToolRack:
                case PropPrototypeId.OverheadLocker:
                case PropPrototypeId.OxyRack:
                case PropPrototypeId.LootablePanel:
                case PropPrototypeId.CanisterRack:
                    {
                        var loot = behaviour.GetComponent<RefreshableLootBehavior>();
                        prop->data.refreshable.maxAmount = loot.editorOnly_maxAmount;
                        prop->data.refreshable.givenItem = loot.editorOnly_itemGiven;
                        prop->data.refreshable.amountPerPull = loot.editorOnly_amountPerPull;
                        prop->data.refreshable.storedAmount = loot.editorOnly_maxAmount;
                        break;
                    }

                case PropPrototypeId.CollectableGreenSlate:
                case PropPrototypeId.CollectableHackSpike:
                case PropPrototypeId.CollectableOverrideModule:
                case PropPrototypeId.CollectablePowerCell:
                case PropPrototypeId.CollectableStruct:
                case PropPrototypeId.CollectablePlasmaCell:
                case PropPrototypeId.CollectableComponent:
                case PropPrototypeId.CollectableGeneric:
                    {
                        var collectable = behaviour.GetComponent<CollectableItemBehavior>();
                        prop->data.collectable.givenItem = collectable.editorOnly_givenItem;
                        prop->data.collectable.amount = collectable.editorOnly_amount;
                        break;
                    }
                case PropPrototypeId.JunkObject:
                    {
                        var junk = behaviour.GetComponent<JunkObjectBehavior>();
                        prop->data.junk.givenItem = junk.editorOnly_givenItem;
                        prop->data.junk.neededItem = junk.editorOnly_neededItem;
                        prop->data.junk.meshIndex = junk.editorOnly_meshIndex;
                        break;
                    }

                case PropPrototypeId.EndGoalSink:
                    {
                        var sink = behaviour.GetComponent<EndGoalSinkBehaviour>();
                        var node = world.get(prop->getNode(0));
                        world.get(node->getConnectionPoint(0))->setStaticItemType(world, sink.editorOnly_startingInput);
                        break;
                    }
                // Pairs the i-th connection point with the i-th point body, so both must share one
                // order and the body needs at least as many entries as there are points.
                case PropPrototypeId.ResearchNode:
                    {
                        var researchNode = behaviour.GetComponent<ResearchNodeBehaviour>();
                        prop->data.researchNode.researchId = researchNode.editorOnly_startingResearchId;
                        var body = behaviour.GetComponent<NodeBody>();
                        var node = world.get(prop->getNode(0));
                        for (int i = 0; i < node->connectionPointCount; ++i)
                        {
                            var cp = world.get(node->getConnectionPoint(i));
                            var pointBody = body.myConnectionPointBodies[i];
                            cp->setStaticItemType(world, pointBody.editorOnly_fluidType);
                            cp->connectionType = pointBody.editorOnly_connectionPointType;
                        }
                        break;
                    }

                // These need no data beyond what setupProp gives them. Unlisted prototypes end the
                // same way, because there is no default case.
                case PropPrototypeId.VendingMachine:
                case PropPrototypeId.DoorSingleItem:
                case PropPrototypeId.Platform:
                case PropPrototypeId.DoorMaint:
                case PropPrototypeId.DoorGarageItem:
                case PropPrototypeId.DoorHatch:
                case PropPrototypeId.PlaceableLamp:
                case PropPrototypeId.BoxCrate:
                case PropPrototypeId.Locker:
                case PropPrototypeId.MachineMaker:
                case PropPrototypeId.Consolidator:
                    break;
            }
            // Destroyed after the copy, so the scene object does not stay beside the pooled one
            // that the prop syncer creates.
            UnityEngine.GameObject.Destroy(behaviour.gameObject);
        }
    }
}
