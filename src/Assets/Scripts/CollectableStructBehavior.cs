/*
 * Collectable prop bound to the CollectableStruct prototype; all behaviour comes from
 * CollectableItemBehavior.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CollectableStructBehavior : CollectableItemBehavior
{
    public CollectableStructBehavior() : base(PropPrototypeId.CollectableStruct)
    {
    }
}
