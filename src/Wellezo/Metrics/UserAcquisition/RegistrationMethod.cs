namespace Wellezo.Metrics.UserAcquisition
{
    /// <summary>
    /// User Registration Methods.
    /// </summary>
    /// <remarks>
    /// Platform identifier.
    /// </remarks>
    public enum RegistrationMethod
    {
        /// <summary>
        /// Facebook.
        /// </summary>
        Facebook = 1,

        /// <summary>
        /// Twitter.
        /// </summary>
        Twitter = 13,

        /// <summary>
        /// Native Wellezo provider.
        /// </summary>
        Wellezo = 18,

        /// <summary>
        /// Email registration.
        /// </summary>
        Email = 19,

        /// <summary>
        /// Google+.
        /// </summary>
        GooglePlay = 21,

        /// <summary>
        /// Anonymous device provider.
        /// </summary>
        Anonymous = 24,

        /// <summary>
        /// Windows phone.
        /// </summary>
        WindowsPhone = 33,

        /// <summary>
        /// Apple Game Center.
        /// </summary>
        AppleGameCenter = 36,

        /// <summary>
        /// Steam.
        /// </summary>
        Steam = 37,

        /// <summary>
        /// Amazon Game Circle.
        /// </summary>
        AmazonGameCircle = 38,

        /// <summary>
        /// Wellezo with friends.
        /// </summary>
        WellezoWithFriends = 104,

        /// <summary>
        /// Deprecated obsolete Google+ is also known as Google.
        /// </summary>
        [System.Obsolete("Use Snid.GooglePlay instead.")]
        Google = 21,

        /// <summary>
        /// GameCenter is now Apple Game Center.
        /// </summary>
        [System.Obsolete("Use Snid.AppleGameCenter instead.")]
        GameCenter = 36,
    }
}
