/*
 * Builds chains of platform segments with two clicks, and deletes platforms. startPosition holds
 * the chain's current start and is INVALID while idle. Each frame ModeUpdate recomputes everything
 * from the cursor: calculateFinalPositions derives the start and end points, and flags derived
 * from them decide placementError. updateHolograms and updateToolLabels then show the result, and
 * clicks queue PlacePlatformData or RemovePlatformData actions or change startPosition. An end is
 * an existing platform, a grounded point offset from a surface, or a floating point along the view
 * at the scroll-adjusted range.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PlatformInteraction : InteractionMode
{
    /// <summary>
    /// Start and end positions for this frame, plus the identifier of the end a placement would
    /// send; positions are Utils.INVALID_VECTOR3 when absent.
    /// </summary>
    private struct FinalPositions
    {
        public Vector3 start;

        public Vector3 end;

        public PlatformPointNetworkIdentifier endIdentifier;
    }

    private const float maxInteractionRange = 30f;

    private const float minInteractionRange = 3f;

    private const float interactionRangeStep = 1f;

    private const float maxSegmentLength = 15f;

    /// <summary>
    /// Scroll-adjusted reach used only while building, kept between 3 and 30.
    /// </summary>
    private float _currentInteractionRange = 30f;

    /// <summary>
    /// Start of the segment being built; INVALID means no segment is in progress.
    /// </summary>
    private PlatformPointNetworkIdentifier startPosition = PlatformPointNetworkIdentifier.INVALID;

    private PlatformHologram platformHologramStart;

    private PlatformHologram platformHologramEnd;

    /// <summary>
    /// Idle reach is a fixed 15. While building, it is the scrolled value, so cursor picking and
    /// the floating end both follow the scroll wheel.
    /// </summary>
    private float currentInteractionRange
    {
        get
        {
            if (startPosition.isInvalid())
            {
                return 15f;
            }
            return _currentInteractionRange;
        }
    }

    public override void SetupMode(VisualElement root)
    {
        base.SetupMode(root);
        // The hologram asset is loaded from Resources, asserted present even in release builds,
        // and copied twice; both copies start with landing and strip hidden.
        PlatformHologram original = Resources.Load<PlatformHologram>("PlatformHologram");
        SUtil.ReleaseAssert(original != null);
        platformHologramStart = Object.Instantiate(original);
        platformHologramEnd = Object.Instantiate(original);
        platformHologramStart.landing.SetActive(value: false);
        platformHologramStart.strip.SetActive(value: false);
        platformHologramEnd.landing.SetActive(value: false);
        platformHologramEnd.strip.SetActive(value: false);
    }

    public override ResearchId requiredResearch => ResearchId.Platforms;

    public override string GetUIID()
    {
        return "platform-mode";
    }

    public override string GetEnglishName()
    {
        return "Platform manipulation mode";
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        // Leaving the mode abandons any segment in progress and hides all hologram parts.
        startPosition = PlatformPointNetworkIdentifier.INVALID;
        platformHologramStart.landing.SetActive(value: false);
        platformHologramStart.strip.SetActive(value: false);
        platformHologramEnd.landing.SetActive(value: false);
        platformHologramEnd.strip.SetActive(value: false);
    }

    public override unsafe bool ModeUpdate()
    {
        World world = SystemHolder.instance.world;
        // Each unit of scroll delta moves the range by 1 within the clamp, e.g. 30 plus one notch
        // stays 30 and 3 minus one stays 3; it changes even while idle but is only used once
        // building.
        _currentInteractionRange = Mathf.Clamp(_currentInteractionRange + UnityEngine.Input.mouseScrollDelta.y * interactionRangeStep, minInteractionRange, maxInteractionRange);
        PlatformBehaviour targetBehaviour = getPlatformUnderCursor();
        // target stays null when no PlatformBehaviour was hit; otherwise it comes from tryGet with
        // the Platform prototype.
        Prop* target = targetBehaviour != null ? world.tryGet(targetBehaviour.propHandle, PropPrototypeId.Platform) : null;
        Utils.PlacementInfo attachSurfaceAtCursor = Utils.GetAttachSurfaceAtCursor(currentInteractionRange);
        FinalPositions positions = calculateFinalPositions(targetBehaviour, attachSurfaceAtCursor);
        // building means a start exists; connecting means the end is an existing platform, which
        // must also pass canJoin with the start's platform.
        bool building = !startPosition.isInvalid();
        bool connecting = building && positions.endIdentifier.isPlatform;
        bool targetIsInvalid = connecting && !PlatformLogic.canJoin(world, PlatformLogic.find(world, startPosition), target);
        // A segment longer than 15 units is refused, e.g. ends 16 apart.
        bool segmentTooLong = building && (positions.end - positions.start).magnitude > maxSegmentLength;
        // Two floating points in a row are refused, so a floating start needs a grounded end.
        bool secondFloating = building && !startPosition.grounded && !positions.endIdentifier.grounded;
        PlacePlatformData segment = new PlacePlatformData { start = startPosition, end = positions.endIdentifier };
        // The segment's cost is compared with the Platform items in the inventory.
        bool affordable = PlatformLogic.cost(world, segment) <= world.data.inventory.getCount(InventoryItemPrototypeId.Platform);
        // Errors count only while building; an INVALID end, e.g. after the start platform
        // disappears, also blocks placement.
        bool placementError = building && (positions.end == Utils.INVALID_VECTOR3 || targetIsInvalid || segmentTooLong || secondFloating || !affordable);
        // The end landing is hidden only when joining an existing platform.
        updateHolograms(connecting ? targetBehaviour : null, positions.start, positions.end, placementError);
        // while building, the end is always somewhere: on the surface, a platform, or floating at the range
        updateToolLabels(building && !connecting ? null : target, targetIsInvalid, building ? new Utils.PlacementInfo { valid = true } : attachSurfaceAtCursor, segmentTooLong, secondFloating);
        // Written after the labels so it replaces their left-click prompt.
        if (building && !affordable)
        {
            gameHud.ChangeLeftClickPrompt("Not enough Platforms", enabled: false);
        }
        // Right click cancels the segment in progress; while idle, it queues removal of the
        // platform under the cursor.
        if (InputFixed.GetMouseButtonDown(1))
        {
            if (building)
            {
                startPosition = PlatformPointNetworkIdentifier.INVALID;
                return true;
            }
            if (target != null)
            {
                SystemHolder.instance.inputActionManager.add(new RemovePlatformData { platform = new PropNetworkIdentifier(target) });
                return true;
            }
        }
        if (InputFixed.GetMouseButtonDown(0))
        {
            // Left click while building queues the segment only when placementError is false.
            if (building && !placementError)
            {
                SystemHolder.instance.inputActionManager.add(segment);
                // go on from a new end; a joined platform ends the chain
                startPosition = connecting ? PlatformPointNetworkIdentifier.INVALID : positions.endIdentifier;
                return true;
            }
            // While idle, a click on a platform starts the chain from that platform; otherwise it
            // starts from the offset surface point, stored as grounded.
            if (!building && (target != null || positions.start != Utils.INVALID_VECTOR3))
            {
                startPosition = target != null ? new PlatformPointNetworkIdentifier(target) : new PlatformPointNetworkIdentifier(positions.start, true);
                return true;
            }
        }
        return false;
    }

    private unsafe void updateToolLabels(Prop* targetPlatform, bool targetPlatformIsInvalidConnectionTarget, Utils.PlacementInfo attachSurfaceAtCursor, bool segmentTooLong, bool tryingToPlaceSecondFloatingPlatform)
    {
        // Idle labels offer to extend or start a platform. Build labels report the first problem
        // in this order: too long, then floating, then target platform, then surface.
        if (startPosition.isInvalid())
        {
            if (targetPlatform != null)
            {
                if (targetPlatformIsInvalidConnectionTarget)
                {
                    gameHud.ChangeLeftClickPrompt("");
                }
                else
                {
                    gameHud.ChangeLeftClickPrompt("LMB: extend platform");
                }
                gameHud.ChangeRightClickPrompt("RMB: delete platform");
                return;
            }
            if (attachSurfaceAtCursor.valid)
            {
                gameHud.ChangeLeftClickPrompt("LMB: start platform");
            }
            else
            {
                gameHud.ChangeLeftClickPrompt("");
            }
            gameHud.ChangeRightClickPrompt("");
        }
        else
        {
            if (segmentTooLong)
            {
                gameHud.ChangeLeftClickPrompt("Segment too long");
            }
            else if (tryingToPlaceSecondFloatingPlatform)
            {
                gameHud.ChangeLeftClickPrompt("Next segment must be grounded");
            }
            else if (targetPlatform != null)
            {
                if (targetPlatformIsInvalidConnectionTarget)
                {
                    gameHud.ChangeLeftClickPrompt("");
                }
                else
                {
                    gameHud.ChangeLeftClickPrompt("LMB: connect platform");
                }
            }
            else if (attachSurfaceAtCursor.valid)
            {
                gameHud.ChangeLeftClickPrompt("LMB: place platform");
            }
            else
            {
                gameHud.ChangeLeftClickPrompt("");
            }
            gameHud.ChangeRightClickPrompt("RMB: cancel platform");
        }
    }

    private void updateHolograms(PlatformBehaviour targetPlatformBehaviour, Vector3 finalStart, Vector3 finalEnd, bool placementError)
    {
        if (finalStart != Utils.INVALID_VECTOR3)
        {
            // Hologram parts keep their last position when a point is absent; the SetActive calls
            // below hide them instead.
            platformHologramStart.transform.position = finalStart;
        }
        if (finalEnd != Utils.INVALID_VECTOR3)
        {
            platformHologramEnd.transform.position = finalEnd;
            platformHologramEnd.strip.transform.position = finalEnd;
            // The strip sits at the end, faces the start and is stretched on its z axis to the
            // segment length, e.g. a scale of 12 for ends 12 apart.
            platformHologramEnd.strip.transform.LookAt(finalStart);
            platformHologramEnd.strip.transform.localScale = new Vector3(1f, 1f, Vector3.Distance(finalStart, finalEnd));
        }
        // A start on an existing platform needs no landing.
        platformHologramStart.landing.SetActive(finalStart != Utils.INVALID_VECTOR3 && !startPosition.isPlatform);
        platformHologramEnd.landing.SetActive(finalEnd != Utils.INVALID_VECTOR3 && targetPlatformBehaviour == null);
        platformHologramEnd.strip.SetActive(finalEnd != Utils.INVALID_VECTOR3);
        platformHologramStart.setError(placementError);
        platformHologramEnd.setError(placementError);
    }

    private unsafe FinalPositions calculateFinalPositions(PlatformBehaviour targetPlatformBehaviour, Utils.PlacementInfo attachSurfaceAtCursor)
    {
        World world = SystemHolder.instance.world;
        FinalPositions result = default(FinalPositions);
        result.start = Utils.INVALID_VECTOR3;
        result.end = Utils.INVALID_VECTOR3;
        result.endIdentifier = PlatformPointNetworkIdentifier.INVALID;
        // While idle only a start preview is computed, and none at all when a platform is under
        // the cursor, because clicking there starts from that platform.
        if (startPosition.isInvalid())
        {
            if (attachSurfaceAtCursor.valid && targetPlatformBehaviour == null)
            {
                result.start = calculateOffsetPosition(attachSurfaceAtCursor);
            }
        }
        else
        {
            if (startPosition.isPlatform)
            {
                // A start platform that no longer exists gives an INVALID start, which leaves the
                // end INVALID too.
                result.start = ((startPosition.u.platform.tryGet(world) != null) ? ((Vector3)(*startPosition.u.platform.tryGet(world)).position) : Utils.INVALID_VECTOR3);
            }
            else
            {
                result.start = startPosition.u.position;
            }
            if (result.start != Utils.INVALID_VECTOR3)
            {
                // A targeted platform becomes the end only within 15 units of the start, compared
                // in squared form; e.g. 16 units gives 256, which exceeds 225, so the target falls
                // through.
                if (targetPlatformBehaviour != null && targetPlatformBehaviour.propHandle.p != null)
                {
                    result.endIdentifier = new PlatformPointNetworkIdentifier(targetPlatformBehaviour.propHandle.p);
                    Vector3 position = result.endIdentifier.getPosition(world);
                    if (position == Utils.INVALID_VECTOR3 || (position - result.start).sqrMagnitude > maxSegmentLength * maxSegmentLength)
                    {
                        result.endIdentifier = PlatformPointNetworkIdentifier.INVALID;
                    }
                }
                // Failing that, a valid surface gives a grounded end lifted off the surface.
                if (result.endIdentifier.getPosition(world) == Utils.INVALID_VECTOR3 && attachSurfaceAtCursor.valid)
                {
                    result.endIdentifier = new PlatformPointNetworkIdentifier(calculateOffsetPosition(attachSurfaceAtCursor), true);
                }
            }
        }
        // Failing both, the end floats along the view at the current range, marked not grounded;
        // e.g. after scrolling from 30 down to 10, it lies 10 units ahead.
        if (result.start != Utils.INVALID_VECTOR3 && !startPosition.isInvalid() && result.endIdentifier.getPosition(world) == Utils.INVALID_VECTOR3)
        {
            result.endIdentifier = new PlatformPointNetworkIdentifier(interactorTransform.position + interactorTransform.forward * currentInteractionRange, false);
        }
        result.end = result.endIdentifier.getPosition(world);
        return result;
    }

    private static Vector3 calculateOffsetPosition(Utils.PlacementInfo attachSurface)
    {
        // The lift shrinks as the surface faces up: a floor (normal y 1) gives 0.1, a wall (y 0)
        // gives 1, and a 45 degree slope (y about 0.71) gives about 0.36.
        float t = Mathf.Abs(attachSurface.normal.y);
        return attachSurface.position + attachSurface.normal * Mathf.Lerp(1f, 0.1f, t);
    }

    private PlatformBehaviour getPlatformUnderCursor()
    {
        FirstPersonController playerObject = SystemHolder.instance.playerObject;
        if (playerObject.raycastHitsCount == 0)
        {
            return null;
        }
        RaycastHit raycastHit = playerObject.raycastHits[0];
        // Platforms are only picked within the current reach, which is 15 while idle.
        if (raycastHit.distance > currentInteractionRange)
        {
            return null;
        }
        return Utils.getPropBehaviour<PlatformBehaviour>(raycastHit.transform);
    }
}
