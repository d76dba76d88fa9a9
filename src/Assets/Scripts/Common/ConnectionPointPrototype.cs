/*
 * Plain data describing one connection point relative to its prop.
 */
using UnityEngine;

public class ConnectionPointPrototype
{
    public PipeType pipeType;
    public ConnectionPointType connectionType;
    public FluidPrototypeId staticItemType;
    public Vector3 positionRelativeToProp;
}
