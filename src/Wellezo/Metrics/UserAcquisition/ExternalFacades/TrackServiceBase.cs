namespace Wellezo.Metrics.UserAcquisition.ExternalFacades
{
    // The package's view of the game's track service: the attribution tracker is handed one so it
    // can report through it; this package has no dependency on the track package itself.
    public abstract class TrackServiceBase
    {
    }
}
