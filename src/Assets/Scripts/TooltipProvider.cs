/// Implemented by what shows a tooltip when the crosshair is on its collider (see TooltipManagerElement).
public interface TooltipProvider
{
    TooltipElement createTooltip();

    void updateTooltip(TooltipElement tooltip);
}
