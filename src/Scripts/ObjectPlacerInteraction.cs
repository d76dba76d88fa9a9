/*
 * Places new props of the chosen prototype at the surface under the cursor, checking Obtainium
 * against the craft cost, and removes placed props of the same prototype. ActivateMode spawns a
 * hologram of currentlyPlacing, and DeactivateMode destroys it and disables the component. Each
 * ModeUpdate either targets an existing matching prop for removal or shows the hologram on the
 * surface. In the second case the scroll wheel rotates the hologram and a left click queues a
 * placement action. The world changes only when those queued actions are processed.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class ObjectPlacerInteraction : InteractionMode
{
    public GameObject hologramInstance;

    /// <summary>
    /// Fixed list of the seven prototypes offered by this placer.
    /// </summary>
    private PropPrototypeId[] buildingOptions = new PropPrototypeId[7]
    {
        PropPrototypeId.BioVat,
        PropPrototypeId.Reducer,
        PropPrototypeId.Loom,
        PropPrototypeId.NanitePress,
        PropPrototypeId.Cauldron,
        PropPrototypeId.VendingMachine,
        PropPrototypeId.PlaceableLamp
    };

    public float maxPlacementDistance = 10f;

    protected int currentPlaceableIndex;

    public float rotationAmount = 37f;

    /// <summary>
    /// Prototype shown as the hologram and sent with each placement; ActivateMode spawns the
    /// hologram from it, and ModeUpdate does not respawn it when the value changes.
    /// </summary>
    public PropPrototypeId currentlyPlacing;

    protected VisualElements.ToolbarElement prefabBar;

    private VisualElement prefabBarHolder;

    private const float rotateSpeed = 6f;

    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetUIID()
    {
        return "placer-mode";
    }

    public override string GetEnglishName()
    {
        return "Object Placer mode";
    }

    public override void ActivateMode()
    {
        Debug.Log("PlaceObjectMode activated");
        base.ActivateMode();
        hologramInstance.GetComponentInChildren<HologramProp>().SpawnHologram(currentlyPlacing);
    }

    public override void DeactivateMode()
    {
        base.DeactivateMode();
        hologramInstance.GetComponentInChildren<HologramProp>().DestroyHologram();
        base.enabled = false;
    }

    public override bool ModeUpdate()
    {
        base.ModeUpdate();
        gameHud.ChangeRightClickPrompt("");
        gameHud.ChangeLeftClickPrompt("");
        if (cameFromSuperTool)
        {
            gameHud.ChangeRightClickPrompt("Finish placing");
        }
        // Affordable when the Obtainium count is at least the prototype's craftCost, e.g. 5 in
        // stock against a cost of 5 passes.
        bool canAfford = SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) >= PropPrototypes.instance[currentlyPlacing].craftCost;
        PropBehaviour propBehaviour = Utils.CheckPropUnderCursor(maxPlacementDistance);
        // Looking at a prop of the same prototype switches to removal. The hologram is laid over
        // that prop at 1.1 scale and set to its not-placeable state, and placement is skipped for
        // this frame.
        if (propBehaviour != null && propBehaviour.PropPrototypeId == currentlyPlacing)
        {
            gameHud.ChangeRightClickPrompt("Remove");
            hologramInstance.SetActive(value: true);
            hologramInstance.GetComponentInChildren<HologramProp>().SetState(newState: false);
            hologramInstance.transform.position = propBehaviour.transform.position;
            hologramInstance.transform.rotation = propBehaviour.transform.rotation;
            hologramInstance.transform.localScale = Vector3.one * 1.1f;
            if (InputFixed.GetMouseButtonDown(1))
            {
                // Queues removal of the targeted prop; returning true tells SuperTool the click
                // was handled.
                InputAction action = new RemovePropWithCraftCostRefundData
                {
                    prop = new PropNetworkIdentifier(propBehaviour)
                };
                SystemHolder.instance.inputActionManager.add(action);
                return true;
            }
            return false;
        }
        Utils.PlacementInfo attachSurfaceAtCursor = Utils.GetAttachSurfaceAtCursor(maxPlacementDistance);
        // The prompt is enabled only when the surface is valid and the cost is affordable; an
        // invalid surface overrides it just below.
        gameHud.ChangeLeftClickPrompt(canAfford ? "Place" : "Can't afford", attachSurfaceAtCursor.valid && canAfford);
        hologramInstance.GetComponentInChildren<HologramProp>().SetState(canAfford);
        if (!attachSurfaceAtCursor.valid)
        {
            gameHud.ChangeLeftClickPrompt("Can't place here", enabled: false);
            // The hologram is hidden while there is no valid surface and shown again on the next
            // valid frame.
            hologramInstance.SetActive(value: false);
            return false;
        }
        // One unit of scroll turns the hologram 6 degrees about the surface normal, e.g. 37 to 43.
        rotationAmount += UnityEngine.Input.mouseScrollDelta.y * rotateSpeed;
        hologramInstance.SetActive(value: true);
        hologramInstance.transform.position = attachSurfaceAtCursor.position + attachSurfaceAtCursor.normal * 0.01f;
        hologramInstance.transform.LookAt(attachSurfaceAtCursor.position + attachSurfaceAtCursor.normal);
        hologramInstance.transform.Rotate(new Vector3(90f, 0f, 0f));
        hologramInstance.transform.Rotate(new Vector3(0f, rotationAmount, 0f));
        // Resets the 1.1 scale left over from the removal preview.
        hologramInstance.transform.localScale = Vector3.one;
        // When the mode was entered from SuperTool, right click returns the selector to mode 0 and
        // does nothing else.
        if (cameFromSuperTool && InputFixed.GetMouseButtonDown(1))
        {
            Object.FindObjectOfType<InteractionModeSelector>().SkipToMode(0);
            return false;
        }
        if (InputFixed.GetMouseButtonDown(0))
        {
            // Sends the surface point itself, without the 0.01 lift, plus the hologram's world
            // Euler angles; the mode stays active for further placements.
            InputAction action = new PlacePropWithCostData
            {
                propPrototypeId = currentlyPlacing,
                position = attachSurfaceAtCursor.position,
                eulerRotation = hologramInstance.transform.eulerAngles
            };
            SystemHolder.instance.inputActionManager.add(action);
            return true;
        }
        return false;
    }
}
