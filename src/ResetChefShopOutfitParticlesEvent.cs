/// <summary>
/// Declares an event type deriving from ZGameEvent that adds no fields or behaviour.
/// </summary>
public class ResetChefShopOutfitParticlesEvent : ZGameEvent
{

}
