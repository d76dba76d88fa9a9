/*
 * Shows one pipe model for a broken-pipe prop: after the base reset, the pipe object whose array
 * index equals the prop's junk mesh index is enabled and the rest disabled.
 */
using UnityEngine;

public class BrokenPipeBehaviour : PropBehaviour
{
    public GameObject[] pipeObjects;
    public int meshIndex;

    public BrokenPipeBehaviour() : base(PropPrototypeId.BrokenPipe)
    {
    }

    public override unsafe void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);
        Prop* prop = SystemHolder.instance.world.tryGet(propHandle, PropPrototypeId.BrokenPipe);

        // A stored index outside the array leaves every pipe object disabled.
        for (int i = 0; i < this.pipeObjects.Length; i++) {
            this.pipeObjects[i].SetActive(prop->data.junk.meshIndex == i);
        }
    }
}
