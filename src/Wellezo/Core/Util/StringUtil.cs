namespace Wellezo.Core.Util
{
    using System;
    using System.Globalization;

    public static class StringUtil
    {
        /// <summary>
        /// Formats numbers and dates without the user's regional settings; other values give their
        /// own ToString, and null gives null.
        /// </summary>
        public static string ToStringInvariant<T>(this T value)
        {
            if (value == null)
            {
                return null;
            }

            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }

            return value.ToString();
        }
    }
}
