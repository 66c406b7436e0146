/*
 * Date helpers: the empty date of the wizards (DateTime.MinValue) and Unix timestamps.
 */
using System;

namespace SeoTools.Utils
{
    public static class DateTimeUtils
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static bool IsNullDate(DateTime date)
        {
            return date == DateTime.MinValue;
        }

        public static DateTime UnixTimeStampToDateTime(long seconds)
        {
            return UnixEpoch.AddSeconds(seconds).ToLocalTime();
        }

        public static DateTime UnixMilliSecondsTimeStampToDateTime(long milliSeconds)
        {
            return UnixEpoch.AddMilliseconds(milliSeconds).ToLocalTime();
        }
    }
}
