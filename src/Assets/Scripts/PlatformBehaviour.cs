/*
 * Draws one platform in a chain linked through previous and next handles. A strip object spans
 * from this platform toward the next, pulled in at both ends. The landing is turned to face the
 * lower neighbour. Visuals refresh every twelfth tick, offset by instance id. resetVisualisation
 * also refreshes both neighbours, whose strips and landings depend on this platform.
 */
using System;
using UnityEngine;

public class PlatformBehaviour : PropBehaviour
{
	public GameObject strip;
    public GameObject landing;

    public PlatformBehaviour() : base(PropPrototypeId.Platform)
    {
    }

    public void Update()
    {
        ulong mod = 12;
        // Spreads refreshes over frames: a remainder of 5 runs on ticks 5, 17, 29 and so on.
        if ((ulong)gameObject.GetInstanceID() % mod != SystemHolder.instance.world.data.currentTick % mod) return;

        updateVisuals();
	}

    private unsafe Prop* tryGetPlatform(PropHandle handle)
    {
        return SystemHolder.instance.world.tryGet(handle, PropPrototypeId.Platform);
    }

    public override unsafe void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);

        // update the renderer of this platform
        updateVisuals();

        Prop* prop = tryGetPlatform(propHandle);
        // The neighbours are refreshed because their strip and landing depend on where this
        // platform is.
        PlatformBehaviour nextBehaviour = SystemHolder.instance.syncer.propSyncer.tryGet(prop->data.platform.next) as PlatformBehaviour;
        PlatformBehaviour previousBehaviour = SystemHolder.instance.syncer.propSyncer.tryGet(prop->data.platform.previous) as PlatformBehaviour;

        // update other renderers
        if (nextBehaviour != null) {
            nextBehaviour.updateVisuals();
        }

        if (previousBehaviour != null) {
            previousBehaviour.updateVisuals();
        }
    }

    private unsafe void updateVisuals()
    {
        // If one input is null it returns the other; on equal heights it returns w.
        static Prop* getLowerPlatform(Prop* v, Prop* w) {
            if (v == null) return w;
            if (w == null) return v;
            if (v->position.y < w->position.y) {
                return v;
            } else {
                return w;
            }
        }

        Prop* current = null;
        Prop* next = null;
        Prop* previous = null;
        Prop* afterNext = null;

        current = tryGetPlatform(propHandle);

        if (current != null) {
            previous = tryGetPlatform(current->data.platform.previous);
            next = tryGetPlatform(current->data.platform.next);

            if (next != null) {
                afterNext = tryGetPlatform(next->data.platform.next);
            }
        }

        // With no next platform there is nothing to bridge, so the strip is hidden.
        if (current == null || next == null) {
            strip.SetActive(false);
        }

        // With no neighbour at all, the landing keeps its rotation.
        if (current == null || (next == null && previous == null)) {
            return;
        }

        Prop* lowerPlatform = getLowerPlatform(next, previous);
        SUtil.ReleaseAssert(lowerPlatform != null); // next and previous cannot both be null here

        if (next != null) {
            Prop* lowerOfCurrentAndAfterNext = getLowerPlatform(current, afterNext);

            Vector3 pos0 = next->position;
            Vector3 pos1 = current->position;
            float pos0Dist = 0.5f;
            float pos1Dist = 0.5f;
            Vector3 posDiff0 = current->position - pos0;
            // Height is dropped, so the strip ends are moved in only sideways.
            posDiff0.y = 0;
            posDiff0.Normalize();
            Vector3 posDiff1 = pos0 - current->position;
            posDiff1.y = 0;
            posDiff1.Normalize();

            // A null afterNext also picks current here, so the strip's far end is pulled in 0.9.
            if (lowerOfCurrentAndAfterNext == current) {
                pos0Dist = 0.9f;
            }

            if (lowerPlatform == next) {
                pos1Dist = 0.9f;
            }

            // Example: current at (0,0,0) and next at (4,1,0) with both insets 0.5 give ends
            // (0.5,0,0) and (3.5,1,0), a strip about 3.16 long.
            pos0 += posDiff0 * pos0Dist;
            pos1 += posDiff1 * pos1Dist;

            strip.SetActive(true);
            strip.transform.position = pos1;
            strip.transform.LookAt(pos0);
            strip.transform.localScale = new Vector3(1f, 1f, Vector3.Distance(pos1, pos0));
        }

        Quaternion quaternion = Quaternion.LookRotation(lowerPlatform->position - current->position);
        Vector3 euler = landing.transform.eulerAngles;
        // Only the yaw is changed; pitch and roll stay as they were.
        euler.y = quaternion.eulerAngles.y;
        landing.transform.eulerAngles = euler;
    }
}
