using NesScripts.Controls.PathFind;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Element for showing the correctness of a pump connection point.
/// </summary>
public class ConnectionPointStatusElement : VisualElement {
    /// <summary>
    /// UI factory.
    /// </summary>
    public new class UxmlFactory : UxmlFactory<ConnectionPointStatusElement> { }

    private bool correctness; //The current correctness value.
    private bool initialized; //If the status bit has been initialized yet.

    public string direction {
        get {
            return this.Q<Label>("direction").text;
        }
        set {
            this.Q<Label>("direction").text = value;
        }
    }
    public string fluid {
        get {
            return this.Q<Label>("fluid").text;
        }
        set {
            this.Q<Label>("fluid").text = value;
        }
    }
    public string msg {
        get {
            return this.Q<Label>("status").text;
        }
        set {
            this.Q<Label>("status").text = value;
        }
    }

    public ConnectionPointStatusElement() {
        Add(new Label() { name="direction" });
        Add(new Label() { name="fluid" });
        Add(new Label() { name="status" });
    }

    /// <summary>
    /// Sets the status.
    /// </summary>
    /// <param name="state">The correctness of the element.</param>
    public void SetCorrectness(bool state) {
        if (state == this.correctness && this.initialized) return;

        this.Q<Label>("status").RemoveFromClassList("incorrect");
        this.Q<Label>("status").RemoveFromClassList("correct");
        this.Q<Label>("status").AddToClassList(state ? "correct" : "incorrect");
        this.correctness = state;
        this.initialized = true;
    }
}
