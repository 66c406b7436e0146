/*
 * Holds a message and two integers, RetryAfter and RetryTimes, both set by the constructor from
 * its arguments.
 */
using System;

namespace SeoTools.Connectors.Parsers.Exceptions
{
    public class RetryException : Exception
    {
        public int RetryAfter { get; set; }

        public int RetryTimes { get; set; }

        public RetryException(int retryAfter, int retryTimes , string message) : base(message)
        {
            RetryAfter = retryAfter;
            RetryTimes = retryTimes;
        }
    }
}
