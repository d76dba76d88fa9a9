/*
 * Drives a door's open/closed animation from prop state. resetVisualisation sets the indicator
 * straight to the current state, while Update calls SetState only when the computed state differs
 * from lastOpen.
 */
using UnityEngine;
using UnityEngine.UIElements;

public abstract class DoorBehaviour : PropBehaviour
{
    public BaseIndicator doorAnimIndicator;

    /// <summary>
    /// Last state sent to the indicator; comparing against it each frame makes SetState fire only
    /// on a change.
    /// </summary>
    protected  bool lastOpen;

    public bool needsItem;
    public bool needsFluid;

    public override void resetVisualisation(bool isNewlyCreated)
    {
        base.resetVisualisation(isNewlyCreated);

        this.lastOpen = this.ShouldBeOpen();
        this.doorAnimIndicator.Init(this.lastOpen);
    }

    public override void Update()
    {
        bool shouldBeOpen = this.ShouldBeOpen();
        if (shouldBeOpen == this.lastOpen) {
            return;
        }

        this.lastOpen = shouldBeOpen;

        this.doorAnimIndicator.SetState(this.lastOpen, false);
    }

    private unsafe bool ShouldBeOpen()
    {
        Prop* prop = propHandle.p;

        bool anyNodesSatisfied = false;
        bool upgraded = false;

        if (this.needsFluid) {
            for (int i = 0; i < prop->nodeCount; i++)
            {
                if (prop->getNode(i).p->satisfied) {
                    anyNodesSatisfied = true;
                }
            }
        }

        if (this.needsItem) {
            upgraded = prop->getUpgraded(0);
        }

        // Opens if needsItem is set and upgrade slot 0 is set, or if needsFluid is set and any
        // node is satisfied. With both flags false the door never opens. For example, with
        // needsFluid only and one node of three satisfied, it opens.
        return (this.needsItem && upgraded) || (this.needsFluid && anyNodesSatisfied);
    }

    protected DoorBehaviour(PropPrototypeId propPrototypeId) : base(propPrototypeId)
    {
    }
}
