using UnityEngine;

/// Implemented by objects that the disintegrator tool can remove.
public interface IDisintegrate
{
    void Disintegrate(InteractionMode interactionMode);

    bool CanBeDisintegrated(InteractionMode interactionMode);

    InventoryItemPrototypeId GetCost(InteractionMode interactionMode);

    GameObject GetGameObject();
}
