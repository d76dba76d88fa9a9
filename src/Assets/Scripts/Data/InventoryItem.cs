/*
 * Defines the static data for inventory items and renders an item's tooltip. The data for each
 * item is its category, display name, stack multiplier, optional crafting recipe and description.
 * The InventoryItemPrototypes constructor builds each prototype through the private fluent Builder
 * and stores it at the array slot equal to its id. It asserts that ids are unique and that every
 * defined id other than 0 has an entry. addItemTooltip reads that table through the static
 * instance field and checks the world's research data to decide whether to show an unmet
 * requirement.
 */
using System;
using System.Linq;
using UnityEngine.UIElements;
using VisualElements;

/// <summary>
/// Crafting data for one item; a requiredResearch left at Base is treated by addItemTooltip as no
/// requirement at all.
/// </summary>
public class ItemRecipePrototype
{
    public int cost;
    public ResearchId requiredResearch = ResearchId.Base;
}

public class InventoryItemPrototype
{
    public InventoryItemPrototypeId id;
    public InventoryItemCategory category;
    public string name;
    /// <summary>
    /// Multiplier appended to the tooltip title when it is above 1; it stays 1 unless the Builder
    /// sets it.
    /// </summary>
    public int stackMod = 1;
    public PropPrototypeId placedBuildingId;

    /// <summary>
    /// Stays null for items built without a recipe, and addItemTooltip then leaves out the cost and
    /// requirement lines.
    /// </summary>
    public ItemRecipePrototype recipe;
    /// <summary>
    /// Defaults to empty so the tooltip skips the description label instead of adding a blank one.
    /// </summary>
    public string description = "";
}

public class InventoryItemPrototypes
{
    public static InventoryItemPrototypes instance;
    private readonly InventoryItemPrototype[] itemPrototypes;

    /// <summary>
    /// A direct slot read: ids with no registered prototype, such as 0, return null, and ids at or
    /// above MAX_VALUE throw.
    /// </summary>
    public InventoryItemPrototype this[InventoryItemPrototypeId id]
    {
        get
        {
            return this.itemPrototypes[(int)id];
        }
    }

