/*
 * Collectable prop bound to the CollectableGreenSlate prototype; all behaviour comes from
 * CollectableItemBehavior.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CollectableGreenSlateBehavior : CollectableItemBehavior
{
    public CollectableGreenSlateBehavior() : base(PropPrototypeId.CollectableGreenSlate)
    {
    }
}
