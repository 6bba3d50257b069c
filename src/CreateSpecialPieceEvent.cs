/// <summary>
/// Game event with no fields; only its type sets it apart.
/// </summary>
public class CreateSpecialPieceEvent : ZGameEvent
{
    public CreateSpecialPieceEvent()
    {
    }
}
