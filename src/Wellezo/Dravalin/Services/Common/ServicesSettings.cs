namespace Wellezo.Dravalin.Services.Common
{
    public class ServicesSettings
    {
        public ServicesSettings(string wellezoAppId)
        {
            WellezoAppId = wellezoAppId;
        }

        // The game's id on the services; requests name it in their paths and bodies.
        public string WellezoAppId { get; private set; }
    }
}
