/*
 * Exposes an interaction that is always allowed and labelled "Open Secret Compartment";
 * interacting with it deactivates this GameObject.
 */
using UnityEngine;

public class SecretCompartment : MonoBehaviour,
    IInteractable
{
    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        text = "Open Secret Compartment";
        actionEnabled = true;
    }

    public void Interact(InteractionMode interactionMode)
    {
        // A deactivated object stays hidden until something reactivates it.
        gameObject.SetActive(false);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
