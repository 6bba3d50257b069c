namespace Wellezo.Metrics.UserAcquisition
{
    /// <summary>
    /// Assert levels to use when logging from tracker.
    /// </summary>
    public enum TrackerLogLevel
    {
        /// <summary>
        /// Print all log messages.
        /// </summary>
        Verbose = 0x01,

        /// <summary>
        /// Print most log messages.
        /// </summary>
        Debug = 0x02,

        /// <summary>
        /// Print less log messages.
        /// </summary>
        Info = 0x03,

        /// <summary>
        /// Print less log messages.
        /// </summary>
        Warning = 0x04,

        /// <summary>
        /// Print less log messages.
        /// </summary>
        Error = 0x05,

        /// <summary>
        /// Print less log messages.
        /// </summary>
        Assert = 0x06
    }
}
