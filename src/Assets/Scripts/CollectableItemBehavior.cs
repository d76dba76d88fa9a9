/*
 * Base for collectable item props. It offers an always-enabled "Take <item name>" verb and turns
 * an interaction into a queued CollectCollectableData action. Its tooltip describes the given
 * item, which is read from the prop's collectable data in the world.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Serialization;

public class CollectableItemBehavior : PropBehaviour, IInteractable, TooltipProvider
{
    /// <summary>
    /// The methods below read the given item from prop data, not from this field;
    /// FormerlySerializedAs keeps values saved under the old name.
    /// </summary>
    [FormerlySerializedAs("givenItem")]
    public InventoryItemPrototypeId editorOnly_givenItem = InventoryItemPrototypeId.GreenSlate;

    [FormerlySerializedAs("amount")]
    public int editorOnly_amount = 1;

    public CollectableItemBehavior(PropPrototypeId propPrototypeId) : base(propPrototypeId)
    {
    }

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        text = "Take " + InventoryItemPrototypes.instance[this.propHandle.p->data.collectable.givenItem].name;
        actionEnabled = true;
    }

    public void Interact(InteractionMode interactionMode)
    {
        // Collection is not applied here; it is queued as an input action that names this prop by
        // its network identifier.
        SystemHolder.instance.inputActionManager.add(new CollectCollectableData
        {
            prop = new PropNetworkIdentifier(this)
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

    public override unsafe TooltipElement createTooltip()
    {
        // A fresh tooltip is built instead of the base one, so no base sections appear.
        TooltipElement tooltip = new TooltipElement();

        Prop* prop = propHandle.p;

        InventoryItemPrototypes.instance.addItemTooltip(tooltip, prop->data.collectable.givenItem, false, false);

        return tooltip;
    }
}
