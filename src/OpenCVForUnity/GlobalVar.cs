namespace OpenCVForUnity
{
    /// <summary>
    /// A global variable class for OpenCVForUnityPlugin.
    /// </summary>
    public static class GlobalVar
    {
        /// <summary>
        /// This name is shared by the native imports of the plugin, so it must match the native
        /// library file name.
        /// </summary>
        public const string DLLIMPORT_STR = "opencvforunity";
    }
}
