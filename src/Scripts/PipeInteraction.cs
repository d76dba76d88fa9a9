/*
 * Holds the pipe tool's state and its cursor queries. These find which pipe body, open pipe end or
 * broken pipe lies under the player's first ray hit, where the end of the pipe being drawn should
 * go, and whether a straight path is free of obstacles. A FakePipeBody instantiated in SetupMode
 * serves as the hologram for the pipe being drawn. ModeUpdate runs InnerUpdate and then rebuilds
 * that hologram's mesh while the mode is active, and DeactivateMode invalidates it and clears the
 * pipe start. SetupMode has to run first, because the other members dereference temporaryPipeBody.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

/**
Pipe-placing and manipulating tool.
*/
public partial class PipeInteraction : InteractionMode
{
    /// <summary>
    /// Result of CheckPipeUnderCursor: actual tells whether a pipe was hit, pipe is that body, and
    /// farthest is the connection point GetFarthestPointFromLocation picks for the hit point.
    /// </summary>
    private class PipeHit
    {
        public bool actual;

        public PipeBody pipe;

        public ConnectionPointHandle farthest;
    }

    public Camera mainCamera;

    public float interactionRange = 10f;

    /// <summary>
    /// Pipe end currently marked by the highlight helpers; null when none.
    /// </summary>
    private ConnectionPointBody highlighted;

    public float maxPipeLength = 20f;

    public GameObject pipeHologramPrefab;

    public Material goodPlacement;

    public Material badPlacement;

    /// <summary>
    /// Hologram pipe shown while placing; its end is moved by setting toPos.
    /// </summary>
    private FakePipeBody temporaryPipeBody;

    /// <summary>
    /// Connection point the pipe being drawn starts from; null when no pipe is being drawn.
    /// </summary>
    private ConnectionPointNetworkIdentifier? buildingFromHandle;

    public bool DEBUG_NO_COST;

    /// <summary>
    /// True between ActivateMode and DeactivateMode, and gates the per-frame mesh refresh in
    /// ModeUpdate.
    /// </summary>
    private bool selfActive;

    private int pipePlacementStep;

    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetUIID()
    {
        return "pipe-mode";
    }

    public override string GetEnglishName()
    {
        return "Pipe manipulation mode";
    }

    public override void SetupMode(VisualElement root)
    {
        base.SetupMode(root);
        SUtil.DebugAssert(pipeHologramPrefab != null);
        temporaryPipeBody = UnityEngine.Object.Instantiate(pipeHologramPrefab).GetComponent<FakePipeBody>();
        buildingFromHandle = null;
    }

    public override void ActivateMode()
    {
        base.ActivateMode();
        selfActive = true;
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        // Invalidating and then refreshing the mesh clears the hologram pipe right away, since
        // ModeUpdate stops refreshing once selfActive is false.
        temporaryPipeBody.invalidate();
        buildingFromHandle = null;
        temporaryPipeBody.refreshMesh();
        selfActive = false;
        // Leaving the mode also clears the flag recording that SuperTool opened it.
        cameFromSuperTool = false;
    }

    public override bool ModeUpdate()
    {
        bool result = InnerUpdate();
        if (selfActive)
        {
            temporaryPipeBody.refreshMesh();
        }
        return result;
    }

    public override bool ObjectOfInterestUnderCursor()
    {
        FirstPersonController playerObject = SystemHolder.instance.playerObject;
        // Reports interest when the first hit lies within interactDistance and is a pipe body, a
        // free pipe end or part of a broken pipe.
        if (playerObject.raycastHitsCount > 0 && playerObject.raycastHits[0].distance <= interactDistance && (CheckPipeUnderCursor().actual || CheckPipeEndUnderCursor() || playerObject.raycastHits[0].collider.GetComponentInParent<BrokenPipeBehaviour>() != null))
        {
            return true;
        }
        return false;
    }

