using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Shows an in-game location. Can toast itself automatically.
/// </summary>
public class LocationDisplayElement : VisualElement {
    /// <summary>
    /// UI factory.
    /// </summary>
    public new class UxmlFactory : UxmlFactory<LocationDisplayElement> { }

    private float lastChangedTime = 0.0f;
    private const float displaySeconds = 2f;

    public string location {
        get {
            return this.Query<Label>().First().text;
        }
        set {
            this.Query<Label>().First().text = value;
            ToastOut();
        }
    }
    public string subLocation {
        get {
            return this.Query<Label>().AtIndex(1).text;
        }
        set {
            this.Query<Label>().AtIndex(1).text = value;
            ToastOut();
        }
    }

    public LocationDisplayElement() {
        lastChangedTime = -1f;

        var title = new Label() { name = "location" };
        title.AddToClassList("hudtext-large");
        Add(title);

        Add(new Label() { name = "sub-location" });
    }

    /// <summary>
    /// Starts the Toast animation.
    /// </summary>
    private void ToastOut() {
        this.RemoveFromClassList("toast");
        lastChangedTime = Time.time;
    }

    /// <summary>
    /// Toasts back in.
    /// </summary>
    private void ToastIn() {
        this.AddToClassList("toast");
        lastChangedTime = -1f;
    }

    /// <summary>
    /// Updates the element by putting it back when an amount of time has elapsed.
    /// </summary>
    public void UpdateElement() {
        if (lastChangedTime > -1.0f && Time.time > lastChangedTime + displaySeconds) {
            ToastIn();
        }
    }
}
