using System;

/// <summary>
/// Requirement to get a gift or map reward.
/// </summary>
[Serializable]
public class MapRewardRequirement
{
    public MapRewardRequirement( RequirementType reqType, int nParameter )
    {
        m_Requirement = reqType;
        m_Parameter = nParameter;
    }
    /// <summary>
    /// Each requirement type reads m_Parameter differently, such as a star total or a friend count.
    /// </summary>
    public enum RequirementType
    {
        StarCount = 0,
        InviteFriends,
        invalid
    }
    public RequirementType m_Requirement;
    public int m_Parameter;
}
