/*
 * Passes on and off straight to BaseIndicator, with skip always sent as false.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class SoundLoopWhileIndicator : BaseIndicator
{
    protected override void SetStateOn(bool skip = false)
    {
        base.SetStateOn(false);
    }

    protected override void SetStateOff(bool skip = false)
    {
        base.SetStateOff(false);
    }
}
