namespace Wellezo.Core.Util
{
    /// <summary>
    /// Provides a way to get hard-coded ClientIds.
    /// </summary>
    /// <remarks>Do not change the IDs of these client enums! Or you'll break our services.</remarks>
    public enum ClientId
    {
        /// <summary>
        /// Client ID we don't account for at build time.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// The HTML5 Web client.
        /// </summary>
        Web = 1,

        /// <summary>
        /// The iPhone client.
        /// </summary>
        iPhone = 2,

        /// <summary>
        /// The iPad client.
        /// </summary>
        iPad = 25,

        /// <summary>
        /// The Android smartphone client.
        /// </summary>
        AndroidPhone = 3,

        /// <summary>
        /// The Android Gingerbread tablet client.
        /// </summary>
        AndroidTablet = 13,

        /// <summary>
        /// The Amazon Kindle Tablet client.
        /// </summary>
        Kindle = 24,

        /// <summary>
        /// Belongs to the Windows PC windowed client.
        /// </summary>
        PC = 273,

        /// <summary>
        /// Belongs to the Macintosh windowed client.
        /// </summary>
        MAC = 274,

        /// <summary>
        /// Belongs to the Windows Phone Direct X client.
        /// </summary>
        WP8 = 26,

        /// <summary>
        /// Belongs to the Windows Phone Metro client.
        /// </summary>
        Metro = 27
    }
}
