/*
 * Event-name constants and helpers that coarsen values before they are reported. Fingerprint
 * replaces a string with a short hash prefix, and the bucket methods turn counts and lengths into
 * ranges instead of exact numbers. Redacted and Other are fixed placeholder values for properties.
 */
namespace SeoTools.Tracking
{
    static class AnalyticsEvents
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

        public const string Redacted = "(local)";
        public const string Other = "(other)";

        /// <summary>
        /// Takes the first 6 bytes of the SHA-256 of the UTF-8 text as 12 lowercase hex digits.
        /// Equal inputs always give equal output, and null or empty input gives null.
        /// </summary>
        public static string Fingerprint(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            using (var hash = System.Security.Cryptography.SHA256.Create())
            {
                var bytes = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value));
                var builder = new System.Text.StringBuilder(12);
                for (var i = 0; i < 6; i++) builder.Append(bytes[i].ToString("x2"));
                return builder.ToString();
            }
        }

        /// <summary>
        /// Zero or negative gives "0", 10 gives "1-10", 11 gives "11-50", 200 gives "51-200", and
        /// 201 gives "201+".
        /// </summary>
        public static string CountBucket(int count)
        {
            if (count <= 0) return "0";
            if (count <= 10) return "1-10";
            if (count <= 50) return "11-50";
            if (count <= 200) return "51-200";
            return "201+";
        }

        /// <summary>
        /// Null and empty both give "0". A four-character value such as "abcd" falls in "4-10".
        /// </summary>
        public static string LengthBucket(string value)
        {
            if (string.IsNullOrEmpty(value)) return "0";
            if (value.Length <= 3) return "1-3";
            if (value.Length <= 10) return "4-10";
            return "11+";
        }
    }
}
