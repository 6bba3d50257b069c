namespace Wellezo.Dravalin.Misocial.Anonymous
{
    /// <summary>
    /// Encapsulates settings used by the <see cref="IMisocialAnonymousPackage"/>.
    /// </summary>
    public class MisocialAnonymousSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MisocialAnonymousSettings"/> class.
        /// </summary>
        /// <param name="anonymousSessionIosKeychainLabel">Anonymous session iOS keychain label.</param>
        /// <param name="shouldSaveSessionInIosKeychain">
        ///     If set to <c>true</c>, should save session in the iOS keychain.
        ///     Useful in circumstances where the user has deleted and reinstalled the app.
        /// </param>
        public MisocialAnonymousSettings(string anonymousSessionIosKeychainLabel, bool shouldSaveSessionInIosKeychain = true)
        {
            // The label is stored as given; no null or empty check is made here.
            AnonymousSessionIosKeychainLabel = anonymousSessionIosKeychainLabel;
            // Defaults to true, so unless told otherwise the session is kept in the keychain and
            // can survive deleting and reinstalling the app.
            ShouldSaveSessionAcrossInstalls = shouldSaveSessionInIosKeychain;
        }

        /// <summary>
        /// Sets the anonymous session ios keychain label.
        /// </summary>
        /// <value>
        /// A unique string representing the Misocial Anonymous Session stored in the iOS keychain.
        /// </value>
        public string AnonymousSessionIosKeychainLabel { get; private set; }

        /// <summary>
        /// Sets if the Anonymous Session is saved to the iOS keychain (allowing it to out-live the app's instal).
        /// </summary>
        /// <value><c>true</c> if should save session in ios keychain; otherwise, <c>false</c>.</value>
        public bool ShouldSaveSessionAcrossInstalls { get; private set; }
    }
}
