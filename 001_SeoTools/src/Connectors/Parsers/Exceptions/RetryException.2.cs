using System;

namespace SeoTools.Connectors.Parsers.Exceptions
{
    public class RetryException : Exception
    {
        /// <summary>
        /// Stored unchecked; zero or negative values reach the catching code unchanged.
        /// </summary>
        public RetryException(int retryAfter, int retryTimes, string message)
            : base(message)
        {
            RetryAfter = retryAfter;
            RetryTimes = retryTimes;
        }

        public int RetryAfter { get; set; }
        public int RetryTimes { get; set; }
    }
}
