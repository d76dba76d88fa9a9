using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Tooltip element.
/// </summary>
public class TooltipElement : VisualElement {
}
