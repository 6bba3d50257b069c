namespace Wellezo.Core.UnityUtil
{
    using UnityEngine;

    /// <summary>
    /// The device the game runs on, as the engine reports it.
    /// </summary>
    public static class DeviceInfo
    {
        public static string OperatingSystem
        {
            get { return SystemInfo.operatingSystem; }
        }

        public static string DeviceModel
        {
            get { return SystemInfo.deviceModel; }
        }

        public static string DeviceUniqueIdentifier
        {
            get { return SystemInfo.deviceUniqueIdentifier; }
        }
    }
}
