/*
 * Acts as a combined tool that hands each frame to whichever controlled modes claim the object
 * under the cursor. A mode takes part only if its required research is unlocked and its
 * ObjectOfInterestUnderCursor returns true. It then runs its own ModeUpdate, and a true result
 * marks it as opened by the super tool and makes the selector switch to it.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SuperTool : InteractionMode
{
    public InteractionMode[] controlledModes;

    public InteractionMode lastHighlightMode;

    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetUIID()
    {
        return "super-mode";
    }

    public override string GetEnglishName()
    {
        return "Super interaction mode";
    }

    public override bool ModeUpdate()
    {
        bool anyModeInterested = false;
        foreach (InteractionMode interactionMode in controlledModes)
        {
            if (SystemHolder.instance.world.data.researchData.getUnlocked(interactionMode.requiredResearch) && interactionMode.ObjectOfInterestUnderCursor())
            {
                anyModeInterested = true;
                // When the claiming mode changes, the previous mode gets one more ModeUpdate
                // before the new one runs.
                if (lastHighlightMode != null && lastHighlightMode != interactionMode)
                {
                    lastHighlightMode.ModeUpdate();
                }
                lastHighlightMode = interactionMode;
                if (interactionMode.ModeUpdate())
                {
                    interactionMode.cameFromSuperTool = true;
                    Object.FindObjectOfType<InteractionModeSelector>().SkipToMode(interactionMode);
                    return true;
                }
            }
        }
        // With no mode interested, the last highlighted mode is updated once more and then
        // forgotten, and both prompts are cleared.
        if (!anyModeInterested)
        {
            if (lastHighlightMode != null)
            {
                lastHighlightMode.ModeUpdate();
                lastHighlightMode = null;
            }
            gameHud.ChangeLeftClickPrompt("");
            gameHud.ChangeRightClickPrompt("");
        }
        return false;
    }
}
