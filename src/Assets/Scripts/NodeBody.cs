/*
 * Unity component for one node of a prop. setup links it to its owning PropBehaviour and its index
 * there, and numbers its child connection-point bodies in a fixed order. Update shows the node's
 * satisfied flag on the optional indicator. getNode goes through the owner's prop handle, so setup
 * must run before Update or getNode.
 */
using System.Collections.Generic;
using UnityEngine;

public class NodeBody : MonoBehaviour
{
    PropBehaviour owner;
    int indexInOwner;
    public BaseIndicator activeIndicator;


    bool _connectionsInitialized;
    List<ConnectionPointBody> _myConnectionPointBodies;

    public List<ConnectionPointBody> myConnectionPointBodies
    {
        get
        {
            // Looked up once, on first access, and then cached. Disabled children are included in
            // a fixed order, so the index given to each body in setup stays stable.
            if (!_connectionsInitialized)
            {
                _connectionsInitialized = true;
                _myConnectionPointBodies = Utils.getComponentsInChildrenFixedOrderIncludingDisabled<ConnectionPointBody>(gameObject);
            }
            return _myConnectionPointBodies;
        }
    }


    public virtual void Awake()
    {
        if (activeIndicator != null)
            activeIndicator.Init(false);
    }

    public unsafe Node* getNode()
    {
        return owner.propHandle.p->getNode(indexInOwner).p;
    }

    public void setup(PropBehaviour owner, int indexInOwner)
    {
        this.owner = owner;
        this.indexInOwner = indexInOwner;

        for (int i = 0; i < myConnectionPointBodies.Count; ++i)
        {
            myConnectionPointBodies[i].setup(this, i);
        }
    }

    public virtual unsafe void Update()
    {
        if (activeIndicator == null)
        {
            return;
        }

        // Reads the simulated node straight through the pointer each frame.
        bool filled = getNode()->satisfied;
        activeIndicator.SetState(filled);
    }
}
