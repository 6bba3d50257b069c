/// <summary>
/// Contexts a head can be used in, with defaultUse as zero and Share as three.
/// </summary>
public enum HeadUse
{
    defaultUse,
    customerOrder,
    levelEndMob,
    Share
}
