/// <summary>
/// Game event carrying a match type and a time to destroy, both set at construction and read-only
/// from outside the class.
/// </summary>
public class PreDestroyBlockEvent : ZGameEvent
{
    public PreDestroyBlockEvent(MatchThree.EMatchType eType, float fTimeToDestroy)
    {
        type = eType;
        timeToDestroy = fTimeToDestroy;
    }

    public MatchThree.EMatchType type
    {
        get;
        private set;
    }

    public float timeToDestroy
    {
        get;
        private set;
    }
}
