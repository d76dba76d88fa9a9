/*
 * Refreshable loot behaviour bound to the ToolRack prototype, adding nothing else.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;
using Unity.Mathematics;
using TMPro;

public class ToolRackBehavior : RefreshableLootBehavior {
    public ToolRackBehavior() : base(PropPrototypeId.ToolRack) {}
}
