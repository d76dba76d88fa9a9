/*
 * Checks on wake via SUtil.ReleaseAssert that head is assigned.
 */
using UnityEngine;

public class OtherPlayerBehaviour : MonoBehaviour
{
    public GameObject head;

    public void Awake()
    {
        SUtil.ReleaseAssert(head != null);
    }
}
