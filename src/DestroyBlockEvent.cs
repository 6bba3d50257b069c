/// <summary>
/// Game event holding a match block, a cascade count and a doubler flag, all stored by the
/// constructor; the type property reads the block's match type, so the block must not be null.
/// </summary>
public class DestroyBlockEvent : ZGameEvent
{
    public MatchThree.CBoardAnalyzer.CMatchBlock matchBlock;
    public int cascadeCount;
    public bool doubler;

    public DestroyBlockEvent(MatchThree.CBoardAnalyzer.CMatchBlock pMatchBlock, int cascadeCount, bool doubler)
    {
        matchBlock = pMatchBlock;
        this.cascadeCount = cascadeCount;
        this.doubler = doubler;
    }

    public MatchThree.EMatchType type
    {
        get
        {
            return matchBlock.m_eMatchType;
        }
    }
}
