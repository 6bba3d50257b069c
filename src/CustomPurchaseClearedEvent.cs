using Wellezo.Core.Util;
using Wellezo.Dravalin.Service.Karma;
using Wellezo.Dravalin.Service.PurchaseStore;

/// <summary>
/// Event type with no payload; only its type carries meaning when raised.
/// </summary>
public class CustomPurchaseClearedEvent : ZGameEvent
{
}
