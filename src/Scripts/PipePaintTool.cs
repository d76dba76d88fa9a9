/*
 * Registers a paint mode with its UI id, name and Base research; its ModeUpdate does nothing and
 * always returns false, so SuperTool never switches to it.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PipePaintTool : InteractionMode
{
    public float interactionRange = 10f;

    public LayerMask pipeLayer;

    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetUIID()
    {
        return "paint-mode";
    }

    public override string GetEnglishName()
    {
        return "Paint mode";
    }

    public override bool ModeUpdate()
    {
        return false;
    }
}