    public InventoryItemPrototypes()
    {
        // Each Builder chain starts from a fresh prototype with stack multiplier 1, no recipe and
        // an empty description, then overrides only the fields it names.
        var arr = new InventoryItemPrototype[] {
            new Builder(InventoryItemPrototypeId.Obtainium, InventoryItemCategory.SpecialBuilding, "Obtainium")
                .description("The most useful material in the universe. Made of everything you can get.")
                .stackMod(5)
                .recipe(new ItemRecipePrototype { cost = 1, requiredResearch = ResearchId.Pipes })
                .build(),

            new Builder(InventoryItemPrototypeId.Platform, InventoryItemCategory.SpecialBuilding, "Platform")
                .stackMod(5)
                .recipe(new ItemRecipePrototype { cost = 1, requiredResearch = ResearchId.Platforms })
                .build(),

            new Builder(InventoryItemPrototypeId.Congealer, InventoryItemCategory.Building, "Congealer")
                .description("Produces Chunks.")
                .recipe(new ItemRecipePrototype { cost = 500, requiredResearch = ResearchId.OrganicsProcessing })
                .build(),

            new Builder(InventoryItemPrototypeId.Loom, InventoryItemCategory.Building, "Loom")
                .description("Produces Filament.")
                .recipe(new ItemRecipePrototype { cost = 500, requiredResearch = ResearchId.OrganicsProcessing })
                .build(),

            new Builder(InventoryItemPrototypeId.BioVat, InventoryItemCategory.Building, "BioVat")
                .description("Produces Sludge.")
                .recipe(new ItemRecipePrototype { cost = 400 })
                .build(),

            new Builder(InventoryItemPrototypeId.Cauldron, InventoryItemCategory.Building, "Cauldron")
                .description("Produces Endo and Exo.")
                .recipe(new ItemRecipePrototype { cost = 250 })
                .build(),

            new Builder(InventoryItemPrototypeId.Reducer, InventoryItemCategory.Building, "Reducer")
                .description("Produces Gel.")
                .recipe(new ItemRecipePrototype { cost = 500, requiredResearch = ResearchId.OrganicsProcessing })
                .build(),

            new Builder(InventoryItemPrototypeId.NanitePress, InventoryItemCategory.Building, "NanitePress")
                .description("Produces Nanites.")
                .recipe(new ItemRecipePrototype { cost = 500, requiredResearch = ResearchId.Nanites })
                .build(),

            new Builder(InventoryItemPrototypeId.VendingMachine, InventoryItemCategory.Building, "Vending machine")
                .description("Produces various items from Obtainium.")
                .recipe(new ItemRecipePrototype { cost = 500 })
                .build(),

            new Builder(InventoryItemPrototypeId.LightUnit, InventoryItemCategory.Building, "Light Unit")
                .description("A placeable and self powered emergency lighting solution.")
                .recipe(new ItemRecipePrototype { cost = 5, requiredResearch = ResearchId.Lights })
                .build(),

            new Builder(InventoryItemPrototypeId.GreenSlate, InventoryItemCategory.UpgradeSlate, "Green upgrade slate")
                .build(),

            new Builder(InventoryItemPrototypeId.OverrideModule, InventoryItemCategory.UpgradeSlate, "Override Module")
                .description("A hacking tool for opening high security things.")
                .recipe(new ItemRecipePrototype { cost = 100, requiredResearch = ResearchId.OverrideModules })
                .build(),

            new Builder(InventoryItemPrototypeId.HackSpike, InventoryItemCategory.UpgradeSlate, "Hack Spike")
                .description("A simple hacking tool for opening locked things.")
                .recipe(new ItemRecipePrototype { cost = 60, requiredResearch = ResearchId.HackSpikes })
                .build(),

            new Builder(InventoryItemPrototypeId.PowerCell, InventoryItemCategory.UpgradeSlate, "Power Cell")
                .description("Used to upgrade machines.")
                .recipe(new ItemRecipePrototype { cost = 100, requiredResearch = ResearchId.PowerCellManufacture })
                .build(),

            new Builder(InventoryItemPrototypeId.CapacityBottle, InventoryItemCategory.UpgradeSlate, "Capacity bottle")
                .build(),

            new Builder(InventoryItemPrototypeId.DisintegratorCharge, InventoryItemCategory.SpecialBuilding, "Disintegrator Charge")
                .description("Packaged nanites which can recycle objects made of Obtainium instantly.")
                .recipe(new ItemRecipePrototype { cost = 10, requiredResearch = ResearchId.DisintegrationTool })
                .build(),

            new Builder(InventoryItemPrototypeId.PlasmaCell, InventoryItemCategory.UpgradeSlate, "Plasma Cell")
                .build(),

            new Builder(InventoryItemPrototypeId.Scrap, InventoryItemCategory.UpgradeSlate, "Scrap")
                .description("Various useless items that can be recycled into Obtainium.")
                .build(),

            new Builder(InventoryItemPrototypeId.Substrate, InventoryItemCategory.UpgradeSlate, "Tech Substrate")
                .description("A crystalline structure that serves as both Processor and Memory for modern computing.")
                .build(),

            new Builder(InventoryItemPrototypeId.EndGoalSink, InventoryItemCategory.SpecialBuilding, "Overclocker")
                .description("Speeds up various ship systems when placed nearby.")
                .recipe(new ItemRecipePrototype { cost = 50 })
                .build(),

            new Builder(InventoryItemPrototypeId.Recycler, InventoryItemCategory.SpecialBuilding, "Recycler")
                .description("Converts Scrap into Obtainium.")
                .recipe(new ItemRecipePrototype { cost = 100 })
                .build(),

            new Builder(InventoryItemPrototypeId.Refinery, InventoryItemCategory.SpecialBuilding, "Refinery")
                .description("Refines Aether into Matter and Flux.")
                .recipe(new ItemRecipePrototype { cost = 300 })
                .build(),

            new Builder(InventoryItemPrototypeId.Consolidator, InventoryItemCategory.SpecialBuilding, "Consolidator")
                .description("Collects Fixfoam and turns it into Scrap.")
                .recipe(new ItemRecipePrototype { cost = 150, requiredResearch = ResearchId.FixFoamHarvesting })
                .build(),
        };

        // MAX_VALUE is used as the array length, so every registered id must be smaller than it.
        int maxId = (int)InventoryItemPrototypeId.MAX_VALUE;
        this.itemPrototypes = new InventoryItemPrototype[maxId];

        foreach (var item in arr)
        {
            // Fails if two builders above used the same id.
            SUtil.ReleaseAssert(this.itemPrototypes[(int)item.id] == null, "");
            this.itemPrototypes[(int)item.id] = item;
        }

        // Id 0 is exempt and may stay unregistered; every other defined id below MAX_VALUE must
        // appear in the list above.
        for (byte i = 0; i < maxId; i++)
        {
            if (Enum.IsDefined(typeof(InventoryItemPrototypeId), i) && i != 0)
            {
                SUtil.ReleaseAssert(this.itemPrototypes[i] != null, "");
            }
        }
    }

