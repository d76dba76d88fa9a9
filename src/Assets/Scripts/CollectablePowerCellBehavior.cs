/*
 * Collectable prop bound to the CollectablePowerCell prototype; all behaviour comes from
 * CollectableItemBehavior.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CollectablePowerCellBehavior : CollectableItemBehavior
{
    public CollectablePowerCellBehavior() : base(PropPrototypeId.CollectablePowerCell)
    {
    }
}
