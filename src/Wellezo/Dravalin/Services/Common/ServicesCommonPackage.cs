namespace Wellezo.Dravalin.Services.Common
{
    // The client and settings that every service package is built from.
    public class ServicesCommonPackage : IServicesCommonPackage
    {
        public ServicesCommonPackage(ServicesSettings settings, IServiceClient client)
        {
            Settings = settings;
            Client = client;
        }

        public IServiceClient Client { get; private set; }

        public ServicesSettings Settings { get; private set; }
    }
}
