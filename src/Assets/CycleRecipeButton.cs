/*
 * Machine part that offers a fixed "Cycle input type" verb and is always interactable. Using it
 * queues a CycleGoalSinkInputData action aimed at the prop that owns this part.
 */
using UnityEngine;

public class CycleRecipeButton : MachinePart, IInteractable
{

    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        actionEnabled = true;
        text = "Cycle input type";
    }

    public void Interact(InteractionMode interactionMode)
    {
        Debug.Log("Interacted with StackInput");
        // The change is not applied here. It is only queued as an input action that names the
        // owner's prop through a network identifier.
        SystemHolder.instance.inputActionManager.add(new CycleGoalSinkInputData()
        {
            goalSink = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()),
        });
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
