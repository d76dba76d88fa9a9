/*
 * Base for openable props such as crates and lockers. Update refreshes an optional item socket's
 * visuals while the prop exists. Disintegration queues an input action, and both its gate and its
 * reported cost are disintegrator charges.
 */
using UnityEngine;

public class OpenableBehavior : PropBehaviour, IDisintegrate
{
    public ItemSocket openSocket;

    public OpenableBehavior(PropPrototypeId id) : base(id)
    {
    }

    public override unsafe void Update()
    {
        // Props without a socket skip the world lookup entirely.
        if (openSocket == null) {
            return;
        }
        
        // Uses this instance's own prototype id, so each subclass checks its own type.
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, this.PropPrototypeId);
        
        if (prop == null)
        {
            return;
        }

        openSocket.UpdateVisuals();
    }

    public void Disintegrate(InteractionMode interactionMode)
    {
        // Only queues the request; the charge check lives in CanBeDisintegrated.
        SystemHolder.instance.inputActionManager.add(new DisintegrateData
        {
            prop = new PropNetworkIdentifier(this)
        });
    }

    public bool CanBeDisintegrated(InteractionMode interactionMode)
    {
        // Needs at least one charge in the world inventory.
        return SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.DisintegratorCharge) > 0;
    }

    public InventoryItemPrototypeId GetCost(InteractionMode interactionMode)
    {
        return InventoryItemPrototypeId.DisintegratorCharge;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
