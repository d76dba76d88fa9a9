/*
 * Collectable prop bound to the CollectableComponent prototype; all behaviour comes from
 * CollectableItemBehavior.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CollectableComponentBehavior : CollectableItemBehavior
{
    public CollectableComponentBehavior() : base(PropPrototypeId.CollectableComponent)
    {
    }
}
