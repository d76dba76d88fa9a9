/*
 * Base component linking a scene object to a prop in the world through propHandle and a fixed
 * prototype id. It lazily caches the child node bodies and item sockets in a fixed order,
 * including disabled ones. resetVisualisation resets the parts and numbers the node bodies by that
 * order, and FixedUpdate refreshes sockets and parts on every physics step. The tooltip helpers
 * create elements by name or in a set order, and the matching update methods find them again by
 * name or in that same order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public abstract class PropBehaviour : MonoBehaviour
{
    [HideInInspector]
    public PropHandle propHandle;
    [HideInInspector]
    public readonly PropPrototypeId PropPrototypeId;
    /// <summary>
    /// Each flag lets its list be gathered once; children added or removed later are not picked up.
    /// </summary>
    bool _myNodeBodiesInitialized = false;
    List<NodeBody> _myNodeBodies;
    public List<NodeBody> myNodeBodies
    {
        get
        {
            if (!_myNodeBodiesInitialized)
            {
                _myNodeBodiesInitialized = true;
                // Fixed order, disabled included, keeps each node body's index stable across
                // resets.
                _myNodeBodies = Utils.getComponentsInChildrenFixedOrderIncludingDisabled<NodeBody>(gameObject);
            }
            return _myNodeBodies;
        }
    }
    bool _myItemSocketsInitialized = false;
    List<ItemSocket> _myItemSockets;
    public List<ItemSocket> myItemSockets
    {
        get
        {
            if (!_myItemSocketsInitialized)
            {
                _myItemSocketsInitialized = true;
                _myItemSockets = Utils.getComponentsInChildrenFixedOrderIncludingDisabled<ItemSocket>(gameObject);
            }
            return _myItemSockets;
        }
    }
    /// <summary>
    /// Iterated in both reset and update, so it must not be null.
    /// </summary>
    public MachinePart[] parts;

    protected PropBehaviour(PropPrototypeId propPrototypeId)
    {
        PropPrototypeId = propPrototypeId;
    }

    public BoxCollider getMainCollider()
    {
        return GetComponent<BoxCollider>();
    }

    public virtual void resetVisualisation(bool isNewlyCreated)
    {
        foreach (var part in parts)
        {
            part.resetVisualization();
        }
        for (int i = 0; i < myNodeBodies.Count; i++)
        {
            // Each node body receives its position in the fixed-order list as its index.
            myNodeBodies[i].setup(this, i);
        }
    }

    public void FixedUpdate()
    {
        // Runs every physics step regardless of the tick throttles in subclass Update methods.
        // Subclasses that also call updateVisualisation there refresh twice on those ticks.
        updateVisualisation();
    }

    public void updateVisualisation()
    {
        foreach (var itemSocket in myItemSockets)
        {
            itemSocket.UpdateVisuals();
        }
        foreach (var part in parts)
        {
            part.updateVisualization();
        }
    }

    public virtual void Update()
    {
    }

    public virtual TooltipElement createTooltip()
    {
        var tooltip = new TooltipElement();
        addBasePropElements(tooltip);
        return tooltip;
    }

    public unsafe void addBasePropElements(TooltipElement tooltip)
    {
        var prototype = PropPrototypes.instance[propHandle.p->prototypeId];
        // A prototype named "None" gets no heading and no description.
        if (prototype.name != "None")
        {
            var titleLabel = new Label { name = "heading", text = prototype.name };
            titleLabel.AddToClassList("hudtext-large");
            tooltip.Add(titleLabel);

            if (prototype.description != null)
            {
                var descriptionLabel = new Label { name = "description", text = prototype.description };
                descriptionLabel.AddToClassList("hudtext");
                tooltip.Add(descriptionLabel);
            }
        }
    }
    public void addActiveStatusTooltip(TooltipElement tooltip)
    {
        // Starts as inactive and incorrect. The name "satisfied" is what subclass updateTooltip
        // methods query for.
        var status = new StatusElement
        {
            title = "Status:",
            name = "satisfied",
            status = "Inactive"
        };
        status.SetCorrectness(false);
        tooltip.Add(status);
    }
    public unsafe void addFluidOnlyNeedTooltip(TooltipElement tooltip)
    {
        var prop = propHandle.p;
        var node = prop->getNode(0).p;

        var titleLabel = new Label { text = "Needs:" };
        titleLabel.AddToClassList("hudtext");
        titleLabel.AddToClassList("sectionheader");

        tooltip.Add(titleLabel);

        // Only input points with a static fluid other than None get a row, so rows follow
        // connection-point order.
        for (int i = 0; i < node->connectionPointCount; ++i)
        {
            var cp = SystemHolder.instance.world.get(node->getConnectionPoint(i));
            var type = cp->connectionType;
            if (type == ConnectionPointType.Input)
            {
                var fluid = cp->staticItemType;
                if (fluid != FluidPrototypeId.None)
                {
                    var connected = cp->connectedTo != null;
                    var correctFluid = false;
                    if (connected)
                    {
                        var connectedBuffer = SystemHolder.instance.world.get(cp->connectedTo);
                        correctFluid = connectedBuffer->currentItemType == fluid;
                    }

                    var status = new ConnectionPointStatusElement();
                    status.AddToClassList("tooltip_list_item");
                    status.direction = type.ToString();
                    status.fluid = fluid.ToString();
                    // For example, an input linked to a buffer holding another fluid reads "Wrong
                    // Fluid", and an unlinked input reads "Not Connected".
                    status.msg = correctFluid
                        ? "Working"
                        : connected
                            ? "Wrong Fluid"
                            : "Not Connected";
                    status.SetCorrectness(connected && correctFluid);

                    tooltip.Add(status);
                }
            }
        }
    }

    public virtual void updateTooltip(TooltipElement tooltip)
    {

    }

    public void updateActiveStatusTooltip(TooltipElement tooltip)
    {

    }

    public unsafe void updateFluidOnlyNeedTooltip(TooltipElement tooltip)
    {
        // Elements come back in tree order, matching the order addFluidOnlyNeedTooltip added them.
        var statusElements = tooltip.Query<ConnectionPointStatusElement>().ToList();
        var prop = propHandle.p;
        var node = prop->getNode(0).p;

        int idx = 0;
        for (int i = 0; i < node->connectionPointCount; ++i)
        {
            var cp = SystemHolder.instance.world.get(node->getConnectionPoint(i));
            var type = cp->connectionType;
            if (type == ConnectionPointType.Input)
            {
                var fluid = cp->staticItemType;
                if (fluid != FluidPrototypeId.None)
                {
                    var msg = "Not Connected";
                    var connected = cp->connectedTo != null;
                    var correctFluid = false;
                    if (connected)
                    {
                        var connectedBuffer = SystemHolder.instance.world.get(cp->connectedTo);
                        correctFluid = connectedBuffer->currentItemType == fluid;
                        msg = correctFluid ? "Working" : "Wrong Fluid";
                    }

                    // idx advances only under the same filter used when building the rows. The
                    // number of matching points must equal the number of rows, or this index
                    // fails.
                    var statusElement = statusElements[idx];
                    statusElement.direction = type.ToString();
                    statusElement.fluid = fluid.ToString();
                    statusElement.SetCorrectness(connected && correctFluid);
                    statusElement.msg = msg;

                    ++idx;
                }
            }
        }
    }
}
