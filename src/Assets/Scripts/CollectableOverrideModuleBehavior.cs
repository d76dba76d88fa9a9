/*
 * Collectable prop bound to the CollectableOverrideModule prototype; all behaviour comes from
 * CollectableItemBehavior.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CollectableOverrideModuleBehavior : CollectableItemBehavior
{
    public CollectableOverrideModuleBehavior() : base(PropPrototypeId.CollectableOverrideModule)
    {
    }
}
