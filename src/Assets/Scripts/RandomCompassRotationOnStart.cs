using UnityEngine;

/// <summary>
/// Randomly rotates itself when the Rotate function is called.
/// </summary>
public class RandomCompassRotationOnStart : MonoBehaviour
{
    /// <summary>
    /// Rotates the object to a random cardinal rotation.
    /// </summary>
    public void Rotate() {
        transform.localEulerAngles = new Vector3(0, Random.Range(0, 4) * 90, 0);
    }
}
