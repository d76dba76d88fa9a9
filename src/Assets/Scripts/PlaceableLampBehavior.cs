/*
 * Player-placed lamp that can be moved and disintegrated at any time for no item cost.
 * Disintegration is queued as a DisintegrateData input action.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PlaceableLampBehavior : PropBehaviour, IAmMovable, IDisintegrate
{
    public PlaceableLampBehavior() : base(PropPrototypeId.PlaceableLamp)
    {
    }

    public PropHandle GetHandle()
    {
        return propHandle;
    }

    public override void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);

        // Re-enables the first Light on this object or its children on every reset; without a
        // Light this call throws.
        this.gameObject.GetComponentInChildren<Light>().enabled = true;
    }

    public void Disintegrate(InteractionMode interactionMode)
    {
        SystemHolder.instance.inputActionManager.add(new DisintegrateData
        {
            prop = new PropNetworkIdentifier(this)
        });
    }

    public bool CanBeDisintegrated(InteractionMode interactionMode)
    {
        return true;
    }

    public InventoryItemPrototypeId GetCost(InteractionMode interactionMode)
    {
        return InventoryItemPrototypeId.None;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
