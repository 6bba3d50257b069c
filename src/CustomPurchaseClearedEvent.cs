/*
 * Carries no data; listeners react only to its being raised.
 */
using Wellezo.Core.Util;

public class CustomPurchaseClearedEvent : ZGameEvent
{
}
