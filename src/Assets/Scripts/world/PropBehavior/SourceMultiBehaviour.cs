/*
 * Binds the SourceMulti prototype to two item sockets and an editor-only fluid type, and exposes
 * its prop handle to other code.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Serialization;

public class SourceMultiBehaviour : PropBehaviour {
    public ItemSocket upgrade0;
    public ItemSocket upgrade1;
    [FormerlySerializedAs("fluidType")]
    public FluidPrototypeId editorOnly_fluidType = FluidPrototypeId.Spark;

    public SourceMultiBehaviour() : base(PropPrototypeId.SourceMulti) {
    }

    public PropHandle GetHandle() {
        return propHandle;
    }
}