    private unsafe ConnectionPointBody CheckPipeEndUnderCursor()
    {
        FirstPersonController playerObject = SystemHolder.instance.playerObject;
        if (playerObject.raycastHitsCount == 0)
        {
            return null;
        }
        // The range test is strict here, so a hit exactly at interactionRange is rejected.
        if (playerObject.raycastHits[0].distance >= interactionRange)
        {
            return null;
        }
        // A dedicated connection collider names its connection point directly.
        ConnectionInteractionCollider connectionCollider = playerObject.raycastHits[0].collider.GetComponent<ConnectionInteractionCollider>();
        if (connectionCollider != null)
        {
            return connectionCollider.GetConnectionPoint();
        }
        // For an intermediate sphere, node 0 of its prop has two connection points; the first
        // unconnected one is returned, and null when both are connected.
        IntermediatePipeSphereBehaviour sphere = playerObject.raycastHits[0].collider.GetComponentInParent<IntermediatePipeSphereBehaviour>();
        if (sphere != null)
        {
            Prop* prop = sphere.propHandle.p;
            Node* node = SystemHolder.instance.world.get(prop->getNode(0));
            ConnectionPoint* firstPoint = SystemHolder.instance.world.get(node->getConnectionPoint(0));
            ConnectionPoint* secondPoint = SystemHolder.instance.world.get(node->getConnectionPoint(1));
            if (firstPoint->connectedTo == ConnectionPointHandle.Null)
            {
                return firstPoint->body();
            }
            if (secondPoint->connectedTo == ConnectionPointHandle.Null)
            {
                return secondPoint->body();
            }
        }
        return null;
    }

    private PipeHit CheckPipeUnderCursor()
    {
        FirstPersonController playerObject = SystemHolder.instance.playerObject;
        PipeHit pipeHit = new PipeHit();
        if (playerObject.raycastHitsCount > 0 && playerObject.raycastHits[0].distance < interactionRange)
        {
            // Pipe meshes are identified through a redirect component; a hit without one, or whose
            // redirectTo is null, leaves actual false.
            PipeBodySelectionRedirect redirect = playerObject.raycastHits[0].collider.GetComponent<PipeBodySelectionRedirect>();
            if (redirect != null)
            {
                PipeBody redirectTo = redirect.redirectTo;
                if (redirectTo != null)
                {
                    pipeHit.pipe = redirectTo;
                    pipeHit.farthest = redirectTo.GetFarthestPointFromLocation(playerObject.raycastHits[0].point);
                    pipeHit.actual = true;
                }
            }
        }
        return pipeHit;
    }

    private void doUpdate()
    {
    }

    private bool PipePathIsClear(Transform[] froms, Vector3 startIn, Vector3 end, float pipeRadius)
    {
        // The sweep starts 0.51 along the direction and stops at the end point, so points 10 apart
        // sweep 9.49 units; the sphere's radius is three quarters of the pipe radius.
        float maxDistance = (startIn - end).magnitude - 0.51f;
        Vector3 direction = (end - startIn).normalized;
        foreach (RaycastHit raycastHit in Physics.SphereCastAll(startIn + direction * 0.51f, pipeRadius * 0.75f, direction, maxDistance, -2049))
        {
            // Hits on the hologram pipe or its children are ignored, as are hits on any transform
            // in froms or whose parent is in froms; any other hit blocks the path.
            if (!(raycastHit.transform.parent == temporaryPipeBody.transform) && !froms.ToList().Contains(raycastHit.transform) && !froms.ToList().Contains(raycastHit.transform.parent))
            {
                if (raycastHit.transform == temporaryPipeBody.transform)
                {
                    continue;
                }
                return false;
            }
        }
        return true;
    }

    private void UpdatePipeMeshMaterial(bool good)
    {
        // Swaps the hologram pipe's material between the good and bad placement looks.
        temporaryPipeBody.pipeMesh.GetComponent<MeshRenderer>().material = (good ? goodPlacement : badPlacement);
    }

    private void StartHighlightingPipeEnd(ConnectionPointBody end)
    {
        // Replacing a highlight first clears the old one through StopHighlightingPipeEnd.
        if (highlighted != null)
        {
            StopHighlightingPipeEnd();
        }
        highlighted = end;
    }

    private void StopHighlightingPipeEnd()
    {
        highlighted = null;
    }

    private void UpdateCurrentPipeEndpoint()
    {
        FirstPersonController playerObject = SystemHolder.instance.playerObject;
        // With no hit in range, the pipe end floats 3 units in front of the camera; otherwise it
        // snaps to the hit point.
        if (playerObject.raycastHitsCount == 0 || playerObject.raycastHits[0].distance >= interactionRange)
        {
            temporaryPipeBody.toPos = mainCamera.transform.position + mainCamera.transform.forward * 3f;
        }
        else
        {
            temporaryPipeBody.toPos = playerObject.raycastHits[0].point;
        }
    }
}
