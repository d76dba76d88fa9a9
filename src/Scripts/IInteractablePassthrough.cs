/*
 * Forwards each IInteractable call made on this object to the IInteractable component on target,
 * so interactions aimed here act on that other object.
 */
using UnityEngine;

public class IInteractablePassthrough : MonoBehaviour, IInteractable
{
    public GameObject target;

    private void Awake()
    {
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        // The lookup runs on every call, so target must be assigned and must carry an
        // IInteractable.
        target.GetComponent<IInteractable>().GetPrimaryVerb(out text, out actionEnabled);
    }

    public void Interact(InteractionMode interactionMode)
    {
        target.GetComponent<IInteractable>().Interact(interactionMode);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return target.GetComponent<IInteractable>().IsInteractable(interactionMode);
    }

    public GameObject GetGameObject()
    {
        return target.GetComponent<IInteractable>().GetGameObject();
    }
}
