using UnityEngine;

/// Put on the collider that the pipe tool aims at; leads to the ConnectionPointBody on it or above it.
public class ConnectionInteractionCollider : MonoBehaviour
{
    public ConnectionPointBody GetConnectionPoint()
    {
        return GetComponentInParent<ConnectionPointBody>();
    }
}
