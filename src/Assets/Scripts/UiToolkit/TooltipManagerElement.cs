/*
 * Shows a tooltip for whatever the player's crosshair points at, and update is meant to run every
 * frame. When the TooltipProvider under the crosshair changes, the old tooltip is cleared and the
 * new provider creates a fresh one. While the provider stays the same, the existing tooltip is
 * only refreshed through updateTooltip.
 */
using UnityEngine;
using UnityEngine.UIElements;
using VisualElements;

public class TooltipManagerElement : VisualElement
{
    TooltipProvider previousTooltipProvider;
    TooltipElement currentTooltip;

    public void update()
    {
        var tooltipProvider = getTooltipProviderUnderCrosshair();

        // A changed provider, including a change to nothing, removes the old tooltip.
        if (this.currentTooltip != null && tooltipProvider != previousTooltipProvider)
        {
            this.currentTooltip = null;
            this.Clear();
        }

        if (tooltipProvider != null && tooltipProvider != this.previousTooltipProvider)
        {
            currentTooltip = tooltipProvider.createTooltip();
            this.Add(currentTooltip);
        }

        // A tooltip that is still present here belongs to the current provider, either unchanged
        // since the last frame or just created above, so refreshing through tooltipProvider is
        // consistent.
        if (this.currentTooltip != null)
        {
            tooltipProvider.updateTooltip(currentTooltip);
        }

        previousTooltipProvider = tooltipProvider;
    }

    TooltipProvider getTooltipProviderUnderCrosshair()
    {
        var fpc = SystemHolder.instance.playerObject;

        // Only the first recorded raycast hit is considered, and only when it lies within 5 units.
        if (fpc.raycastHitsCount == 0 || fpc.raycastHits[0].distance > 5f)
        {
            return null;
        }

        var provider = fpc.raycastHits[0].collider.GetComponent<TooltipProvider>();
        if (provider != null)
        {
            return provider;
        }

        return null;
    }
}
