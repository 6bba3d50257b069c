/// <summary>
/// Game event reporting one of five selection stages, set at construction and read-only from
/// outside the class.
/// </summary>
public class PieceSelectionEvent : ZGameEvent
{
    public enum EType
    {
        selected,
        completed,
        swap,
        swapReturn,
        failed
    }

    public PieceSelectionEvent(EType eType)
    {
        type = eType;
    }

    public EType type
    {
        get;
        private set;
    }
}
