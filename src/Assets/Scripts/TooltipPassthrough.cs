using UnityEngine;

/// <summary>
/// Mirrors another TooltipProvider.
/// Useful for when you want to put the tooltip collider somewhere specific.
/// </summary>
public class TooltipPassthrough : MonoBehaviour, TooltipProvider {
	/// <summary>
	/// The object to mirror.
	/// </summary>
	public GameObject target;
	private TooltipProvider targetReal; //The TooltipProvider instance attached to target.

	/// <summary>
	/// Cache targetReal.
	/// </summary>
	public void Awake() {
		SUtil.ReleaseAssert(target != null, "Target does not exist.");
		this.targetReal = target.GetComponent<TooltipProvider>();
		SUtil.ReleaseAssert(this.targetReal != null, "Target does not have a TooltipProvider.");
		if (target == null || this.targetReal == null) {
			Destroy(this); //Instaclose self
		}
	}

    /// <summary>
    /// Mirrors TooltipProvider.createTooltip.
    /// </summary>
    /// <returns>The result of target.createTooltip.</returns>
    public TooltipElement createTooltip() {
		return this.targetReal.createTooltip();
	}

    /// <summary>
    /// Mirrors TooltipProvider.updateTooltip.
    /// </summary>
    /// <param name="tooltip">The tooltip to update.</param>
    public void updateTooltip(TooltipElement tooltip) {
		this.targetReal.updateTooltip(tooltip);
	}
}
