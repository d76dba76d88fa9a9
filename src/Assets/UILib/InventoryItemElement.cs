/*
 * Shows one inventory entry as an icon, a count label and a title label, and briefly flags changes
 * to the count. Setting quantity compares the new value with the last one set, puts an "up" or
 * "down" class on both labels and records the time. UpdateItem, which
 * InventoryListElement.UpdateElement calls for each child, clears those classes once 0.2 seconds
 * have passed. Label order matters: the first Label is always the count and the second the title.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Mirrors an InventoryItem showing its attributes.
/// </summary>
public class InventoryItemElement : VisualElement {
    /// <summary>
    /// UI factory.
    /// </summary>
    public new class UxmlFactory : UxmlFactory<InventoryItemElement> { }

    /// <summary>
    /// Holds the last quantity set, not the parsed label text. It starts at 0, matching the
    /// constructor's "0".
    /// </summary>
    private int oldValue = 0;
    private float lastChangedTime = 0.0f;
    private const float changeTime = 0.2f;

    protected Sprite _icon;
    public Sprite icon {
        get {
            return _icon;
        }
        set {
            _icon = value;
            this.Q<VisualElement>("icon").style.backgroundImage = new StyleBackground(value);
        }
    }
    public int quantity {
        get {
            // Reads the count back by parsing the label text, which SetValue always writes as a
            // plain integer.
            return int.Parse(this.Query<Label>().First().text);
        }
        set {
            SetValue(value);
        }
    }
    public string title {
        get {
            return this.Query<Label>().AtIndex(1).text;
        }
        set {
            this.Query<Label>().AtIndex(1).text = value;
        }
    }

    public InventoryItemElement() {
        var icon = new VisualElement() { name = "icon" };
        icon.AddToClassList("icon-16");
        Add(icon);

        var count = new Label() { name = "count" };
        count.text = "0";
        Add(count);

        Add(new Label() { name = "title" });
    }

    private void SetValue(int newValue) {
        var count = this.Query<Label>().First();
        var title = this.Query<Label>().AtIndex(1);
        // Example: going from 3 to 5 adds "up" and removes "down". Setting 5 again matches neither
        // branch, so the classes and timestamp stay as they were.
        if (newValue > oldValue) {
            count.AddToClassList("up");
            count.RemoveFromClassList("down");
            title.AddToClassList("up");
            title.RemoveFromClassList("down");
            lastChangedTime = Time.time;
        }
        if (newValue < oldValue) {
            count.AddToClassList("down");
            count.RemoveFromClassList("up");
            title.AddToClassList("down");
            title.RemoveFromClassList("up");
            lastChangedTime = Time.time;
        }
        oldValue = newValue;
        count.text = newValue.ToString();
    }

    public void UpdateItem() {
        // -1 marks that no highlight is pending, so the classes are removed once per change
        // instead of on every call.
        if (lastChangedTime > -1.0f && Time.time > lastChangedTime + changeTime) {
            this.Query<Label>().First().RemoveFromClassList("up");
            this.Query<Label>().First().RemoveFromClassList("down");
            this.Query<Label>().AtIndex(1).RemoveFromClassList("up");
            this.Query<Label>().AtIndex(1).RemoveFromClassList("down");
            lastChangedTime = -1.0f;
        }
    }

    public void SetNameVisibility(bool state) {
        this.Query<Label>().AtIndex(1).style.display = state ? DisplayStyle.Flex : DisplayStyle.None;
    }
}
