/*
 * Exposes the shared service client and settings that the service packages use.
 */
namespace Wellezo.Dravalin.Services.Common
{
    public interface IServicesCommonPackage
    {
        IServiceClient Client { get; }

        ServicesSettings Settings { get; }
    }
}
