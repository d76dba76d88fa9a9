/*
 * Lets the player use interactable objects by looking at them and left-clicking. Each frame
 * ModeUpdate reads the player's raycast hits, moves the inherited _highlighted to an interactable
 * within interactDistance, and refreshes the HUD prompts. A left click on a highlighted object
 * runs its interaction instead. No research is needed for the mode.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class FingerInteraction : InteractionMode {
    public LayerMask interactionLayerMask;
    public LayerMask blockingLayerMask;

    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetUIID() => "finger-mode";

    public override string GetEnglishName() => "Interaction mode";

    /// <summary>
    /// Only called from ModeUpdate after _highlighted was found to hold an IInteractable. Clearing
    /// the highlight afterwards makes the next ModeUpdate pick its target again from the raycast.
    /// </summary>
    protected void InteractWithHighlighted() {
        var interact = _highlighted.GetComponent<IInteractable>();
        if (!interact.IsInteractable(this)) {
            return;
        }

        interact.Interact(this);

        ChangeHighlight();
    }
    
    /// <summary>
    /// Shows the primary verb and its validity on the left-click prompt, or clears both prompts
    /// when nothing usable is highlighted; the right-click prompt is left untouched in the first
    /// case.
    /// </summary>
    protected void UpdateInteractionUI() {
        if (_highlighted != null && _highlighted.GetComponent<IInteractable>() != null && _highlighted.GetComponent<IInteractable>().IsInteractable(this)) {
            var interact = _highlighted.GetComponent<IInteractable>();
            if (interact != null && interact.IsInteractable(this)) {
                interact.GetPrimaryVerb(out var verb, out bool valid);
                gameHud.ChangeLeftClickPrompt(verb, valid);
            }
        }
        else {
            gameHud.ChangeLeftClickPrompt("");
            gameHud.ChangeRightClickPrompt("");
        }
    }

    public override void ActivateMode() {
        base.ActivateMode();
        UpdateInteractionUI();
        gameHud.ChangeRightClickPrompt("");
    }

    public override void DeactivateMode() {
        base.DeactivateMode();
        ChangeHighlight(null);
    }

    // true if triggered a special mode change
    public override bool ModeUpdate() {

        if (_highlighted && _highlighted.GetComponent<IInteractable>() != null) {
            // A click returns at once, so this frame's highlight and prompt refresh wait for the
            // next frame.
            if (InputFixed.GetMouseButtonDown(0)) {
                InteractWithHighlighted();
                return false;
            }
        }

        FirstPersonController pc = SystemHolder.instance.playerObject;
        if (pc.raycastHitsCount > 0 &&
            pc.raycastHits[0].distance <= interactDistance) {
            RaycastHit raycastHit = pc.raycastHits[0];
            // Only the first stored hit is checked; if it has no IInteractable, any highlight is
            // dropped.
            IInteractable interact = raycastHit.collider.GetComponent<IInteractable>();
            if (interact != null) {
                // The highlight follows the object GetGameObject returns, not the collider, and is
                // only changed when that object differs, so HighlightOn is not repeated every
                // frame.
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

        UpdateInteractionUI();
        return false;
    }
    
    public override bool ObjectOfInterestUnderCursor() {
        FirstPersonController pc = SystemHolder.instance.playerObject;
        return pc.raycastHitsCount > 0 &&
            pc.raycastHits[0].distance <= interactDistance &&
            pc.raycastHits[0].collider.GetComponent<IInteractable>() != null;
    }
    
    public override bool IsUnlocked() {
        // _Don't_ check for research, but anything inheriting from FingerInteraction should check it
        return true;
    }
}
