using UnityEngine;

/// <summary>
/// Places prefabs on transforms associated with RandomTransformSelector.
/// Meant to be triggered with a prop trigger.
/// </summary>
[RequireComponent(typeof(RandomTransformSelector))]
public class PrefabRandomPlacer : MonoBehaviour {
    /// <summary>
    /// Probable place modes.
    /// </summary>
    public enum PlaceMode {
        OneOfEach, //One of each GameObject is placed.
        OneRandomChoice //A single GameObject is picked, and displayed at a deck transform.
    }

    /// <summary>
    /// Determines how prefabs are distributed.
    /// OneOfEach - One instance of each prefab is placed.
    /// OneRandomChoice - One instance of a random prefab is placed.
    /// </summary>
    public PlaceMode mode;

    /// <summary>
    /// The prefabs to place.
    /// </summary>
    public GameObject[] objectsToPlace;

    /// <summary>
    /// The transforms to use.
    /// </summary>
    public RandomTransformSelector positionDeck;

    /// <summary>
    /// Places objects.
    /// </summary>
    public void Place() {
        Transform tf;

        switch (mode) {
            case PlaceMode.OneOfEach:
                // Each prefab draws its own transform from the deck, so every instance gets a
                // separate transform and several prefabs are never stacked on one draw.
                foreach (GameObject item in objectsToPlace) {
                    tf = positionDeck.DrawRandomTransform();

                    // The instance is created without a parent, so the position and rotation
                    // copied next are world-space values.
                    var instance = Instantiate(item);
                    instance.transform.position = tf.position;
                    instance.transform.rotation = tf.rotation;
                }

                break;
            case PlaceMode.OneRandomChoice:
                // The integer overload of Random.Range excludes its max, so the index stays within
                // the array.
                var prefab = objectsToPlace[UnityEngine.Random.Range(0, objectsToPlace.Length)];

                tf = positionDeck.DrawRandomTransform();

                var chosenInstance = Instantiate(prefab);
                chosenInstance.transform.position = tf.position;
                chosenInstance.transform.rotation = tf.rotation;

                break;
        }
    }
}
