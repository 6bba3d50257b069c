namespace Facebook.Unity
{
    /// <summary>
    /// Open graph action types for app requests.
    /// </summary>
    public enum OGActionType
    {
        /// <summary>
        /// Members carry no explicit values, so reordering them changes their underlying integers.
        /// </summary>
        SEND,
        ASKFOR,
        TURN
    }
}
