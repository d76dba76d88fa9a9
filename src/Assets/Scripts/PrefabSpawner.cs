/*
 * Generate clears this object's children and then adds quantityOfEach copies of every prefab as
 * new children.
 */
using UnityEngine;

public class PrefabSpawner : MonoBehaviour
{
    public int quantityOfEach = 20;
    public GameObject[] prefabs;

    public void Generate()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // Destroy is deferred, so the old children still exist until the end of the frame.
            Destroy(transform.GetChild(i).gameObject);
        }

        foreach (GameObject prefab in prefabs)
        {
            for (int i = 0; i < quantityOfEach; i++)
            {
                // Passing true keeps each copy's world position instead of making it relative to
                // the parent.
                GameObject spawned = Instantiate(prefab, transform, true);
            }
        }
    }
}
