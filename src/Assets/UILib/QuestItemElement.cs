/*
 * Shows a quest objective as a title label and a description label, with style classes marking
 * completion and off-screen state.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class QuestItemElement : VisualElement {
    /// <summary>
    /// UI factory.
    /// </summary>
    public new class UxmlFactory : UxmlFactory<QuestItemElement> { }

    private Label titleElement;

    public string title {
        get {
            return titleElement.text;
        }
        set {
            titleElement.text = value;
        }
    }
    public string description {
        get {
            // The description is found as the second Label child, so the title label has to stay
            // first.
            return this.Query<Label>().AtIndex(1).text;
        }
        set {
            this.Query<Label>().AtIndex(1).text = value;
            // An empty description hides its label. The constructor's description = "" therefore
            // starts the element with only the title visible.
            this.Query<Label>().AtIndex(1).style.display = value != "" ? DisplayStyle.Flex : DisplayStyle.None;
        }
    }

    public QuestItemElement() {
        titleElement = new Label() { text = "Quest objective" };
        titleElement.AddToClassList("quest-item-title");
        titleElement.AddToClassList("hudtext-large");
        Add(titleElement);

        var descriptionElement = new Label();
        descriptionElement.AddToClassList("quest-item-description");
        Add(descriptionElement);

        description = "";
    }

    public void setCompleted(bool done) {
        if (done) {
            titleElement.AddToClassList("quest-item-title-completed");
        }
        else {
            titleElement.RemoveFromClassList("quest-item-title-completed");
        }
    }

    /// <summary>
    /// Only adds a style class; the element stays in the hierarchy and SetOnScreen removes the
    /// class again.
    /// </summary>
    public void SetOffScreen() {
        AddToClassList("offscreen");
    }

    public void SetOnScreen() {
        RemoveFromClassList("offscreen");
    }
}
