/*
 * Drives an on-screen quest log that works through a fixed chain of objectives, rebuilt from world
 * state on each update call. updateInner hides all pooled rows, then tries each quest step in
 * order. A step whose completion condition already holds returns false and passes control to the
 * next step. Otherwise it sets the heading, fills rows through addQuestItem and returns true to
 * stop the chain. Progress flags are raised as the chain passes set points, update turns
 * musicStarted into music manager states, and ToggleVisibility animates the log on and off screen
 * with a DOTween sequence.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using VisualElements;
using DG.Tweening;
using System.Linq;

public class QuestLogElement : VisualElement
{
    World world { get { return SystemHolder.instance.world; } }

    /// <summary>
    /// The running show/hide sequence; it is killed before each toggle so two animations never
    /// overlap.
    /// </summary>
    Sequence _tween;

    bool visable = true;

    Label heading;

    List<QuestItemElement> questItems = new List<QuestItemElement>();

    Label substrateProgressLabel;
    Label machineMakerProgressLabel;

    /// <summary>
    /// Index of the next pooled row to fill; it is reset to 0 on each update so rows are reused
    /// rather than recreated.
    /// </summary>
    int questItemsIndex = 0;

    /// <summary>
    /// These flags are recomputed from scratch by each update, so readers see the result of the
    /// most recent one.
    /// </summary>
    public bool shouldShowSubstrateProgress = false;
    public bool shouldShowMachineMakerProgress = false;
    public bool shouldShowLifeSupportProgress = false;

    public bool musicStarted = false;

    public QuestLogElement()
    {
        heading = new Label() { text = "Quest chapter name", name = "quest-heading" };
        heading.AddToClassList("hudtext-large-bold");
        base.Add(heading);
    }

    /// <summary>
    /// Reuses the row at questItemsIndex and creates and appends a new row only when the pool runs
    /// out; rows are never removed, only hidden by updateInner.
    /// </summary>
    void addQuestItem(string title, string description = "", bool completed = false)
    {
        if (questItemsIndex >= questItems.Count)
        {
            var item = new QuestItemElement();
            questItems.Add(item);
            base.Add(item);
        }

        var questItem = questItems[questItemsIndex];
        questItem.title = title;
        questItem.description = description;
        questItem.setCompleted(completed);
        questItem.style.display = DisplayStyle.Flex;

        questItemsIndex++;
    }

    bool questOpenHackSpikeDoor()
    {
        // The open-door count drives both the music and this step: at 2 open doors the step ends
        // with music off, and at 3 or more the music turns on.
        int hackSpikeDoorsOpenCount = getOpenedHackSpikeDoorCount();

        if (hackSpikeDoorsOpenCount >= 3)
        {
            musicStarted = true;
        }

        // The step finishes once two doors are open, which is the same point at which its last row
        // would be ticked.
        if (hackSpikeDoorsOpenCount > 1)
        {
            return false;
        }

        heading.text = "Exit the cryo storage chamber";

        // The first two rows share one condition, so holding a hack spike or having opened any
        // door ticks both.
        addQuestItem(
            "Find the secret compartment",
            "",
            (world.data.inventory.getCount(InventoryItemPrototypeId.HackSpike) > 0 || hackSpikeDoorsOpenCount > 0)
        );

        addQuestItem(
            "Pick up a hack spike",
            "",
            (world.data.inventory.getCount(InventoryItemPrototypeId.HackSpike) > 0 || hackSpikeDoorsOpenCount > 0)
        );

        addQuestItem(
              "Use the hack spike on the door",
              "",
              (hackSpikeDoorsOpenCount > 0)
        );

        addQuestItem(
              "Pass through decontamination",
              "",
              (hackSpikeDoorsOpenCount > 1)
        );

        return true;
    }

    bool questReplaceBrokenPipes()
    {
        if (PipePuzzleSatisfied())
        {
            return false;
        }

        heading.text = "Repair local access";

        // Holding any Obtainium counts as having removed pipes, since removal is the only source
        // of it checked here.
        addQuestItem(
            "Remove broken pipes",
            "Press 2 to swap to the pipe tool.",
            (world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) > 0)
        );

        addQuestItem(
            "Replace pipes",
            "",
            PipePuzzleSatisfied()
        );
        return true;
    }

    /// <summary>
    /// Checks only the first allocated PipePuzzle prop and returns whether its first node is
    /// satisfied; it returns false when no such prop exists.
    /// </summary>
    unsafe bool PipePuzzleSatisfied()
    {
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            var prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated || prop->prototypeId != PropPrototypeId.PipePuzzle)
            {
                continue;
            }

            return world.get(prop->getNode(0))->satisfied;
        }

        return false;
    }

    bool questGoToSubstrateMaker()
    {
        // Finishing needs both a visit to the substrate maker and either a substrate in the
        // inventory or the HackSpikes research; any one of these alone keeps the step active.
        if (world.data.goalData.hasBeenToSubstrateMaker)
        {
            if (world.data.inventory.getCount(InventoryItemPrototypeId.Substrate) > 0 || SystemHolder.instance.world.data.researchData.getUnlocked(ResearchId.HackSpikes))
            {
                return false;
            }
        }

        heading.text = "Unlock tech";

        addQuestItem(
            "Go to the substrate maker",
            "",
            world.data.goalData.hasBeenToSubstrateMaker
        );

        addQuestItem(
              "Take the Tech Substrate",
              "Press 1 to swap to the pickup tool",
              (world.data.inventory.getCount(InventoryItemPrototypeId.Substrate) > 0)
        );

        return true;
    }

    bool questUpdateUnlockPipes()
    {
        if (world.data.goalData.hasEverUnlockedPipes)
        {
            return false;
        }

        heading.text = "Unlocking Pipes";

        addQuestItem(
              "Pick up the tech substrate",
              "",
              (world.data.goalData.substratesClaimed > 0)
        );

        addQuestItem(
              "Research pipes",
              "Place the tech substrate in the pipes research node",
              false
        );

        return true;
    }

    /// <summary>
    /// Counts allocated DoorSingleItem props whose first upgrade slot is filled, which is how an
    /// opened hack-spike door is recognised here.
    /// </summary>
    unsafe int getOpenedHackSpikeDoorCount()
    {
        int doorsOpened = 0;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            var prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated || prop->prototypeId != PropPrototypeId.DoorSingleItem || !prop->getUpgraded(0))
            {
                continue;
            }

            doorsOpened++;
        }

        return doorsOpened;
    }

    bool questExplore()
    {
        // The step ends at four open doors; with 3 doors open it is still shown, because the
        // earlier step already handed over at 2.
        if (getOpenedHackSpikeDoorCount() > 3)
        {
            return false;
        }

        heading.text = "Explore";

        addQuestItem(
            "Research Hack spikes",
            "",
            world.data.researchData.getUnlocked(ResearchId.HackSpikes)
        );

        addQuestItem(
              "Craft a hack spike",
              "Use the Recycler to create more Obtainium",
              (world.data.inventory.getCount(InventoryItemPrototypeId.HackSpike) > 0)
          );

        addQuestItem(
              "Use a hack spike on a door",
              "",
              false
          );
        return true;
    }

    /// <summary>
    /// Same scan as the hack-spike count, but for DoorGarageItem props, whose filled first slot
    /// marks an overridden door.
    /// </summary>
    unsafe int getOpenedOverrideModuleDoorCount()
    {
        int doorsOpened = 0;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            var prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated || prop->prototypeId != PropPrototypeId.DoorGarageItem || !prop->getUpgraded(0))
            {
                continue;
            }
            doorsOpened++;
        }

        return doorsOpened;
    }

    /// <summary>
    /// Counts allocated EndGoalSink props whose first node is satisfied, so overclockers that are
    /// placed but not supplied do not count.
    /// </summary>
    unsafe int getSatisfiedOverclockers()
    {
        int satisfied = 0;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            var prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated || prop->prototypeId != PropPrototypeId.EndGoalSink)
            {
                continue;
            }

            if (world.get(prop->getNode(0))->satisfied)
            {
                satisfied++;
            }
        }

        return satisfied;
    }

    bool questUpdateOpenDoor()
    {
        // One overridden door is enough to complete this step.
        if (getOpenedOverrideModuleDoorCount() > 0)
        {
            return false;
        }

        heading.text = "Open the big door";

        addQuestItem(
            "Overclock the substrate maker",
            "Each overclocker that is connected will speed up the process.",
            getSatisfiedOverclockers() > 0
        );

        addQuestItem(
              "Research Machine Moving",
              "",
              world.data.researchData.getUnlocked(ResearchId.MachineMoving)
          );

        addQuestItem(
              "Research Override Modules",
              "",
              world.data.researchData.getUnlocked(ResearchId.OverrideModules)
          );

        addQuestItem(
              "Override the door",
              "",
              false
          );

        return true;
    }

    bool questUpdateMakeAMachine()
    {
        if (world.data.goalData.machinesMade > 0)
        {
            return false;
        }

        heading.text = "Craft a machine";

        addQuestItem(
            "Go to the machine maker",
            "",
            world.data.goalData.hasBeenToMachineMaker
        );

        // Machine-maker progress turns on partway through this step once the maker has been
        // visited; updateInner sets it unconditionally only after the step is done.
        if (world.data.goalData.hasBeenToMachineMaker)
        {
            shouldShowMachineMakerProgress = true;
        }

        addQuestItem(
              "Craft a machine",
              "",
              false
          );

        return true;
    }

    bool questUpdateActivateLifeSupport()
    {
        if (world.data.goalData.lifeSupportHasBeenOverFirstThreshold)
        {
            return false;
        }

        heading.text = "Fix life support";

        addQuestItem(
            "Go to the life support machine",
            "",
            world.data.goalData.hasBeenToLifeSupport
        );

        // Life-support progress turns on early in the same way, as soon as the machine has been
        // visited.
        if (world.data.goalData.hasBeenToLifeSupport)
        {
            shouldShowLifeSupportProgress = true;
        }

        addQuestItem(
              "Raise life support to " + Utils.formatSecondsAsTime(315360000.0),
              "",
              false
          );

        return true;
    }

    void questUpdateFinal()
    {
        heading.text = "YOU'RE WINNER";
    }

    /// <summary>
    /// Runs updateInner, then compares musicStarted with its value from the previous update. A
    /// false-to-true change requests PlayFirstTrack once, later updates with music on request
    /// Playing, and any update with it off requests Stopped.
    /// </summary>
    public void update()
    {
        bool initialMusicStarted = musicStarted;

        updateInner();

        if (musicStarted)
        {
            if (!initialMusicStarted)
            {
                SystemHolder.instance.musicManager.setState(MusicState.PlayFirstTrack);
            }
            else
            {
                SystemHolder.instance.musicManager.setState(MusicState.Playing);
            }
        }
        else
        {
            SystemHolder.instance.musicManager.setState(MusicState.Stopped);
        }
    }

    void updateInner()
    {
        // Hides every pooled row, so only the rows the active step fills are shown again.
        for (int i = 0; i < questItems.Count; i++)
        {
            questItems[i].style.display = DisplayStyle.None;
        }

        questItemsIndex = 0;

        shouldShowSubstrateProgress = false;
        shouldShowMachineMakerProgress = false;
        shouldShowLifeSupportProgress = false;

        // Resetting each time makes the music follow the current door count instead of staying on
        // once set.
        musicStarted = false;

        if (questOpenHackSpikeDoor()) return;
        if (questReplaceBrokenPipes()) return;
        if (questGoToSubstrateMaker()) return;

        // Reached only after the first three steps are complete, so substrate progress stays
        // visible from here to the end of the chain.
        shouldShowSubstrateProgress = true;

        if (questExplore()) return;
        if (questUpdateOpenDoor()) return;
        if (questUpdateMakeAMachine()) return;

        shouldShowMachineMakerProgress = true;

        if (questUpdateActivateLifeSupport()) return;

        shouldShowLifeSupportProgress = true;

        questUpdateFinal();
    }

    /// <summary>
    /// Flips visibility and rebuilds the sequence. Showing brings in the log first, then each row
    /// from top to bottom; hiding removes rows from bottom to top, then the log. Rows are half a
    /// second apart unless skip is true.
    /// </summary>
    public void ToggleVisibility(bool skip = false)
    {
        _tween.Kill();
        _tween = DOTween.Sequence();

        visable = !visable;

        if (visable)
        {
            _tween.AppendCallback(SetOnScreen);
            // Filtering by type skips the heading label but includes rows hidden by updateInner;
            // each lambda captures its own foreach variable, so every callback targets its own
            // row.
            foreach (var child in this.hierarchy.Children())
            {
                if (child is QuestItemElement)
                {
                    if (!skip)
                    {
                        _tween.AppendInterval(0.5f);
                    }
                    _tween.AppendCallback(() => (child as QuestItemElement).SetOnScreen());
                }
            }

            _tween.Play();
        }
        else
        {
            foreach (var child in this.hierarchy.Children().Reverse())
            {
                if (child is QuestItemElement)
                {
                    _tween.AppendCallback(() => (child as QuestItemElement).SetOffScreen());
                    if (!skip)
                    {
                        _tween.AppendInterval(0.5f);
                    }
                }
            }
            _tween.AppendCallback(SetOffScreen);

            _tween.Play();
        }
    }

    /// <summary>
    /// Hiding is only a toggle of the "offscreen" class; the visible effect comes from whatever
    /// styles that class.
    /// </summary>
    public void SetOffScreen()
    {
        AddToClassList("offscreen");
    }

    public void SetOnScreen()
    {
        RemoveFromClassList("offscreen");
    }

    public new class UxmlFactory : UxmlFactory<QuestLogElement>
    { }
}
