/*
 * Builds the table of prop prototypes, one per PropPrototypeId, and a helper that fills tooltips
 * from it. The constructor runs a fluent Builder for each id: item, name and description set
 * fields, and upgrade() opens a slot group that its own build() closes. The final build() loads
 * the prefab at PropPrefabs/<id>, copies its node and connection point layout, and checks its
 * ItemSockets against the declared slots. Each result is stored at its id's index, with asserts
 * against duplicates and against any defined nonzero id being left out.
 * InventoryItemPrototypes.instance must already be populated, since build writes each prop's id
 * back into its item prototype.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class PropPrototypes
{
    /// <summary>
    /// Shared table used by callers of the indexer and by the tooltip helper; the constructor does
    /// not assign it.
    /// </summary>
    public static PropPrototypes instance;

    public PropPrototype[] prototypes { get; private set; }

    /// <summary>
    /// Indexes by the id's byte value; id 0 and any undefined values below the largest id hold
    /// null.
    /// </summary>
    public PropPrototype this[PropPrototypeId id]
    {
        get => this.prototypes[(byte)id];
    }

    public PropPrototypes()
    {
        // Entry order does not matter, because each result lands in its own id's slot. In a chain,
        // the slot() calls between upgrade() and the inner build() form one group, so the
        // Overclocker entry gets a PowerCell slot in group 0 and a PlasmaCell slot in group 1.
        PropPrototype[] all = new PropPrototype[]
        {
            new Builder(PropPrototypeId.IntermediatePipeSphere).build(),
            new Builder(PropPrototypeId.Recycler).name("Recycler").item(InventoryItemPrototypeId.Recycler, 50).description("Slowly converts Scrap into Obtainium.").upgrade().slot(InventoryItemPrototypeId.PowerCell).build().build(),
            new Builder(PropPrototypeId.Congealer).name("Congealer").item(InventoryItemPrototypeId.Congealer, 100).build(),
            new Builder(PropPrototypeId.Loom).name("Loom").item(InventoryItemPrototypeId.Loom, 100).build(),
            new Builder(PropPrototypeId.BioVat).name("Bio Vat").item(InventoryItemPrototypeId.BioVat, 100).build(),
            new Builder(PropPrototypeId.Cauldron).name("Cauldron").item(InventoryItemPrototypeId.Cauldron, 100).build(),
            new Builder(PropPrototypeId.Refinery).name("Refinery").item(InventoryItemPrototypeId.Refinery, 100).build(),
            new Builder(PropPrototypeId.Reducer).name("Reducer").item(InventoryItemPrototypeId.Reducer, 100).build(),
            new Builder(PropPrototypeId.NanitePress).item(InventoryItemPrototypeId.NanitePress, 100).name("Nanite Press").build(),
            new Builder(PropPrototypeId.SourceSpark).build(),
            new Builder(PropPrototypeId.SourceFlux).build(),
            new Builder(PropPrototypeId.SourceMatter).build(),
            new Builder(PropPrototypeId.SourceAether).build(),
            new Builder(PropPrototypeId.TeleportPad).name("Teleport Pad").build(),
            new Builder(PropPrototypeId.DoorSingle).build(),
            new Builder(PropPrototypeId.DoorDouble).build(),
            new Builder(PropPrototypeId.DoorDoubleTwinInput).build(),
            new Builder(PropPrototypeId.DoorGarage).build(),
            new Builder(PropPrototypeId.BrokenPipe).build(),
            new Builder(PropPrototypeId.PipePuzzle).build(),
            new Builder(PropPrototypeId.EndGoalSink).name("Overclocker").description("Increases the speed of the nearest ship system.").item(InventoryItemPrototypeId.EndGoalSink, 20).upgrade().slot(InventoryItemPrototypeId.PowerCell).build().upgrade().slot(InventoryItemPrototypeId.PlasmaCell).build().build(),
            new Builder(PropPrototypeId.PipePassThrough).build(),
            new Builder(PropPrototypeId.Platform).build(),
            new Builder(PropPrototypeId.VendingMachine).item(InventoryItemPrototypeId.VendingMachine, 100).name("Vending Machine").description("Can turn Obtainium into many useful items. New recipes are unlocked by connecting Research Nodes.").build(),
            new Builder(PropPrototypeId.MachineMaker).name("Machine Maker").description("Creates new machines. Works slowly but can be sped up using nearby Overclockers.").build(),
            new Builder(PropPrototypeId.ToolRack).name("Tool Rack").description("A handheld tool that can be refined into Obtainium. The ship will replace it over time.").build(),
            new Builder(PropPrototypeId.CanisterRack).name("Canister Rack").description("Canisters be refined into large amounts of Obtainium. The ship will replace them over time.").build(),
            new Builder(PropPrototypeId.OverheadLocker).name("Overhead Locker").description("Contains equipment that can be refined into Obtainium. The ship will replace it over time.").upgrade().slot(InventoryItemPrototypeId.None).build().build(),
            new Builder(PropPrototypeId.OxyRack).name("Atmo Station").description("The canister can be refined into Obtainium. The ship will replace it over time. ").build(),
            new Builder(PropPrototypeId.LootablePanel).name("Maintenance Panel").description("The tools inside but can be refined into Obtainium. The ship will replace them over time.").upgrade().slot(InventoryItemPrototypeId.None).build().build(),
            new Builder(PropPrototypeId.DoorSingleItem).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.DoorGarageItem).upgrade().slot(InventoryItemPrototypeId.OverrideModule).build().build(),
            new Builder(PropPrototypeId.DoorMaint).upgrade().slot(InventoryItemPrototypeId.OverrideModule).build().build(),
            new Builder(PropPrototypeId.BoxCrate).upgrade().slot(InventoryItemPrototypeId.None).build().build(),
            new Builder(PropPrototypeId.Locker).upgrade().slot(InventoryItemPrototypeId.None).build().build(),
            new Builder(PropPrototypeId.DoorHatch).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.SourceMulti).upgrade().slot(InventoryItemPrototypeId.PowerCell).build().upgrade().slot(InventoryItemPrototypeId.PowerCell).build().build(),
            new Builder(PropPrototypeId.SourceSmall).build(),
            new Builder(PropPrototypeId.SourceSingle).build(),
            new Builder(PropPrototypeId.CollectableGreenSlate).build(),
            new Builder(PropPrototypeId.CollectablePowerCell).build(),
            new Builder(PropPrototypeId.CollectableGeneric).build(),
            new Builder(PropPrototypeId.CollectableOverrideModule).build(),
            new Builder(PropPrototypeId.CollectableHackSpike).build(),
            new Builder(PropPrototypeId.CollectableComponent).build(),
            new Builder(PropPrototypeId.CollectableStruct).build(),
            new Builder(PropPrototypeId.CollectablePlasmaCell).build(),
            new Builder(PropPrototypeId.JunkObject).build(),
            new Builder(PropPrototypeId.PlaceableLamp).name("Lamp").item(InventoryItemPrototypeId.LightUnit, 10).build(),
            new Builder(PropPrototypeId.SubstrateMaker).name("Substrate Maker").build(),
            new Builder(PropPrototypeId.LifeSupport).name("Life Support").build(),
            new Builder(PropPrototypeId.ResearchNode).name("Research Node").upgrade().slot(InventoryItemPrototypeId.Substrate).build().build(),
            new Builder(PropPrototypeId.Consolidator).name("Consolidator").description("Turns FixFoam into Scrap.").item(InventoryItemPrototypeId.Consolidator, 100).upgrade().slot(InventoryItemPrototypeId.PowerCell).build().build(),
        };

        // The array is sized by the largest enum value rather than by the number of values, so
        // gaps in the numbering become null entries; if the largest value were 54, the array would
        // have 55 slots.
        int max = Enum.GetValues(typeof(PropPrototypeId)).Cast<PropPrototypeId>().Select(x => (int)x).Max();
        this.prototypes = new PropPrototype[max + 1];
        foreach (var prototype in all)
        {
            // A second builder for the same id fails here instead of replacing the first.
            SUtil.ReleaseAssert(this.prototypes[(byte)prototype.id] == null);
            this.prototypes[(byte)prototype.id] = prototype;
        }
        for (byte i = 0; i <= max; i++)
        {
            // Id 0 is exempt, so it may stay null; every other defined id must have been built
            // above.
            if (Enum.IsDefined(typeof(PropPrototypeId), i) && i != 0)
                SUtil.ReleaseAssert(this.prototypes[i] != null);
        }
    }

    /// <summary>
    /// Accumulates one PropPrototype; nextSlateGroup is the group number the next upgrade() will
    /// use, starting at 0.
    /// </summary>
    private class Builder
    {
        public int nextSlateGroup;
        public PropPrototype prototype = new PropPrototype();

        public Builder(PropPrototypeId id)
        {
            this.prototype.id = id;
            // None marks a prop with no placing item; build uses it to skip the back-link and to
            // choose a fallback name.
            this.prototype.itemId = InventoryItemPrototypeId.None;
        }

        public Builder item(InventoryItemPrototypeId itemId, int craftCost)
        {
            this.prototype.itemId = itemId;
            this.prototype.craftCost = craftCost;
            return this;
        }

        public Builder name(string name)
        {
            this.prototype.name = name;
            return this;
        }

        public Builder description(string description)
        {
            this.prototype.description = description;
            return this;
        }

        /// <summary>
        /// Returns a group builder bound to this builder; slots added through it share the current
        /// nextSlateGroup until that group's build() is called.
        /// </summary>
        public UpgradeSlotGroupBuilder upgrade() => new UpgradeSlotGroupBuilder(this);

        public PropPrototype build()
        {
            // Back-links the item to this prop, so the item prototype must already exist in
            // InventoryItemPrototypes.instance.
            if (this.prototype.itemId != InventoryItemPrototypeId.None)
                InventoryItemPrototypes.instance[this.prototype.itemId].placedBuildingId = this.prototype.id;
            // A prop with no item and no name() call ends up named after
            // InventoryItemPrototypeId.None.
            if (this.prototype.name == null)
                this.prototype.name = this.prototype.itemId.ToString();

            // load prefab
            string path = $"PropPrefabs/{this.prototype.id.ToString()}";
            // For example, PropPrototypeId.Loom loads the GameObject at PropPrefabs/Loom from a
            // Resources folder.
            var prefab = Resources.Load<GameObject>(path);
            SUtil.ReleaseAssert(prefab != null, $"couldn't find {path}");
            this.prototype.prefab = prefab.GetComponent<PropBehaviour>();
            // The bool cast uses Unity's object test, which is false for a missing component.
            SUtil.ReleaseAssert((bool)this.prototype.prefab, $"PropPrefabs/{this.prototype.id.ToString()} is missing PropBehaviour");
            SUtil.ReleaseAssert(this.prototype.prefab.PropPrototypeId == this.prototype.id, $"PropPrefabs/{this.prototype.id.ToString()} has incorrect PropPrototypeId");
            // Prop keeps its node handles in a fixed array of MAX_NODE_COUNT entries, so a prefab
            // with more node bodies cannot be represented.
            SUtil.ReleaseAssert(this.prototype.prefab.myNodeBodies.Count <= Prop.MAX_NODE_COUNT, $"{this.prototype.id.ToString()} has too many nodes!");
            // Nodes and their connection points keep the prefab's list order, so their positions
            // here are the indexes ConnectionPoint.getPosition later uses to find them.
            foreach (var nodeBody in this.prototype.prefab.myNodeBodies)
            {
                NodePrototype nodePrototype = new NodePrototype();
                foreach (var connectionPointBody in nodeBody.myConnectionPointBodies)
                {
                    // The point is stored in the prop root's local space, so a placed prop can
                    // rebuild world positions from its own position and rotation.
                    Vector3 positionP = this.prototype.prefab.transform.InverseTransformPoint(connectionPointBody.transform.position);
                    nodePrototype.connections.Add(new ConnectionPointPrototype
                    {
                        pipeType = connectionPointBody.editorOnly_pipeType,
                        connectionType = connectionPointBody.editorOnly_connectionPointType,
                        staticItemType = connectionPointBody.editorOnly_fluidType,
                        positionRelativeToProp = positionP
                    });
                }
                this.prototype.nodes.Add(nodePrototype);
            }
            // check slots
            ItemSocket[] sockets = this.prototype.prefab.GetComponentsInChildren<ItemSocket>();
            // Each declared slot needs exactly one socket whose upgradeIndex equals the slot's
            // position in upgradeSlots; the Overclocker's two slots need sockets 0 and 1.
            SUtil.ReleaseAssert(sockets.Length == this.prototype.upgradeSlots.Count, $"{this.prototype.id} prefab has {sockets.Length} sockets, prototype has {this.prototype.upgradeSlots.Count}");
            // Records which slot indexes a socket has already claimed, so duplicates and gaps can
            // be reported.
            bool[] found = new bool[this.prototype.upgradeSlots.Count];
            foreach (var socket in sockets)
            {
                SUtil.ReleaseAssert(socket.upgradeIndex >= 0 && socket.upgradeIndex < this.prototype.upgradeSlots.Count, $"{this.prototype.id} prefab has a socket with invalid upgradeIndex {socket.upgradeIndex}");
                SUtil.ReleaseAssert(!found[socket.upgradeIndex], $"{this.prototype.id} prefab has a socket with duplicate slotIndex {socket.upgradeIndex}");
                found[socket.upgradeIndex] = true;
            }
            for (int i = 0; i < found.Length; i++)
                SUtil.ReleaseAssert(found[i], $"{this.prototype.id} prefab is missing socket with upgradeIndex {i}");
            return this.prototype;
        }
    }

    /// <summary>
    /// Writes straight into its parent builder's prototype, so the slots remain after this object
    /// is dropped.
    /// </summary>
    private class UpgradeSlotGroupBuilder
    {
        private Builder builder;

        public UpgradeSlotGroupBuilder(Builder builder) => this.builder = builder;

        public UpgradeSlotGroupBuilder slot(InventoryItemPrototypeId itemType)
        {
            // Slots go into one flat list in call order across all groups; group only records
            // which upgrade() call added them.
            this.builder.prototype.upgradeSlots.Add(new UpgradeSlotPrototype
            {
                itemType = itemType,
                group = this.builder.nextSlateGroup
            });
            return this;
        }

        public Builder build()
        {
            // Closing the group advances the counter, so SourceMulti's two upgrade() calls put its
            // two PowerCell slots in groups 0 and 1, whereas one upgrade() with two slot() calls
            // would put both in one group.
            this.builder.nextSlateGroup++;
            return builder;
        }
    }

    /// <summary>
    /// Adds the heading, research requirement, cost and, when present, description labels in that
    /// order; cost comes from the caller, not from the prototype's craftCost.
    /// </summary>
    public static void AddPropTooltipWithCostAndTech(TooltipElement tooltip, PropPrototypeId propId, ResearchId researchId, int cost)
    {
        PropPrototype proto = PropPrototypes.instance[propId];
        var name = new UnityEngine.UIElements.Label { name = "heading", text = proto.name };
        name.AddToClassList("hudtext-large");
        tooltip.Add(name);
        var tech = new UnityEngine.UIElements.Label { name = "description", text = $"Requires research {researchId}" };
        tech.AddToClassList("hudtext");
        // Marks the research line with the incorrect class while the current world has not
        // unlocked that research.
        if (!SystemHolder.instance.world.data.researchData.getUnlocked(researchId))
            tech.AddToClassList("incorrect");
        tooltip.Add(tech);
        var price = new UnityEngine.UIElements.Label { name = "description", text = $"Costs {cost} Obtainium" };
        price.AddToClassList("hudtext");
        tooltip.Add(price);
        // Only prototypes built with description() have text here; the rest skip this label.
        if (proto.description != null)
        {
            var desc = new UnityEngine.UIElements.Label { name = "description", text = proto.description };
            desc.AddToClassList("hudtext");
            tooltip.Add(desc);
        }
    }
}
