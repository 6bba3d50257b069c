/*
 * Exposes the settings and channel that the anonymous login package supplies.
 */
namespace Wellezo.Dravalin.Misocial.Anonymous
{
    public interface IMisocialAnonymousPackage
    {
        MisocialAnonymousSettings Settings { get; }

        AnonymousChannel Channel { get; }
    }
}
