/*
 * Binds the SourceSmall prototype to an editor-only fluid type, by default FixFoam, and exposes
 * its prop handle.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;

public class SourceSmallBehaviour : PropBehaviour {
    [FormerlySerializedAs("fluidType")]
    public FluidPrototypeId editorOnly_fluidType = FluidPrototypeId.FixFoam;

    public SourceSmallBehaviour() : base(PropPrototypeId.SourceSmall) {
    }

    public PropHandle GetHandle() {
        return propHandle;
    }
}
