/// <summary>
/// Condition kinds In, NotIn and All, with In as zero.
/// </summary>
public enum UIStatesConditionTypes
{
    In,
    NotIn,
    All
}
