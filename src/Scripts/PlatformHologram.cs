using UnityEngine;

/// The platform tool's preview: a landing and a strip towards the other end, and an indicator shown while
/// the placement is not possible.
public class PlatformHologram : MonoBehaviour
{
    public GameObject landing;
    public GameObject strip;
    public GameObject errorIndicator;

    public void setError(bool error)
    {
        errorIndicator.SetActive(error);
    }
}
