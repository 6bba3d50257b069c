/// <summary>
/// Level rating state, with Unclicked as zero, the value before any choice.
/// </summary>
public enum RateThisLevel
{
    Unclicked,
    ClickedYes,
    ClickedNo
}
