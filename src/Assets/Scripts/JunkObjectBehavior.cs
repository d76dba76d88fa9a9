/*
 * Junk prop that can be disintegrated and shows one of several meshes. Disintegration is allowed
 * when the needed item is None or the world inventory holds at least one. The needed item is
 * reported as the cost, and disintegration is queued as a DisintegrateData input action.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class JunkObjectBehavior : PropBehaviour, IDisintegrate
{
    /// <summary>
    /// Editor-only values; the runtime methods read the needed item and mesh index from the prop's
    /// junk data instead.
    /// </summary>
    [FormerlySerializedAs("givenItem")]
    public InventoryItemPrototypeId editorOnly_givenItem;
    
    [FormerlySerializedAs("neededItem")]
    public InventoryItemPrototypeId editorOnly_neededItem;

    public Mesh[] meshes;
    
    [FormerlySerializedAs("meshIndex")]
    public int editorOnly_meshIndex;

    public JunkObjectBehavior() : base(PropPrototypeId.JunkObject)
    {
    }

    public void Disintegrate(InteractionMode interactionMode)
    {
        SystemHolder.instance.inputActionManager.add(new DisintegrateData
        {
            prop = new PropNetworkIdentifier(this)
        });
    }

    public unsafe bool CanBeDisintegrated(InteractionMode interactionMode)
    {
        InventoryItemPrototypeId neededItem = propHandle.p->data.junk.neededItem;
        
        // None short-circuits the inventory lookup, so items with no cost are always allowed.
        return neededItem == InventoryItemPrototypeId.None || SystemHolder.instance.world.data.inventory.getCount(neededItem) > 0;
    }

    public unsafe InventoryItemPrototypeId GetCost(InteractionMode interactionMode)
    {
        return propHandle.p->data.junk.neededItem;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public override unsafe void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);
        
        int meshIndex = propHandle.p->data.junk.meshIndex;
        
        // The prop's mesh index must lie within meshes, or the array access throws.
        GetComponent<MeshFilter>().mesh = meshes[meshIndex];
    }
}
