/*
 * Builds the in-game HUD on the scene's UIDocument and refreshes it on demand. Start finds the
 * named layout containers and fills them with the inventory list, quest log, three progress
 * labels, tooltip manager, location display, mode label and two click prompts, keeping references
 * to the parts it updates. doUpdate is called from outside. It rebuilds the inventory entries from
 * the world's inventory, refreshes the quest log first, and then uses the log's flags to show or
 * hide the substrate, machine maker and life support labels. The other public methods look
 * elements up again by type or name and pass on a value, so they all need Start to have run.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

public class GameHud : MonoBehaviour {

    private VisualElement uiRoot;
    private VisualElement topLeft;
    private VisualElement topRight;
    private VisualElement topCenter;
    private VisualElement bottomLeft;
    private VisualElement bottomRight;
    private VisualElement bottomCenter;
    private VisualElement crosshairRight;
    private VisualElement crosshairLeft;

    private bool testSet;
    /// <summary>
    /// Its shouldShow flags, refreshed by its update call, decide on each call of doUpdate which of
    /// the three progress labels below are displayed.
    /// </summary>
    public QuestLogElement questLog;
    private Label substrateProgressLabel;
    private Label machineMakerProgressLabel;
    private Label lifeSupportLabel;
    private TooltipManagerElement tooltipManager;

    private void Start() {
        // Takes the UIDocument from the first ScreenUIHolder found; with none in the scene this
        // line throws and no HUD is built.
        var uiDocument = FindObjectOfType<ScreenUIHolder>().GetComponent<UIDocument>();
        var root = uiDocument.rootVisualElement;
        uiRoot = root;

        // Each container is found by its name in the document's tree; a missing name gives null
        // and the following Add throws.
        topLeft = root.Q<VisualElement>("top-left");
        topLeft.Add(new InventoryListElement());
        bottomLeft = root.Q<VisualElement>("bottom-left");
        topRight = root.Q<VisualElement>("top-right");
        questLog = new QuestLogElement();
        topRight.Add(questLog);
        // An empty label fixed at 10 units high, used only as a gap between the quest log and the
        // progress labels.
        topRight.Add(new Label() {
            style = {
                height = 10f
            }
        });
        substrateProgressLabel = new Label();
        substrateProgressLabel.AddToClassList("quest-item-description");
        topRight.Add(substrateProgressLabel);
        machineMakerProgressLabel = new Label();
        machineMakerProgressLabel.AddToClassList("quest-item-description");
        topRight.Add(machineMakerProgressLabel);
        lifeSupportLabel = new Label();
        lifeSupportLabel.AddToClassList("quest-item-description");
        topRight.Add(lifeSupportLabel);

        bottomRight = root.Q<VisualElement>("bottom-right");
        tooltipManager = new TooltipManagerElement();
        bottomRight.Add(tooltipManager);
        topCenter = root.Q<VisualElement>("top-center");
        topCenter.Add(new LocationDisplayElement());
        bottomCenter = root.Q<VisualElement>("bottom-center");
        crosshairRight = root.Q<VisualElement>("crosshair-right");
        crosshairLeft = root.Q<VisualElement>("crosshair-left");

        // Runs last because it adds to bottomCenter and crosshairLeft, which are only assigned
        // just above.
        BuildModeLabel();
    }

    /// <summary>
    /// Creates the elements that are later found by name: mode-label by ChangeModeText, and the two
    /// prompt names by the click prompt methods. Both prompts go into crosshairLeft.
    /// </summary>
    private void BuildModeLabel() {
        var element = new Label() {
            name = "mode-label"
        };
        element.AddToClassList("hudtext");
        bottomCenter.Add(element);

        // Resources.Load gives null when no sprite exists at the path, leaving that prompt without
        // an icon.
        var leftClickIcon = Resources.Load<Sprite>("Glyphs/KeyboardMouse/mouse_left");
        var rightClickIcon = Resources.Load<Sprite>("Glyphs/KeyboardMouse/mouse_right");
        crosshairLeft.Add(new InteractionPromptElement() {
            name = "prompt-left-click",
            icon = leftClickIcon
        });
        crosshairLeft.Add(new InteractionPromptElement() {
            name = "prompt-right-click",
            icon = rightClickIcon
        });
    }

    /// <summary>
    /// unsafe because machine maker props are read through pointers into the world's slab storage.
    /// </summary>
    public unsafe void doUpdate() {
        var world = SystemHolder.instance.world;
        var inventoryListElement = topLeft.Q<InventoryListElement>();
        // Entries are named after the enum value plus -item, so later calls find and update them
        // instead of adding duplicates; a new entry is appended, so list order follows when each
        // item was first seen.
        foreach (InventoryItemPrototypeId item in Enum.GetValues(typeof(InventoryItemPrototypeId))) {
            // MAX_VALUE is never listed, and an item not yet seen loses any entry it already has.
            if (item == InventoryItemPrototypeId.MAX_VALUE || !world.data.inventory.getSeen(item)) {
                var unseen = inventoryListElement.Q<InventoryItemElement>($"{item}-item");
                if (unseen != null) inventoryListElement.Remove(unseen); // a loaded save may not have seen it
                continue;
            }
            var element = inventoryListElement.Q<InventoryItemElement>($"{item}-item");
            if (element == null) {
                element = new InventoryItemElement();
                element.name = $"{item}-item";
                inventoryListElement.Add(element);
            }
            // Title and count are written on every call, for new and existing entries alike.
            element.title = InventoryItemPrototypes.instance[item].name;
            var count = world.data.inventory.getCount(item);
            element.quantity = count;
        }
        inventoryListElement.UpdateElement();

        var locationElement = topCenter.Q<LocationDisplayElement>();
        locationElement.UpdateElement();

        // Updated before its flags are read below, so the labels follow this call's quest state.
        questLog.update();

        if (questLog.shouldShowSubstrateProgress) {
            var labelText = "";
            // Any available substrate shows the available text in place of the countdown; for
            // example a count of 2 gives Substrate available.
            if (PropLogic.getAvailableSubstrates(world) > 0) {
                labelText = "Substrate available";
            } else {
                labelText = "Next Substrate ready in "
                                + Utils.formatSecondsAsTime(PropLogic.GetSecondsUntilNextSubstrate(world));
            }
            substrateProgressLabel.text = labelText;
            substrateProgressLabel.style.display = DisplayStyle.Flex;
        } else {
            substrateProgressLabel.style.display = DisplayStyle.None;
        }

        if (questLog.shouldShowMachineMakerProgress) {
            var labelText = "";
            var props = world.props;
            // Walks every slab slot, skipping unallocated ones and other prop types; each
            // MachineMaker overwrites labelText, so with several the last one decides the text,
            // and with none the label is shown empty.
            for (var i = 0; i < props.slabs.size; i++) {
                var prop = props.slabs.get(i);
                if (!prop->slabHeader.allocated || prop->prototypeId != PropPrototypeId.MachineMaker) {
                    continue;
                }
                    
                // Juice at or above Constants.machineMakerGoalJuiceNeeded counts as a finished
                // machine.
                if (prop->data.machineMaker.storedGoalJuice >= Constants.machineMakerGoalJuiceNeeded) {
                    labelText = "Machine available";
                } else {
                    labelText = "Machine maker ready in " + Utils.formatSecondsAsTime(
                        PropLogic.getSecondsUntilNextMachine(world, prop));
                }
            }

            machineMakerProgressLabel.text = labelText;
            machineMakerProgressLabel.style.display = DisplayStyle.Flex;
        } else {
            machineMakerProgressLabel.style.display = DisplayStyle.None;
        }
        
        if (questLog.shouldShowLifeSupportProgress) {
            lifeSupportLabel.text = "Life support fails in "
                                    + Utils.formatSecondsAsTime(PropLogic.calculateLifeSupportSecondsRemaining(world)); 
            lifeSupportLabel.style.display = DisplayStyle.Flex;
        } else {
            lifeSupportLabel.style.display = DisplayStyle.None;
        }
        
        tooltipManager.update();
    }

    public void ToggleInventoryNames() {
        var il = uiRoot.Q<InventoryListElement>();
        il.ToggleNames();
    }

    public void ToggleQuestList(bool skip = false) {
        // Found by type from the root rather than through the questLog field; Q returns the first
        // match.
        var ql = uiRoot.Q<QuestLogElement>();
        ql.ToggleVisibility(skip);
    }

    /// <summary>
    /// Stored upper-cased; a null location throws at ToUpper.
    /// </summary>
    public void SetLocation(string location) {
        var displayer = uiRoot.Q<LocationDisplayElement>();
        displayer.location = location.ToUpper();
    }
    
    public void SetSubLocation(string subLocation) {
        var displayer = uiRoot.Q<LocationDisplayElement>();
        displayer.subLocation = subLocation.ToUpper();
    }

    public void ChangeModeText(string text) {
        // Finds the label made in BuildModeLabel by its name.
        var label = bottomCenter.Q<Label>("mode-label");
        label.text = text;
    }

    /// <summary>
    /// The defaults clear the text and leave the prompt enabled; both prompts live in
    /// crosshairLeft.
    /// </summary>
    public void ChangeLeftClickPrompt(string text = "", bool enabled = true) {
        var prompt = crosshairLeft.Q<InteractionPromptElement>("prompt-left-click");
        prompt.setAction(text, enabled);
    }
    public void ChangeRightClickPrompt(string text = "", bool enabled = true) {
        var prompt = crosshairLeft.Q<InteractionPromptElement>("prompt-right-click");
        prompt.setAction(text, enabled);
    }
}
