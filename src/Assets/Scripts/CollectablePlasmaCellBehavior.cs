/*
 * Collectable prop bound to the CollectablePlasmaCell prototype; all behaviour comes from
 * CollectableItemBehavior.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CollectablePlasmaCellBehavior : CollectableItemBehavior
{
    public CollectablePlasmaCellBehavior() : base(PropPrototypeId.CollectablePlasmaCell)
    {
    }
}
