/*
 * Picks a random mesh from meshOptions for the MeshFilter, then removes itself.
 */
using UnityEngine;

public class RandomMeshOnStart : MonoBehaviour
{
    public Mesh[] meshOptions;

    public void Generate()
    {
        var index = Random.Range(0, meshOptions.Length);
        GetComponent<MeshFilter>().mesh = meshOptions[index];
        Destroy(this);
    }
}
