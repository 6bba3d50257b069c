namespace Wellezo.Core.Util
{
    /// <summary>
    /// Defines types of load errors that can occur loading an asset.
    /// </summary>
    public enum LoadError
    {
        /// <summary>
        /// No error. The asset was loaded successfully.
        /// </summary>
        None = 1,

        /// <summary>
        /// Unknown or unclassified error. This error is also by default the accumulator for uncategorized errors.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// The asset could not be found.
        /// </summary>
        NotFound = -2,

        /// <summary>
        /// The asset could not be read due to its format.
        /// </summary>
        InvalidFormat = -3
    }
}
