/*
 * Shows a pipe junction's sphere mesh only while every connection point of its first node is
 * joined to another point. It also sizes the sphere collider from that node's first pipe type when
 * the visual is reset.
 */
using UnityEngine;

public class IntermediatePipeSphereBehaviour : PropBehaviour
{
    [SerializeField]
    private GameObject sphereMesh;

    public IntermediatePipeSphereBehaviour() : base(PropPrototypeId.IntermediatePipeSphere)
    {
    }

    public override unsafe void Update()
    {
        // Runs every sixth tick, offset by instance ID, to spread the scans across objects.
        ulong tickrate = 6;
        if ((ulong)gameObject.GetInstanceID() % tickrate != SystemHolder.instance.world.data.currentTick % tickrate)
        {
            return;
        }

        Prop* prop = propHandle.p;

        Node* node = prop->getNode(0).p;

        // A node with no connection points keeps the mesh shown. The first point whose connectedTo
        // does not resolve hides the mesh and ends the scan.
        bool shouldBeActive = true;

        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPointHandle thisHandle = node->getConnectionPoint(i);
            ConnectionPoint* thisPoint = SystemHolder.instance.world.get(thisHandle);
            ConnectionPoint* otherPoint = SystemHolder.instance.world.tryGet(thisPoint->connectedTo);
            if (otherPoint == null) {
                shouldBeActive = false;
                break;
            }
        }

        sphereMesh.SetActive(shouldBeActive);
    }

    public unsafe override void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);

        Prop *prop = propHandle.p;
        Node* node = (SystemHolder.instance.world.get(prop->getNode(0)));
        // Requires node 0 to have at least one connection point, whose pipe type indexes the
        // radius table.
        ConnectionPoint* connectionPoint = (SystemHolder.instance.world.get(node->getConnectionPoint(0)));
        GetComponent<SphereCollider>().radius = Constants.pipeTypeRadii[connectionPoint->pipeType];
    }
}
