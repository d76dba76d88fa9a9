/*
 * Lets the player pick up an existing prop and set it down elsewhere. ModeUpdate switches between
 * two states on selectedSomething. While idle, it highlights the movable under the cursor, and a
 * left click records that prop and spawns a hologram of its prototype. While moving, the hologram
 * follows the surface under the cursor and scroll rotates it; right click cancels, and left click
 * queues a MovePropData action and returns to idle. The prop itself is moved when the input action
 * manager processes that action.
 */
using UnityEngine;

public class MoveObjectInteraction : InteractionMode
{
    public float interactionRange = 10f;

    /// <summary>
    /// Spin about the surface normal, in degrees; it is not reset between moves, so a new hologram
    /// starts at the last angle.
    /// </summary>
    public float rotationAmount = 37f;

    /// <summary>
    /// Network identifier of the prop being moved; meaningful only while selectedSomething is true,
    /// and reset to default after a placement.
    /// </summary>
    private PropNetworkIdentifier currentlyMoving;

    private bool selectedSomething;

    public GameObject hologramInstance;

    private const float rotateSpeed = 6f;

    public override ResearchId requiredResearch => ResearchId.MachineMoving;

    public override string GetUIID()
    {
        return "move-mode";
    }

    public override string GetEnglishName()
    {
        return "Move Machine mode";
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        // Removes the hologram and clears the highlight when the mode is left.
        hologramInstance.GetComponentInChildren<HologramProp>().DestroyHologram();
        ChangeHighlight(null);
    }

    private IAmMovable CheckMovableUnderCursor()
    {
        FirstPersonController playerObject = SystemHolder.instance.playerObject;
        // Only the first stored ray hit is considered, and it must lie within interactionRange;
        // otherwise no movable is reported.
        if (playerObject.raycastHitsCount == 0)
        {
            return null;
        }
        RaycastHit raycastHit = playerObject.raycastHits[0];
        if (raycastHit.distance > interactionRange)
        {
            return null;
        }
        return raycastHit.transform.GetComponent<IAmMovable>();
    }

    public unsafe void StartMovingPropByHandle(PropHandle handle)
    {
        // Resolves the handle to its prop and stores a network identifier rather than the handle;
        // ModeUpdate re-resolves it each frame through tryGet.
        currentlyMoving = new PropNetworkIdentifier(SystemHolder.instance.world.get(handle));
        selectedSomething = true;
        hologramInstance.GetComponentInChildren<HologramProp>().SpawnHologram(currentlyMoving.propPrototypeId);
    }

    public override unsafe bool ModeUpdate()
    {
        base.ModeUpdate();
        gameHud.ChangeLeftClickPrompt("");
        gameHud.ChangeRightClickPrompt("");
        // If the prop being moved no longer exists in the world, the selection and hologram are
        // dropped before anything else runs.
        if (selectedSomething && currentlyMoving.tryGet(SystemHolder.instance.world) == null)
        {
            selectedSomething = false;
            hologramInstance.GetComponentInChildren<HologramProp>().DestroyHologram();
            return false;
        }
        if (!selectedSomething)
        {
            // After a move that SuperTool started, the first idle frame sends the selector back to
            // mode 0; the rest of this update still runs.
            if (cameFromSuperTool)
            {
                Object.FindObjectOfType<InteractionModeSelector>().SkipToMode(0);
            }
            IAmMovable movable = CheckMovableUnderCursor();
            if (movable != null)
            {
                World world = SystemHolder.instance.world;
                PropHandle handle = movable.GetHandle();
                PropPrototypeId prototypeId = world.get(handle)->prototypeId;
                gameHud.ChangeLeftClickPrompt($"Move ({prototypeId})");
                // Starting a move returns true, which is the result SuperTool checks before
                // switching to this mode.
                if (InputFixed.GetMouseButtonDown(0))
                {
                    StartMovingPropByHandle(handle);
                    ChangeHighlight(null);
                    return true;
                }
            }
            ChangeHighlight((movable != null) ? movable.GetGameObject() : null);
            return false;
        }
        if (selectedSomething)
        {
            gameHud.ChangeRightClickPrompt("Cancel placement");
            // Cancelling leaves the prop where it was; returning true reports the click as
            // handled.
            if (InputFixed.GetMouseButtonDown(1))
            {
                selectedSomething = false;
                hologramInstance.GetComponentInChildren<HologramProp>().DestroyHologram();
                ChangeHighlight(null);
                return true;
            }
            Utils.PlacementInfo attachSurfaceAtCursor = Utils.GetAttachSurfaceAtCursor(interactionRange);
            if (!attachSurfaceAtCursor.valid)
            {
                gameHud.ChangeLeftClickPrompt("Can't place here", enabled: false);
                return false;
            }
            // Scroll changes the angle by 6 degrees per unit of scroll delta, e.g. one notch up
            // from 37 gives 43.
            rotationAmount += UnityEngine.Input.mouseScrollDelta.y * rotateSpeed;
            // The hologram sits 0.01 off the surface along the normal. LookAt points its forward
            // axis along the normal, and the 90 degree X turn brings its up axis onto the normal,
            // so the final Y turn spins it about the normal.
            hologramInstance.transform.position = attachSurfaceAtCursor.position + attachSurfaceAtCursor.normal * 0.01f;
            hologramInstance.transform.LookAt(attachSurfaceAtCursor.position + attachSurfaceAtCursor.normal);
            hologramInstance.transform.Rotate(new Vector3(90f, 0f, 0f));
            hologramInstance.transform.Rotate(new Vector3(0f, rotationAmount, 0f));
            HologramInInteractionRange();
            gameHud.ChangeLeftClickPrompt("Place");
            if (InputFixed.GetMouseButtonDown(0))
            {
                // The action carries the surface point without the 0.01 offset and the hologram's
                // resulting world Euler angles.
                InputAction action = new MovePropData
                {
                    prop = currentlyMoving,
                    position = attachSurfaceAtCursor.position,
                    eulerRotation = hologramInstance.transform.eulerAngles
                };
                SystemHolder.instance.inputActionManager.add(action);
                ChangeHighlight(null);
                currentlyMoving = default(PropNetworkIdentifier);
                hologramInstance.GetComponentInChildren<HologramProp>().DestroyHologram();
                selectedSomething = false;
            }
        }
        // Also reached after a placement click, so only starting and cancelling a move report
        // true.
        return false;
    }

    private bool HologramInInteractionRange()
    {
        if (hologramInstance == null)
        {
            return false;
        }
        return Vector3.Distance(base.transform.position, hologramInstance.transform.position) < interactionRange;
    }

    public override bool ObjectOfInterestUnderCursor()
    {
        FirstPersonController playerObject = SystemHolder.instance.playerObject;
        // Under the super tool this mode claims a movable within interactDistance, not
        // interactionRange, and only when the movable opts in through isSuperAccessable, which
        // defaults to false.
        if (playerObject.raycastHitsCount > 0 && playerObject.raycastHits[0].distance <= interactDistance && playerObject.raycastHits[0].collider.GetComponent<IAmMovable>() != null)
        {
            return playerObject.raycastHits[0].collider.GetComponent<IAmMovable>().isSuperAccessable();
        }
        return false;
    }
}
