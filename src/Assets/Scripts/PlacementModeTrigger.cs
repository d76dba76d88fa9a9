/*
 * An interactable button that starts placing one prop prototype. It is usable only when the
 * enabling research is unlocked and the inventory holds at least the prop's craft cost in
 * Obtainium. Interact hands the prototype to the scene's ObjectPlacerInteraction and switches to
 * that mode. Update works out the state every frame and shows the matching available, can't-afford
 * or locked object. The tooltip is built once from the prototype.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PlacementModeTrigger : MonoBehaviour, IInteractable, TooltipProvider
{
    public PropPrototypeId whatToPlace;
    public ResearchId enablingResearch = ResearchId.Base;

    public GameObject availableObject, lockedObject, cantAffordGameObject;
    public int lastState;

    void OnEnable()
    {
        // Each time the object is enabled, the indicators are reset with a forced update; the next
        // Update sets the real state.
        SetState(-1, true);
    }


    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        text = "Start Placing";

        var world = SystemHolder.instance.world;
        WorldData worldData = world.data;
        // The same test as IsInteractable; the two have to change together.
        actionEnabled = worldData.researchData.getUnlocked(enablingResearch) && worldData.inventory.getCount(InventoryItemPrototypeId.Obtainium) >= PropPrototypes.instance[whatToPlace].craftCost;
    }

    public void Interact(InteractionMode interactionMode)
    {
        ObjectPlacerInteraction objectPlacer = FindObjectOfType<ObjectPlacerInteraction>();
        // These are set before the mode switch, so the placer already knows what to place when it
        // becomes active.
        objectPlacer.cameFromSuperTool = true;
        objectPlacer.currentlyPlacing = whatToPlace;
        FindObjectOfType<InteractionModeSelector>().SkipToMode(objectPlacer);
    }
    public bool IsInteractable(InteractionMode interactionMode)
    {
        var world = SystemHolder.instance.world;
        WorldData worldData = world.data;
        return worldData.researchData.getUnlocked(enablingResearch) && worldData.inventory.getCount(InventoryItemPrototypeId.Obtainium) >= PropPrototypes.instance[whatToPlace].craftCost;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    void Update()
    {
        World world = SystemHolder.instance.world;
        int obtainiumInRecipe = PropPrototypes.instance[whatToPlace].craftCost;

#pragma warning disable IDE0004 // Remove Unnecessary Cast
        // A lock takes priority over inventory. Example: unlocked research with 5 Obtainium and a
        // cost of 8 gives HasNotEnough.
        int newState = !world.data.researchData.getUnlocked(enablingResearch)
            ? (int)CostIndicatorState.Locked
            : world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) >= obtainiumInRecipe
                ? (int)CostIndicatorState.HasEnough
                : (int)CostIndicatorState.HasNotEnough;
#pragma warning restore IDE0004 // Remove Unnecessary Cast

        SetState(newState);
    }

    void SetState(int newState, bool force = false)
    {
        if (newState != lastState || force)
        {
            lastState = newState;
        }

        // These SetActive calls run on every call, whatever lastState holds, so the object
        // matching newState is the only one shown.
        if (availableObject != null)
        {
            availableObject.SetActive(newState == (int)CostIndicatorState.HasEnough);
        }
        if (cantAffordGameObject != null)
        {
            cantAffordGameObject.SetActive(newState == (int)CostIndicatorState.HasNotEnough);
        }
        if (lockedObject != null)
        {
            lockedObject.SetActive(newState == (int)CostIndicatorState.Locked);
        }

    }

    public TooltipElement createTooltip()
    {
        TooltipElement element = new TooltipElement();
        PropPrototypes.AddPropTooltipWithCostAndTech(element, whatToPlace, enablingResearch, PropPrototypes.instance[whatToPlace].craftCost);
        return element;
    }
    public void updateTooltip(TooltipElement tooltip)
    {

    }
}
