/*
 * Game event carrying one flag: whether to enable the powerup button.
 */
using UnityEngine;

public class PowerupButtonEnableEvent : ZGameEvent
{
    public bool bEnable;
    public PowerupButtonEnableEvent(bool bEnable)
    {
        this.bEnable = bEnable;
    }
}
