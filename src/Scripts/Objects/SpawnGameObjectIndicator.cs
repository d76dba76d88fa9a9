/*
 * Spawns a prefab at this indicator's position with no rotation on each switch: upEdgePrefab when
 * turned on, downEdgePrefab when turned off. Either may be left empty to spawn nothing.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SpawnGameObjectIndicator : BaseIndicator
{
    public GameObject upEdgePrefab;
    public GameObject downEdgePrefab;

    protected override void SetStateOn(bool skip = false)
    {
        if (upEdgePrefab != null) {
            Instantiate(upEdgePrefab, transform.position, Quaternion.identity);
        }
    }

    protected override void SetStateOff(bool skip = false)
    {
        if (downEdgePrefab != null) {
            Instantiate(downEdgePrefab, transform.position, Quaternion.identity);
        }
    }
}
