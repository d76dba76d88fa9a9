/*
 * Places and removes lamps. Each frame ModeUpdate finds the attach surface under the cursor and
 * any lamp in the first raycast hit within interactDistance, and sets the click prompts from them.
 * On a click it queues a lamp placement or disintegrates the hovered lamp, and returns true when
 * it did either.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class LightPlacerInteraction : InteractionMode {

    public override ResearchId requiredResearch => ResearchId.Lights;

    public override string GetUIID() => "light-mode";

    public override string GetEnglishName() => "Spawn Light mode";
    
    public override bool ModeUpdate() {
        var placement = Utils.GetAttachSurfaceAtCursor(interactDistance);
        PlaceableLampBehavior hoveredPropBehavior = null;

        gameHud.ChangeLeftClickPrompt(placement.valid ? "Place Light" : "");
        if (SystemHolder.instance.playerObject.raycastHitsCount > 0 && SystemHolder.instance.playerObject.raycastHits[0].distance <= interactDistance) {
            hoveredPropBehavior = Utils.getPropBehaviour<PlaceableLampBehavior>(SystemHolder.instance.playerObject.raycastHits[0].transform);
        }

        gameHud.ChangeRightClickPrompt(hoveredPropBehavior != null ? "Remove Lamp" : "");

        // The prompt depends only on the surface, but placing also needs at least one light unit
        // in the inventory; the lamp is queued through the input action manager, rotated to match
        // the surface normal.
        if (InputFixed.GetMouseButtonDown(0) && placement.valid && SystemHolder.instance.world.data.inventory.getCount(InventoryItemPrototypeId.LightUnit) > 0) {
            SystemHolder.instance.inputActionManager.add(new PlacePropWithCostData {
                propPrototypeId = PropPrototypeId.PlaceableLamp,
                position = placement.position,
                eulerRotation = Utils.alignObjectToSurface(placement.normal)
            });
            return true;
        } 
        // disintegrate
        if (InputFixed.GetMouseButtonDown(1) && hoveredPropBehavior != null) {
            hoveredPropBehavior.GetComponent<IDisintegrate>().Disintegrate(this);
            return true;
        }
        return false;
    }
}
