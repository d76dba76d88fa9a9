/*
 * A movable, highlightable zone: highlighting sets its Animator's open flag, moves resolve to the
 * handle of the enclosing PropBehaviour, and super-tool access is granted instead of the interface
 * default.
 */
using UnityEngine;

public class SuperGrabZone : MonoBehaviour, IAmMovable, IGetHighlighted
{
    public void HighlightOn()
    {
        GetComponent<Animator>().SetBool("open", value: true);
    }

    public void HighlightOff()
    {
        GetComponent<Animator>().SetBool("open", value: false);
    }

    public GameObject GetGameObject()
    {
        return base.gameObject;
    }

    public PropHandle GetHandle()
    {
        return GetComponentInParent<PropBehaviour>().propHandle;
    }

    public bool isSuperAccessable()
    {
        return true;
    }
}
