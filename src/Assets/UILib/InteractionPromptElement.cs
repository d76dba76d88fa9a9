/*
 * Builds a HUD button prompt from an icon element and an action label. setAction sets the label
 * text, toggles the disabled style class and hides the whole prompt when the text is empty.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class InteractionPromptElement : VisualElement {
    /// <summary>
    /// UI factory.
    /// </summary>
    public new class UxmlFactory : UxmlFactory<InteractionPromptElement> { }

    private Label actionLabel;
    private Sprite _icon;
    public Sprite icon {
        get {
            return _icon;
        }
        set {
            _icon = value;
            // The sprite is kept in _icon only for the getter. What shows on screen is the
            // background image of the child named "icon".
            this.Q<VisualElement>("icon").style.backgroundImage = new StyleBackground(value);
        }
    }

    /// <summary>
    /// Sets the action.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="enabled">Active/disabled state.</param>
    public void setAction(string text, bool enabled) {
        actionLabel.text = text;
        if (enabled) {
            actionLabel.RemoveFromClassList("button-prompt-disabled");
        }
        else {
            actionLabel.AddToClassList("button-prompt-disabled");
        }

        // An empty string collapses the element with DisplayStyle.None, so the constructor's
        // setAction("", true) leaves the prompt hidden until real text arrives.
        style.display = text != "" ? DisplayStyle.Flex : DisplayStyle.None;
    }

    public InteractionPromptElement() {
        var icon = new VisualElement() { name = "icon" };
        icon.AddToClassList("icon-32");
        icon.AddToClassList("prompt");
        Add(icon);

        actionLabel = new Label() { name = "action" };
        actionLabel.AddToClassList("hudtext");
        Add(actionLabel);

        setAction("", true);
    }
}
