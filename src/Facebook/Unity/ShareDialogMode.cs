namespace Facebook.Unity
{
    /// <summary>
    /// Modes of the share dialog.
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// Members carry no explicit values, so inserting one renumbers all that follow.
        /// </summary>
        AUTOMATIC,
        NATIVE,
        WEB,
        FEED
    }
}
