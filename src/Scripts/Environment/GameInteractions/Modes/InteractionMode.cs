/*
 * Base for the player's tool modes. SetupMode must run first, since it stores the UI root and
 * finds the GameHud that ActivateMode and DeactivateMode write to. Activation toggles the
 * component's enabled flag, and ChangeHighlight keeps at most one highlighted object, switching
 * the old effect off before the new one on.
 */
using UnityEngine;
using UnityEngine.UIElements;

public abstract class InteractionMode : MonoBehaviour
{
    public Transform interactorTransform;
    public float interactDistance = 5;
    public Sprite toolbarSprite;

    protected UnityEngine.UIElements.VisualElement uiRoot;

    protected GameHud gameHud;

    public bool cameFromSuperTool = false;
    public bool visibleOnToolbar;

    protected GameObject _highlighted;

    public abstract ResearchId requiredResearch { get; }

    public string uiID => GetUIID();
    public string englishModeName => GetEnglishName();

    public virtual string GetUIID() => "default-mode";
    public virtual string GetEnglishName() => "Default Interaction mode";
    

    public virtual void SetupMode(VisualElement root) {
        uiRoot = root;
        gameHud = FindObjectOfType<GameHud>();
    }

    public virtual void ActivateMode() {
        Debug.Log("Activate " + GetEnglishName());
        gameHud.ChangeModeText(englishModeName);
        enabled = true;
    }
    
    public virtual void DeactivateMode() {
        gameHud.ChangeModeText("");
        gameHud.ChangeLeftClickPrompt("");
        gameHud.ChangeRightClickPrompt("");
        enabled = false;
        cameFromSuperTool = false; // This is not the perfect design, but we want to clear this anytime we manually select a mode.
    }

    public virtual bool ModeUpdate() => false;

    public virtual bool ObjectOfInterestUnderCursor() => false;
    
    public virtual bool IsUnlocked() {
        // A mode counts as unlocked when its requiredResearch is unlocked in the world's research
        // data.
        return SystemHolder.instance.world.data.researchData.getUnlocked(requiredResearch);
    }

    /// <summary>
    /// Objects without an IGetHighlighted component are still stored as _highlighted, only with no
    /// visual change; calling with no argument clears the highlight.
    /// </summary>
    protected void ChangeHighlight(GameObject newHighlight = null) {
        if (_highlighted != null) {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOff();
        }
        _highlighted = newHighlight;
        if (_highlighted != null) {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOn();
        }
    }
}
