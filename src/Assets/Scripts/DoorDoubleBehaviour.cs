/*
 * Double door prop: InputDoorBehaviour constructed with the DoorDouble prototype id.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DoorDoubleBehaviour : InputDoorBehaviour
{
    public DoorDoubleBehaviour() : base(PropPrototypeId.DoorDouble)
    {
    }
}
