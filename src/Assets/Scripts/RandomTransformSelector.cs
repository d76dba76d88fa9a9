using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps track of if a transform is drawn or not.
/// </summary>
public class DrawableTransform {
    /// <summary>
    /// Indicates if a draw has happened.
    /// </summary>
    public bool drawn = false;

    /// <summary>
    /// Sets the transform.
    /// </summary>
    public Transform transform;
}

/// <summary>
/// Object that contains transforms to select from.
/// </summary>
public class RandomTransformSelector : MonoBehaviour {
    /// <summary>
    /// The type of this deck.
    /// </summary>
    public string deckType = "default";

	/// <summary>
	/// The transforms to pick from.
	/// </summary>
	private List<DrawableTransform> transforms = new List<DrawableTransform>();

    /// <summary>
    /// Returns the amount of draws contained in the selector.
    /// </summary>
    public int size { 
        get {
            return transforms.Count;
        }
    }

    /// <summary>
    /// Sets the deck up.
    /// </summary>
    private void Awake() {
        ResetTransformDeck();
    }

    /// <summary>
    /// Draws a random object.
    /// </summary>
    /// <returns>The drawn object.</returns>
    public Transform DrawRandomTransform() {
        DrawableTransform[] undrawn = transforms.Where((dtf) => !dtf.drawn).ToArray();
        int r = Random.Range(0, undrawn.Count());

        DrawableTransform chosen = undrawn[r];
        chosen.drawn = true;

        return chosen.transform;
    }

    /// <summary>
    /// Resets the transform deck.
    /// </summary>
    private void ResetTransformDeck() {
        transforms = new List<DrawableTransform>();
        for (int i = 0; i < transform.childCount; i++) {
            transforms.Add(new DrawableTransform() { transform = transform.GetChild(i) });
        }
    }

    /// <summary>
    /// Gets the number of transforms that haven't been drawn yet.
    /// </summary>
    /// <returns>The undrawn count.</returns>
    public int GetUndrawn() {
        return transforms.Where((dd) => !dd.drawn).Count();
    }

    /// <summary>
    /// Gets a list of the transforms.
    /// </summary>
    /// <returns></returns>
    public List<DrawableTransform> GetTransforms() {
        return transforms;
    }
}
