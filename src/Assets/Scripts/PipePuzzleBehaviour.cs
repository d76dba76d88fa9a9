/*
 * Pipe puzzle prop with no behaviour beyond PropBehaviour, keyed by PipePuzzle.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PipePuzzleBehaviour : PropBehaviour
{
    public PipePuzzleBehaviour() : base(PropPrototypeId.PipePuzzle)
    {
    }
}
