/// <summary>
/// Result of a guest selection: whether a head was chosen and, if so, its string identifier.
/// </summary>
public class GuestSelectionFinishedEvent : ZGameEvent
{
    public GuestSelectionFinishedEvent(bool bSuccess, string sSelection = null)
    {
        this.success = bSuccess;
        this.selection = sSelection;
    }

    public bool success { get; private set; }
    public string selection { get; private set; }
}
