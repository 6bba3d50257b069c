/*
 * Immutable settings for the game SKU version and the login polling interval, which LoginMonitor
 * treats as seconds by multiplying by 1000.
 */
namespace Wellezo.Dravalin.Misocial.Common
{
    public class MisocialCommonSettings
    {
        public MisocialCommonSettings(string gameSkuVersion, float loginMonitoringInterval = 3f)
        {
            GameSkuVersion = gameSkuVersion;
            LoginMonitoringInterval = loginMonitoringInterval;
        }

        public string GameSkuVersion { get; private set; }
        public float LoginMonitoringInterval { get; private set; }
    }
}
