namespace Wellezo.Metrics.UserAcquisition
{
    /// <summary>
    /// Events to send to the tracker backend.
    /// </summary>
    public enum TrackerEvent
    {
        /// <summary>
        /// Issuing this event will record that the user has opened the app.
        /// </summary>
        AppOpen = 1,

        /// <summary>
        /// Issue this event when a user account has been successfully registered, linked, or restored.
        /// </summary>
        Registration = 2,

        /// <summary>
        /// Send this event when you've determined that the player has completed first time user experience.
        /// </summary>
        FTUEComplete = 3,

        /// <summary>
        /// Issue this event to update the currently-known game build running on the user's system.
        /// </summary>
        GameUpdated = 4,

        /// <summary>
        /// Issue this event when you can confirm that the user has made a purchase.
        /// </summary>
        Purchase = 5,

        /// <summary>
        /// Issue this event when you can confirm that a purchase has been attempted, but
        /// failed completely.
        /// </summary>
        PurchaseFailed = 6,

        /// <summary>
        /// Issue this event when you can confirm that a purchase has been attempted, but
        /// it's impossible to tell whether or not the purchase succeeded.
        /// </summary>
        PurchaseUnknown = 7,

        /// <summary>
        /// Issue this event when you've validated the receipt, but the platform didn't return
        /// enough information for us to verify what purchase actually happened.
        /// </summary>
        PurchaseNotVerified = 8,

        /// <summary>
        /// Use this event to enable our own advertising device tracker.
        /// </summary>
        AdjustDeviceTracking = 9,

        /// <summary>
        /// The player has completed the tutorial on clicking PLAY button (TODP).
        /// </summary>
        TutorialComplete = -1000,

        /// <summary>
        /// User has leveled up for the first time since install.
        /// </summary>
        LeveledUp = -999
    }
}
