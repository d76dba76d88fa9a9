/*
 * Spawns upEdgePrefab where the indicator is when it turns on, and downEdgePrefab when it turns
 * off. Each spawned body gets the velocity of the nearest Rigidbody among the first four
 * ancestors, found once in Awake.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SpawnRigidbodyIndicator : BaseIndicator
{
    public GameObject upEdgePrefab;
    public GameObject downEdgePrefab;
    [SerializeField] private Rigidbody parentRigidbody;

    /// <summary>
    /// The empty override means the base Start logic never runs for this indicator.
    /// </summary>
    public override void Start() {

    }

    public override void Awake() {
        base.Awake();
        var ancestor = transform.parent;
        // attempts to get the rigidbody of a parent of the indicator up to four levels up
        for (int i = 0; i < 4 && ancestor != null; i++) {
            // The nearest ancestor wins. The search stops at the first Rigidbody, or after four
            // levels, or at the root.
            Rigidbody parentRigidbody = ancestor.GetComponent<Rigidbody>();
            if (parentRigidbody != null) {
                this.parentRigidbody = parentRigidbody;
                return;
            }
            ancestor = ancestor.parent;
        }
    }

    protected override void SetStateOn(bool skip = false)
    {
        if (upEdgePrefab != null) {
            // Spawned with identity rotation, not the indicator's own rotation.
            GameObject go = Instantiate(upEdgePrefab, transform.position, Quaternion.identity);
            Rigidbody r = go.GetComponent<Rigidbody>();
            // The copied velocity makes the spawned object move along with its carrier instead of
            // starting at rest.
            r.velocity = parentRigidbody.velocity;
        }
    }

    protected override void SetStateOff(bool skip = false)
    {
        if (downEdgePrefab != null) {
            GameObject go = Instantiate(downEdgePrefab, transform.position, Quaternion.identity);
            Rigidbody r = go.GetComponent<Rigidbody>();
            r.velocity = parentRigidbody.velocity;
        }
    }
}
