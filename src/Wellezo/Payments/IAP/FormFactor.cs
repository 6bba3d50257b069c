namespace Wellezo.Payments.IAP
{
    /// <summary>
    /// Device Form Factor
    /// </summary>
    public enum FormFactor
    {
        /// <summary>
        /// Phone.
        /// </summary>
        Phone,

        /// <summary>
        /// Tablet.
        /// </summary>
        Tablet,

        /// <summary>
        /// Universal.
        /// </summary>
        Universal,

        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown
    }
}
