using System.Security.Cryptography;
using System.Text;

namespace SeoTools.Tracking
{
    /// <summary>
    /// Event names and property helpers for usage tracking.
    ///
    /// Values that depend on a domain are stored as a Fingerprint, which is stable
    /// per value rather than the value itself.
    /// </summary>
    internal static class AnalyticsEvents
    {
        public const string AddinOpened = "addin_opened";
        public const string FunctionUsed = "function_used";
        public const string ConnectorUsed = "connector_used";
        public const string ConnectorDirectoryUsed = "connector_directory_used";
        public const string ConnectorInstalled = "connector_installed";
        public const string ConnectorRemoved = "connector_removed";
        public const string SpiderStarted = "spider_started";
        public const string ToolUsed = "tool_used";
        public const string UiOpened = "ui_opened";
        public const string CommandInvoked = "command_invoked";

        /// <summary>
        /// Placeholder for a value that is not recorded.
        /// </summary>
        public const string Redacted = "(local)";

        /// <summary>
        /// Placeholder for a value that matches none of the known ones.
        /// </summary>
        public const string Other = "(other)";

        /// <summary>
        /// A stable identifier for a value, taken from a hash of it. The same value
        /// always produces the same identifier, so counts and groupings still work.
        /// </summary>
        public static string Fingerprint(string value)
        {
            // Null and empty give null, so a missing value stays missing and is never counted as a
            // fingerprint.
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            using (var sha = SHA256.Create())
            {
                // UTF-8 bytes make the fingerprint independent of culture and machine, so the same
                // string always groups together.
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(value));
                var builder = new StringBuilder(12);

                // Only the first 6 of the 32 hash bytes are kept, giving 12 lowercase hex
                // characters, e.g. "3f2a9c01d4e7".
                for (int i = 0; i < 6; i++)
                {
                    builder.Append(hash[i].ToString("x2"));
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Buckets a count coarsely, so only the order of magnitude is sent.
        /// </summary>
        public static string CountBucket(int count)
        {
            // Zero and negative counts both report "0".
            if (count <= 0)
            {
                return "0";
            }

            // Bounds are inclusive: 10 gives "1-10" and 11 gives "11-50".
            if (count <= 10)
            {
                return "1-10";
            }

            if (count <= 50)
            {
                return "11-50";
            }

            if (count <= 200)
            {
                return "51-200";
            }

            return "201+";
        }

        /// <summary>
        /// Buckets a length, for the same reason as <see cref="CountBucket"/>.
        /// </summary>
        public static string LengthBucket(string value)
        {
            // Null and empty both report "0". Length counts UTF-16 code units, not visible
            // characters.
            if (string.IsNullOrEmpty(value))
            {
                return "0";
            }

            if (value.Length <= 3)
            {
                return "1-3";
            }

            if (value.Length <= 10)
            {
                return "4-10";
            }

            return "11+";
        }
    }
}
