/// <summary>
/// Signals that a starter pack was bought, carrying the identifier of the purchased product.
/// </summary>
public class StarterPackBoughtEvent : ZGameEvent
{
    public string m_sStarterPackProductIdentifier;

    public StarterPackBoughtEvent(string sStarterPackProductIdentifier)
    {
        m_sStarterPackProductIdentifier = sStarterPackProductIdentifier;
    }
}