    /// <summary>
    /// Each setter changes the single prototype and returns the same Builder, and build hands back
    /// that same object, so one Builder yields exactly one item.
    /// </summary>
    private class Builder
    {
        InventoryItemPrototype prototype = new InventoryItemPrototype();

        public Builder(InventoryItemPrototypeId id, InventoryItemCategory category, string name)
        {
            prototype.id = id;
            prototype.category = category;
            prototype.name = name;
        }

        public Builder stackMod(int stackMod)
        {
            prototype.stackMod = stackMod;
            return this;
        }

        public Builder recipe(ItemRecipePrototype recipe)
        {
            prototype.recipe = recipe;
            return this;
        }

        public Builder description(string description)
        {
            prototype.description = description;
            return this;
        }

        public InventoryItemPrototype build()
        {
            return prototype;
        }
    }

    /// <summary>
    /// Appends labels to the tooltip in a fixed order: title, unmet research requirement, cost,
    /// then description. The prototype is fetched through the static instance rather than this
    /// object, so instance must be assigned before the call.
    /// </summary>
    public void addItemTooltip(TooltipElement tooltip, InventoryItemPrototypeId itemId, bool includeRecipe = false, bool includeMod = false)
    {
        var item = instance[itemId];

        var title = item.name;
        // For example, Obtainium has stackMod 5, so with includeMod true its title reads
        // "Obtainium x5"; items with stackMod 1 never get the suffix.
        if (item.stackMod > 1 && includeMod)
        {
            title += string.Format(" x{0}", item.stackMod);
        }

        var heading = new Label() { name = "heading", text = title };
        heading.AddToClassList("hudtext-large");
        tooltip.Add(heading);

        // The requirement line appears only when all of these hold: recipe details are requested,
        // the item has a recipe, its research is not Base, and that research is still locked. A
        // Congealer before OrganicsProcessing is unlocked shows "Requires research
        // OrganicsProcessing" styled as incorrect.
        if (item.recipe != null && item.recipe.requiredResearch != ResearchId.Base && includeRecipe && !SystemHolder.instance.world.data.researchData.getUnlocked(item.recipe.requiredResearch))
        {
            var requirement = new Label() { name = "description", text = string.Format("Requires research {0}", item.recipe.requiredResearch) };
            requirement.AddToClassList("hudtext");
            requirement.AddToClassList("incorrect");
            tooltip.Add(requirement);
        }

        // The cost shows whenever recipe details are requested, even while the research is locked;
        // a Congealer reads "Costs 500 Obtainium".
        if (item.recipe != null && includeRecipe)
        {
            var cost = new Label() { name = "description", text = string.Format("Costs {0} Obtainium", item.recipe.cost) };
            cost.AddToClassList("hudtext");
            tooltip.Add(cost);
        }

        if (item.description != "")
        {
            var description = new Label() { name = "description", text = item.description };
            description.AddToClassList("hudtext");
            tooltip.Add(description);
        }
    }
}
