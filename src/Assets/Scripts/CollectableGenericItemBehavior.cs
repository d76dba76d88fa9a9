/*
 * Picks the child model for a generic collectable's item once. On the first Update, the child
 * named after the given item id is shown and child 0 is hidden.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CollectableGenericItemBehavior : CollectableItemBehavior
{
    public bool visSet;

    public CollectableGenericItemBehavior() : base(PropPrototypeId.CollectableGeneric)
    {
    }

    public override unsafe void Update()
    {
        base.Update();
        if (visSet) {
            return;
        }

        InventoryItemPrototypeId prototypeId = propHandle.p->data.collectable.givenItem;

        for (int i = 0; i < transform.childCount; i++) {
            // If no child name matches, child 0 stays shown and visSet is still set, so the search
            // never reruns.
            if (transform.GetChild(i).gameObject.name == prototypeId.ToString()) {
                transform.GetChild(0).gameObject.SetActive(false);
                transform.GetChild(i).gameObject.SetActive(true);
                break;
            }
        }

        visSet = true;
    }
}
