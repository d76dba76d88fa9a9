/*
 * Builds a bottom-center toolbar with one icon per toolbar-visible mode in allModes, and calls
 * SetupMode on every mode during Awake. doUpdate is meant to be called each frame from outside.
 * Its first call activates mode 0. Later calls keep the active mode unlocked, show or hide icons
 * by unlock state, and switch modes on the number keys. If no switch happens, the active mode's
 * ModeUpdate runs. currentModeIndex is the shared state: SkipToMode deactivates the old mode
 * before activating the new one, and ResetMode re-activates the current mode in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using VisualElements;

public class InteractionModeSelector : MonoBehaviour
{
    public List<InteractionMode> allModes;
    public bool interactionActive = true;
    /// <summary>
    /// -1 means no mode has been activated yet; doUpdate, SkipToMode and ResetMode all test for it.
    /// </summary>
    int currentModeIndex = -1;

    public UIDocument uiRoot;
    ToolbarElement toolbar;

    public bool DEBUG_UNLOCK;
    void Awake()
    {
        setupUi();
    }
    void setupUi()
    {
        Debug.Log("Setup UI");
        var bottomCenter = uiRoot.rootVisualElement.Q("bottom-center");
        // Removing the earlier toolbar lets setupUi run again without stacking a second toolbar
        // under bottom-center.
        if (toolbar != null)
        {
            bottomCenter.Remove(toolbar);
        }
        toolbar = new ToolbarElement();
        toolbar.name = "mode-toolbar";
        int i = 0;
        foreach (var mode in allModes)
        {
            // i is incremented before it is used and counts every mode, so the mode at index 0 is
            // labelled "1", matching its Alpha1 hotkey.
            ++i;
            mode.SetupMode(uiRoot.rootVisualElement);

            if (mode.visibleOnToolbar)
            {
                // The "icon-" + uiID name is what doUpdate queries to show or hide this icon.
                var button = new VisualElement()
                {
                    name = "icon-" + mode.uiID,
                };
                button.AddToClassList("square-icon");
                button.style.backgroundImage = new StyleBackground(mode.toolbarSprite);
                button.Add(new Label(i.ToString()));
                toolbar.AddSelectableElementToArray(button);
            }
        }
        bottomCenter.Add(toolbar);
    }

    public void doUpdate()
    {
        var world = SystemHolder.instance.world;

        // On the first call, mode 0 is activated and the call returns, so ModeUpdate first runs on
        // the next call.
        if (currentModeIndex == -1)
        {
            SkipToMode(0);
            return;
        }

        if (!interactionActive) return;

        // DEBUG_UNLOCK skips the lock fallback and icon hiding, but hotkeys below still require
        // IsUnlocked.
        if (!DEBUG_UNLOCK)
        {
            // If the active mode has become locked, control falls back to mode 0.
            if (!allModes[currentModeIndex].IsUnlocked())
            {
                SkipToMode(0);
                return;
            }
            for (int i = 0; i < allModes.Count; ++i)
            {
                var mode = allModes[i];
                if (mode.visibleOnToolbar)
                {
                    if (mode.IsUnlocked())
                    {
                        uiRoot.rootVisualElement.Q("icon-" + mode.uiID).style.display = DisplayStyle.Flex;
                    }
                    else
                    {
                        uiRoot.rootVisualElement.Q("icon-" + mode.uiID).style.display = DisplayStyle.None;
                    }
                }
            }
        }

        KeyCode[] hotkeys = new KeyCode[] {
            KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5,
            KeyCode.Alpha6, KeyCode.Alpha7, KeyCode.Alpha8, KeyCode.Alpha9, KeyCode.Alpha0,
        };

        // Alpha1–Alpha9 map to indices 0–8 and Alpha0 maps to index 9; modes after the tenth have
        // no hotkey.
        for (int i = 0; i < Math.Min(allModes.Count, hotkeys.Length); ++i)
        {
            if (InputFixed.GetKeyDown(hotkeys[i])
                    && allModes.Count >= i
                    && currentModeIndex != i
                    && allModes[i].IsUnlocked() && allModes[i].visibleOnToolbar)
            {
                SkipToMode(i);
                return;
            }
        }
        if (allModes[currentModeIndex] != null)
        {
            allModes[currentModeIndex].ModeUpdate();
        }

    }

    public void SkipToMode(int index)
    {
        var newMode = allModes[index];
        // The unlock check applies only once some mode is active, so the very first activation of
        // mode 0 happens even if it is locked.
        if (currentModeIndex != -1 && !newMode.IsUnlocked())
        {
            return;
        }
        if (currentModeIndex != -1)
        {
            allModes[currentModeIndex].DeactivateMode();
        }
        newMode.ActivateMode();

        if (newMode.visibleOnToolbar)
        {
            toolbar.SelectByIndex(index);
        }

        currentModeIndex = index % allModes.Count;
    }


    /// <summary>
    /// Modes are matched by reference; a mode that is not in allModes is silently ignored.
    /// </summary>
    public void SkipToMode(InteractionMode mode)
    {
        for (int i = 0; i < allModes.Count; ++i)
        {
            if (allModes[i] == mode)
            {
                SkipToMode(i);
                break;
            }
        }
    }

    /// <summary>
    /// Deactivates and then re-activates the current mode and reselects its toolbar icon, without
    /// changing currentModeIndex.
    /// </summary>
    public void ResetMode()
    {
        if (currentModeIndex == -1)
        {
            return; // no mode yet: doUpdate picks the first
        }
        var mode = allModes[currentModeIndex];
        if (currentModeIndex != -1)
        {
            mode.DeactivateMode();
        }
        mode.ActivateMode();

        if (mode.visibleOnToolbar)
        {
            toolbar.SelectByIndex(currentModeIndex);
        }
    }
}
