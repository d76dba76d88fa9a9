/*
 * Binds the SourceSingle prototype to an editor-only fluid type and exposes its prop handle.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;

public class SourceSingleBehaviour : PropBehaviour {
    public FluidPrototypeId editorOnly_fluidType = FluidPrototypeId.Spark;

    public SourceSingleBehaviour() : base(PropPrototypeId.SourceSingle) {
    }

    public PropHandle GetHandle() {
        return propHandle;
    }
}
