namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Which Android store the game is built for.
    /// </summary>
    public enum AndroidStore
    {
        /// <summary>
        /// Designates the Google Play store.
        /// </summary>
        GooglePlay,

        /// <summary>
        /// Designates the Amazon store.
        /// </summary>
        Amazon
    }
}
