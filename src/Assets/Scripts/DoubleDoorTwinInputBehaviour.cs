/*
 * Twin-input double door that adds a second editor-set fluid.
 */
using UnityEngine.Serialization;

public class DoubleDoorTwinInputBehaviour : InputDoorBehaviour
{
    /// <summary>
    /// Keeps values saved under secondNeeded.
    /// </summary>
    [FormerlySerializedAs("secondNeeded")]
    public FluidPrototypeId editorOnly_secondNeeded;

    public DoubleDoorTwinInputBehaviour() : base(PropPrototypeId.DoorDoubleTwinInput)
    {
    }
}
