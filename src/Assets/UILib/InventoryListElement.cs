using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Shows the contents of an inventory.
/// </summary>
public class InventoryListElement : VisualElement {
    /// <summary>
    /// UI factory.
    /// </summary>
    public new class UxmlFactory : UxmlFactory<InventoryListElement> { }

    private bool namesDisplayed = true;

    public InventoryListElement() {
    }

    /// <summary>
    /// Updates the display of the element.
    /// </summary>
    public void UpdateElement() {
        foreach (VisualElement element in this.hierarchy.Children()) {
            ((InventoryItemElement)element).UpdateItem();
        }
    }

    /// <summary>
    /// Toggles the names.
    /// </summary>
    public void ToggleNames() {
        namesDisplayed = !namesDisplayed;
        foreach (VisualElement element in this.hierarchy.Children()) {
            ((InventoryItemElement)element).SetNameVisibility(namesDisplayed); 
        }
    }
}
