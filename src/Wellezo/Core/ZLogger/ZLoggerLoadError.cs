namespace Wellezo.Core.ZLogger
{
    /// <summary>
    /// Collect load errors.
    /// </summary>
    public enum ZLoggerLoadError
    {
        /// <summary>
        /// If there's no errors.
        /// </summary>
        None = 1,

        /// <summary>
        /// If there's some problem getting access to the resource.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// The resource is not there.
        /// </summary>
        NotFound = -2,

        /// <summary>
        /// The format of the data is incorrect.
        /// </summary>
        InvalidFormat = -3
    }
}
