/*
 * Gives an object the PipeBody it stands for, in redirectTo.
 */
using UnityEngine;

public class PipeBodySelectionRedirect : MonoBehaviour
{
    public PipeBody redirectTo;

}
