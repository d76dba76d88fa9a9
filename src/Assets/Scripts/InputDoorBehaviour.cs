/*
 * Abstract door base holding an editor-set fluid type, Spark by default.
 */
using UnityEngine.Serialization;

public abstract class InputDoorBehaviour : DoorBehaviour
{
    /// <summary>
    /// Keeps values saved under neededType.
    /// </summary>
    [FormerlySerializedAs("neededType")]
    public FluidPrototypeId editorOnly_neededType = FluidPrototypeId.Spark;

    protected InputDoorBehaviour(PropPrototypeId propPrototypeId) : base(propPrototypeId)
    {
    }
}
