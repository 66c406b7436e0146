using System;

namespace SeoTools.Utils
{
    public static class DateTimeUtils
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC, as the local time of this machine.
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
        {
            return UnixEpoch.AddSeconds(unixTimeStamp).ToLocalTime();
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, as the local time of this machine.
        /// </summary>
        public static DateTime UnixMilliSecondsTimeStampToDateTime(long unixTimeStamp)
        {
            return UnixEpoch.AddMilliseconds(unixTimeStamp).ToLocalTime();
        }
    }
}
