namespace Wellezo.Core.Util
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Clocks: a monotonic seconds counter for measuring spans, and Unix timestamps in whole
    /// seconds (UTC) for the services.
    /// </summary>
    public static class TimeUtil
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>
        /// Seconds since the clock started. It only moves forward and may be read from any thread.
        /// </summary>
        public static float CurrentTime
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        public static long CurrentTimestamp()
        {
            return DateTimeToTimestamp(DateTime.UtcNow);
        }

        /// <summary>
        /// A local or unspecified time is converted to UTC first.
        /// </summary>
        public static long DateTimeToTimestamp(DateTime time)
        {
            return (long)Math.Floor((time.ToUniversalTime() - epoch).TotalSeconds);
        }

        public static DateTime TimestampToDateTime(this long timestamp)
        {
            return epoch.AddSeconds(timestamp);
        }
    }
}
