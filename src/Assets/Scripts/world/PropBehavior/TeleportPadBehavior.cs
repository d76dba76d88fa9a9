/*
 * Teleports the player between pads of the same group. Update caches whether node 0 is satisfied,
 * which drives the verb text and its enabled flag, and colours the pad once by group. Interact
 * rechecks the node, then scans every prop slab for another allocated pad in the same group and
 * moves the player to the first one found.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class TeleportPadBehavior : PropBehaviour, IInteractable {
    [FormerlySerializedAs("group")]
    public int editorOnly_group;
    [FormerlySerializedAs("fluidRequired")]
    public FluidPrototypeId editorOnly_fluidRequired;
    /// <summary>
    /// Cached each Update from node 0, and read only by GetPrimaryVerb.
    /// </summary>
    private bool satisfied;

    public Material[] groupMaterials;
    private bool matSet = false;

    public TeleportPadBehavior() : base(PropPrototypeId.TeleportPad) {
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled)
    {
        text = satisfied ? "Teleport" : "Cannot teleport (not connected)";
        actionEnabled = satisfied;
    }

    public unsafe void Interact(InteractionMode interactionMode)
    {
        var thisPad = propHandle.p;
        // Interact reads the node directly instead of the cached flag, so a pad that has lost its
        // connection does nothing.
        if (!thisPad->getNode(0).p->satisfied) {
            return;
        }

        var world = SystemHolder.instance.world;
        // Linear scan over all slabs. The first allocated pad that shares this group and is not
        // this pad becomes the destination.
        for (int i = 0; i < world.props.slabs.size; ++i) {
            var p = world.props.slabs.get(i);
            if (p->slabHeader.allocated && p->prototypeId == PropPrototypeId.TeleportPad && p->data.telepad.group == thisPad->data.telepad.group && p != thisPad) {
                SystemHolder.instance.playerObject.teleport(p->position, Vector3.zero);

                return;
            }
        }
        SUtil.ReleaseAssert(false, "A player interacted with a pad and no destinations were found, this should never happen");
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public override unsafe void Update() {
        base.Update();

        var prop = propHandle.p;

        // Materials are applied once, on the first Update. The group value indexes groupMaterials,
        // so it must be below the array's length.
        if (!matSet) {
            matSet = true;
            foreach (var meshRenderer in GetComponentsInChildren<MeshRenderer>()) {
                meshRenderer.material = groupMaterials[prop->data.telepad.group];
            }
        }

        satisfied = SystemHolder.instance.world.get(prop->getNode(0))->satisfied;
    }
}
