/*
 * A two-label element showing a title and a status, with the status styled as correct or
 * incorrect. The properties look up the labels by name on every access, and SetCorrectness swaps
 * the style classes only when the state actually changes.
 */
using UnityEngine.UIElements;
using VisualElements;

public class StatusElement : VisualElement
{
    bool correctness;
    bool initialized;

    public string title
    {
        get => this.Q<Label>("title").text;
        set => this.Q<Label>("title").text = value;
    }

    public string status
    {
        get => this.Q<Label>("status").text;
        set => this.Q<Label>("status").text = value;
    }

    public StatusElement()
    {
        this.Add(new Label() { name = "title" });
        this.Add(new Label() { name = "status" });
    }

    public void SetCorrectness(bool state)
    {
        // initialized forces the first call to apply a class even when state equals the default
        // false.
        if (state == correctness && initialized)
        {
            return;
        }

        this.Q<Label>("status").RemoveFromClassList("incorrect");
        this.Q<Label>("status").RemoveFromClassList("correct");
        this.Q<Label>("status").AddToClassList(state ? "correct" : "incorrect");

        correctness = state;
        initialized = true;
    }

    public new class UxmlFactory : UxmlFactory<StatusElement>
    { }
}
