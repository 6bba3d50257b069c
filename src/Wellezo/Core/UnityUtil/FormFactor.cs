namespace Wellezo.Core.UnityUtil
{
    /// <summary>
    /// Device form factor.
    /// </summary>
    public enum FormFactor
    {
        /// <summary>
        /// Tablet is 0, so a default-initialized FormFactor is Tablet, unlike the IAP FormFactor
        /// where 0 is Phone.
        /// </summary>
        Tablet,
        Phone
    }
}
