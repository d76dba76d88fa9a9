/*
 * Minimal IInteractable that accepts interaction in every mode, always offers an enabled "Action
 * one" verb, and does nothing when interacted with.
 */
using UnityEngine;

public class InteractionTestBody : MonoBehaviour, IInteractable {
    public void GetPrimaryVerb(out string text, out bool actionEnabled) {
        text = "Action one";
        actionEnabled = true;
    }

    public void Interact(InteractionMode interactionMode) {
    }

    public bool IsInteractable(InteractionMode interactionMode) {
        return true;
    }

    public GameObject GetGameObject() {
        return this.gameObject;
    }
}
