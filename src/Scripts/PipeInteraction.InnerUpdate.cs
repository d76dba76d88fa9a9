/*
 * Drives the pipe tool. With no start point, it offers to start a pipe at a free end, detach or
 * remove a pipe, or remove a broken pipe. While building, it previews a pipe to another point or a
 * surface, shows a refusal or the cost, and on left click queues a connect or sphere-placement
 * action. These methods change the world only by queuing actions on the input action manager, so a
 * placed sphere shows up on a later call, and pipePlacementStep covers that wait.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PipeInteraction
{
    // true if it triggered a mode change
    private unsafe bool InnerUpdate()
    {
        World world = SystemHolder.instance.world;
        // Both prompts are blanked on every call, so a branch that sets none leaves none showing.
        gameHud.ChangeLeftClickPrompt("");
        gameHud.ChangeRightClickPrompt("");
        // Null when no start is held or tryGet finds no point for the handle. In the second case a
        // handle is still set, and UpdateNotBuilding clears it.
        ConnectionPoint* from = buildingFromHandle?.tryGet(world);
        // pipePlacementStep 1: a sphere was placed from `from`; once it is there, go on from its free point
        if (pipePlacementStep == 1 && from != null && world.tryGet(from->connectedTo) != null)
        {
            pipePlacementStep = 0;
            // Walks from the linked point to its node, then from that node to its prop. The step
            // resets even when that prop is not a sphere, and building then stays on the old
            // point.
            Node* sphere = world.get(world.get(from->connectedTo)->owner);
            if (world.get(sphere->owner)->prototypeId == PropPrototypeId.IntermediatePipeSphere)
            {
                from = world.get(sphere->getConnectionPoint(1));
                buildingFromHandle = new ConnectionPointNetworkIdentifier(world, from);
            }
        }
        if (from == null)
        {
            return UpdateNotBuilding(world);
        }

        temporaryPipeBody.fromPos = from->getPosition(world);
        UpdateCurrentPipeEndpoint();
        gameHud.ChangeRightClickPrompt("Cancel");
        if (InputFixed.GetMouseButtonDown(1))
        {
            StopBuilding();
            return true;
        }
        // Transforms the clearance test leaves out: the start point's body and prop, plus the
        // target's when connecting, since the pipe's ends meet them.
        List<Transform> froms = new List<Transform>();
        AddTransforms(froms, from->getHandleToSelf());
        ConnectionPointBody endBody = CheckPipeEndUnderCursor();
        ConnectionPoint* to = endBody != null ? endBody.getConnectionPoint() : null;
        Utils.PlacementInfo surface = Utils.GetAttachSurfaceAtCursor(interactionRange);
        string verb;
        string refusal;
        // Pointing at the start point itself gives to == from. That fails both tests and lands in
        // the last branch with an invalid preview.
        if (to != null && to != from)
        {
            temporaryPipeBody.toPos = to->getPosition(world);
            AddTransforms(froms, to->getHandleToSelf());
            verb = "Connect pipe";
            refusal = PipeLogic.refusal(world, from, to, temporaryPipeBody.toPos, maxPipeLength, DEBUG_NO_COST);
        }
        else if (to == null && surface.valid && (surface.placeTypes & PlacementTargetProvider.PlacementTypes.Pipes) != 0
            && SystemHolder.instance.playerObject.raycastHits[0].collider.GetComponent<PlacementTargetProvider>() != null)
        {
            // the sphere rests on the surface
            temporaryPipeBody.toPos = surface.position + surface.normal * Constants.pipeTypeRadii[from->pipeType];
            // For the sphere position above: with Standard's 0.25 radius, a floor hit at y = 1
            // with an upward normal gives a centre at y = 1.25.
            verb = "Place pipe";
            refusal = PipeLogic.refusal(world, from, null, temporaryPipeBody.toPos, maxPipeLength, DEBUG_NO_COST);
        }
        else
        {
            UpdatePipeMeshMaterial(good: false);
            return false;
        }
        // The path is tested only when PipeLogic raised no refusal, so "Path blocked" never hides
        // another reason.
        if (refusal == null && !PipePathIsClear(froms.ToArray(), temporaryPipeBody.fromPos, temporaryPipeBody.toPos, Constants.pipeTypeRadii[from->pipeType]))
        {
            refusal = "Path blocked";
        }
        UpdatePipeMeshMaterial(refusal == null);
        // Cost comes from the preview's length, or is 0 under DEBUG_NO_COST. The prompt shows it
        // only when there is no refusal, e.g. "Place pipe (12 Obtainium)".
        int cost = DEBUG_NO_COST ? 0 : PipeLogic.cost(temporaryPipeBody.CurrentPipeLength());
        gameHud.ChangeLeftClickPrompt(refusal ?? $"{verb} ({cost} Obtainium)", refusal == null);
        if (refusal != null || !InputFixed.GetMouseButtonDown(0))
        {
            return false;
        }
        if (to != null)
        {
            // The connection is only queued here, and building stops at once.
            SystemHolder.instance.inputActionManager.add(new ConnectPipeData
            {
                a = buildingFromHandle.Value,
                b = new ConnectionPointNetworkIdentifier(world, to),
                noCost = DEBUG_NO_COST
            });
            StopBuilding();
        }
        else
        {
            SystemHolder.instance.inputActionManager.add(new PlacePipeSphereData
            {
                from = buildingFromHandle.Value,
                position = temporaryPipeBody.toPos,
                noCost = DEBUG_NO_COST
            });
            // Building goes on from the same point until the step-1 block at the top sees the
            // sphere linked and moves the start onto it.
            pipePlacementStep = 1;
        }
        return true;
    }

    private unsafe bool UpdateNotBuilding(World world)
    {
        // Runs on every call without a live start point: it clears a stale handle, resets the step
        // and drops the preview.
        StopBuilding();
        if (cameFromSuperTool)
        {
            // When the tool was entered from the super tool, it hands control back to mode 0 as
            // soon as no pipe is being built.
            Object.FindObjectOfType<InteractionModeSelector>().SkipToMode(0);
            return false;
        }
        ConnectionPointBody endBody = CheckPipeEndUnderCursor();
        ConnectionPoint* end = endBody != null ? endBody.getConnectionPoint() : null;
        // Only an end whose connectedTo resolves to nothing can start a pipe. A connected end
        // falls through to the pipe checks, which first turn the highlight off.
        if (end != null && world.tryGet(end->connectedTo) == null)
        {
            StartHighlightingPipeEnd(endBody);
            gameHud.ChangeLeftClickPrompt("Start pipe");
            if (InputFixed.GetMouseButtonDown(0))
            {
                buildingFromHandle = new ConnectionPointNetworkIdentifier(world, end);
                StopHighlightingPipeEnd();
                return true;
            }
            return false;
        }
        StopHighlightingPipeEnd();
        PipeHit pipeHit = CheckPipeUnderCursor();
        if (pipeHit.actual)
        {
            gameHud.ChangeLeftClickPrompt("Detach pipe");
            gameHud.ChangeRightClickPrompt("Remove pipe");
            // Left click detaches and right click removes, and both send the hit's farthest point.
            // A detach also keeps that point as the start, so the next call goes on building from
            // it.
            bool detach = InputFixed.GetMouseButtonDown(0);
            if (detach || InputFixed.GetMouseButtonDown(1))
            {
                ConnectionPointNetworkIdentifier farthest = new ConnectionPointNetworkIdentifier(world, world.get(pipeHit.farthest));
                SystemHolder.instance.inputActionManager.add(new RemovePipeData { point = farthest, detach = detach });
                buildingFromHandle = detach ? farthest : null;
                return true;
            }
            return false;
        }
        FirstPersonController playerObject = SystemHolder.instance.playerObject;
        // Only the first raycast hit counts, and only when it is nearer than interactionRange.
        BrokenPipeBehaviour brokenPipe = playerObject.raycastHitsCount > 0 && playerObject.raycastHits[0].distance < interactionRange
            ? playerObject.raycastHits[0].collider.GetComponentInParent<BrokenPipeBehaviour>() : null;
        if (brokenPipe != null)
        {
            gameHud.ChangeRightClickPrompt("Remove broken pipe");
            if (InputFixed.GetMouseButtonDown(1))
            {
                SystemHolder.instance.inputActionManager.add(new RemoveBrokenPipeData { prop = new PropNetworkIdentifier(brokenPipe) });
                return true;
            }
        }
        return false;
    }

    private void StopBuilding()
    {
        buildingFromHandle = null;
        pipePlacementStep = 0;
        temporaryPipeBody.invalidate();
    }

    // the point's body and its prop, which the pipe's path may touch
    private unsafe void AddTransforms(List<Transform> transforms, ConnectionPointHandle point)
    {
        // Either lookup may give null. Only the ones found are added, so the clearance test then
        // leaves out fewer objects.
        ConnectionPointBody body = SystemHolder.instance.syncer.propSyncer.tryGet(point);
        PropBehaviour prop = SystemHolder.instance.syncer.propSyncer.tryGet(SystemHolder.instance.world.get(point.p->owner)->owner);
        if (body != null)
        {
            transforms.Add(body.transform);
        }
        if (prop != null)
        {
            transforms.Add(prop.transform);
        }
    }
}
