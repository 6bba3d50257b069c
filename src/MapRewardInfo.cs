using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Structure holding the gifts of a map reward and the additional requirements to get them
/// </summary>
[Serializable]
public class MapRewardInfo
{
    /// <summary>
    /// A reward may hold several gifts, all granted together once every additional requirement is
    /// met.
    /// </summary>
    public List<MapRewardGift> m_Rewards = new List<MapRewardGift>();
    public List<MapRewardRequirement> m_AdditionalRequirements = new List<MapRewardRequirement>();
}
