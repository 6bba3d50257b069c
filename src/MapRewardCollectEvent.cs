/*
 * Event object that carries the reward level of a collected map reward.
 */
using UnityEngine;

public class MapRewardCollectEvent : ZGameEvent
{
    public int rewardLevel;
    
    public MapRewardCollectEvent( int rewardLevel ) : base()
    {
        this.rewardLevel = rewardLevel;
    }
}
