/*
 * Collectable prop bound to the CollectableHackSpike prototype; all behaviour comes from
 * CollectableItemBehavior.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class CollectableHackSpikeBehavior : CollectableItemBehavior
{
    public CollectableHackSpikeBehavior() : base(PropPrototypeId.CollectableHackSpike)
    {
    }
}
