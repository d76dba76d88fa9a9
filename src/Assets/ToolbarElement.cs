/*
 * Keeps selectable children in a list beside the element tree. SelectByIndex counts only those
 * added through AddSelectableElementToArray, in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

namespace VisualElements
{
    /// A row of selectable icons (the interaction modes); the selected one carries the class "selected".
    public class ToolbarElement : VisualElement
    {
        List<VisualElement> selectableElements = new List<VisualElement>();

        public ToolbarElement()
        {
            AddToClassList("toolbar");
        }

        public void AddSelectableElementToArray(VisualElement element)
        {
            selectableElements.Add(element);
            Add(element);
        }

        public void SelectByIndex(int index)
        {
            for (int i = 0; i < selectableElements.Count; ++i)
            {
                selectableElements[i].RemoveFromClassList("selected");
            }
            // Every mark is removed first, so an index out of range, such as -1, leaves nothing
            // selected.
            if (index >= 0 && index < selectableElements.Count)
            {
                selectableElements[index].AddToClassList("selected");
            }
        }
    }
}
