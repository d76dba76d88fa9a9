/*
 * An interaction mode, unlocked by the DisintegrationTool research, that highlights the object
 * under the player's first raycast hit within interactDistance when it has an IDisintegrate
 * component, and disintegrates it on a left click if the object allows it. Each ModeUpdate call
 * refreshes the highlight, handles the click, then sets the left-click prompt. _highlighted holds
 * at most one object. ChangeHighlight is the only method that changes it, so the old object gets
 * HighlightOff before the new one gets HighlightOn.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DisintegratorTool : InteractionMode {
    public override ResearchId requiredResearch => ResearchId.DisintegrationTool;

    protected GameObject _highlighted;

    public override string GetUIID() => "disintegrator-mode";

    public override string GetEnglishName() => "Disintegrator mode";

    public override void DeactivateMode() {
        base.DeactivateMode();
        // Clears the highlight so no object stays lit after the mode is left.
        ChangeHighlight(null);
    }

    protected void ChangeHighlight(GameObject newHighlight = null) {
        if (_highlighted != null) {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOff();
        }
        _highlighted = newHighlight;
        if (_highlighted != null) {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOn();
        }
    }
    
    // true if triggered a special mode change
    public override bool ModeUpdate() {
        FirstPersonController pc = SystemHolder.instance.playerObject;

        // Update highlight based on interactions
        if (pc.raycastHitsCount > 0 && pc.raycastHits[0].distance <= interactDistance) {
            RaycastHit raycastHit = pc.raycastHits[0];

            // Highlight anything that can be disintegrated
            IDisintegrate interact = raycastHit.collider.GetComponent<IDisintegrate>();
            if (interact != null) {
                // Switches only when the target object changes, so HighlightOn is not applied
                // again on every frame the same object stays in view.
                if (_highlighted == null || _highlighted != interact.GetGameObject()) {
                    ChangeHighlight(interact.GetGameObject());
                }
            }
            else if (_highlighted != null) {
                ChangeHighlight(null);
            }
        }
        else if (_highlighted != null) {
            ChangeHighlight(null);
        }
        
        // Interact
        if (InputFixed.GetKeyDown(KeyCode.Mouse0)) {
            // The click acts on the already highlighted object and does not cast a new ray, so the
            // IDisintegrate checks are repeated here.
            if (_highlighted && _highlighted.GetComponent<IDisintegrate>() != null) {
                if (_highlighted.GetComponent<IDisintegrate>().CanBeDisintegrated(this)) {
                    DisintegrateHighlighted();
                    // Returns before UpdateInteractionUI, so the prompt is not refreshed on the
                    // frame the object is disintegrated.
                    return true;
                }
            }
        }
        
        // Do prompts
        UpdateInteractionUI();
        return false;
    }

    protected void UpdateInteractionUI() {
        if (_highlighted != null && _highlighted.GetComponent<IDisintegrate>() != null) {
            var interact = _highlighted.GetComponent<IDisintegrate>();
            if (interact != null) {
                if (interact.CanBeDisintegrated(this)) {
                    gameHud.ChangeLeftClickPrompt("Disintegrate"); 
                }
                else {
                    // The object can be disintegrated in principle but refuses this tool, so the
                    // prompt changes instead of hiding.
                    gameHud.ChangeLeftClickPrompt("Need item", false);
                }
            }
        }
        else {
            // An empty prompt is set when nothing disintegratable is highlighted.
            gameHud.ChangeLeftClickPrompt("");
        }
    }
        
    
    
    protected void DisintegrateHighlighted() {
        _highlighted.GetComponent<IDisintegrate>().Disintegrate(this);
        // With no argument this clears _highlighted after the object has been disintegrated.
        ChangeHighlight();
    }
}
