/// <summary>
/// A game event whose only payload is one of three view actions, fixed when it is constructed.
/// </summary>
public class PuzzleViewEvent : ZGameEvent
{
    public enum actions
    {
        process,
        OverridePop,
        OverridePush_FullView,
    }

    public PuzzleViewEvent(actions eAction)
    {
        action = eAction;
    }

    public actions action { get; private set; }
}
