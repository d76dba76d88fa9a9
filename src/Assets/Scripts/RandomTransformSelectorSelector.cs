using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// State object for RandomTransformSelectorSelector.
/// </summary>
public class DrawableSelector {
    /// <summary>
    /// The deck to draw from.
    /// </summary>
    public RandomTransformSelector selector;

    /// <summary>
    /// A value indicating the deck has no undrawn transforms left.
    /// </summary>
    public bool empty = false;

    /// <summary>
    /// The drawn times.
    /// </summary>
    public int drawnTimes = 0;
}


/// <summary>
/// Chooses a random transform listed from a RandomTransformSelector array
/// that is supposed to run.
/// </summary>
public class RandomTransformSelectorSelector : MonoBehaviour {
    /// <summary>
    /// The attached components to reference.
    /// </summary>
    private List<DrawableSelector> decks;

    /// <summary>
    /// The type of this deck.
    /// </summary>
    public string deckType = "default";

    /// <summary>
    /// Resets the cached array.
    /// </summary>
    /// <param name="origin">The origin deck. This one is removed from the decks range.</param>
	public void ResetDecks(RandomTransformSelector origin) {
        // The list is rebuilt on each call, so draw counts and empty flags from earlier draws are
        // discarded.
        decks = new List<DrawableSelector>();
        var otherDecks = FindObjectsOfType<RandomTransformSelector>().ToList();
        // The origin deck is left out of the candidates, so draws through this selector never land
        // on it.
        otherDecks.Remove(origin);
        foreach (RandomTransformSelector deck in otherDecks) {
            if (deck.deckType == deckType) {
                // A deck with nothing undrawn at reset is flagged empty at once and is never
                // picked.
                decks.Add(new DrawableSelector() { selector = deck, empty = deck.GetUndrawn() == 0 });
            }
        }
	}

    /// <summary>
    /// Draws a random transform across all available decks.
    /// </summary>
    /// <returns>The transform.</returns>
    public Transform DrawRandomTransform() {
        // ResetDecks must have run first, because decks is only assigned there. Empty decks are
        // filtered out before choosing, so every candidate has an equal chance whatever its size.
        var undrawn = decks.Where((dd) => !dd.empty).ToArray();
        if (undrawn.Length == 0) {
            return null;
        }
        int r = Random.Range(0, undrawn.Count());

        var chosen = undrawn[r];
        RandomTransformSelector rts = chosen.selector;
        var drawn = rts.DrawRandomTransform();

        chosen.drawnTimes += 1;
        // Flagging after the draw that used the last transform means the next call skips this
        // deck. Only ResetDecks clears the flag.
        if (rts.GetUndrawn() == 0) {
            chosen.empty = true;
        }

        return drawn;
    }

    /// <summary>
    /// Draws a random transform across all available decks.
    /// </summary>
    /// <returns>The transform.</returns>
    /// <param name="maxTimes">The maximum number of draws a deck may already have had to be considered.</param>
    public Transform DrawRandomTransformWithTimes(int maxTimes) {
        // A deck passes while drawnTimes is at most maxTimes. For example, maxTimes 0 admits only
        // decks never drawn from, through either draw method.
        var undrawn = decks.Where((dd) => !dd.empty && dd.drawnTimes <= maxTimes).ToArray();
        if (undrawn.Length == 0) {
            Debug.Log("No Selectors to draw from!");
            return null;
        }
        int r = Random.Range(0, undrawn.Count());

        var chosen = undrawn[r];
        RandomTransformSelector rts = chosen.selector;
        var drawn = rts.DrawRandomTransform();

        chosen.drawnTimes += 1;
        if (rts.GetUndrawn() == 0) {
            chosen.empty = true;
        }

        return drawn;
    }
}
