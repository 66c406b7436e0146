// Stand-in for the Exceptionless client (namespace Exceptionless): only the members the sign-in hub
// client calls. The remote error service is not to be had: logs and exceptions are written to the
// process's trace listeners instead of being sent.
using System;
using System.Diagnostics;

namespace Exceptionless
{
    public class ExceptionlessClient
    {
        public ExceptionlessClient(string apiKey)
        {
            ApiKey = apiKey;
        }

        public string ApiKey { get; }

        internal void Submit(string type, string text)
        {
            Trace.WriteLine(text, "Exceptionless " + type);
        }
    }

    public static class ExceptionlessClientExtensions
    {
        public static void SubmitLog(this ExceptionlessClient client, string message)
        {
            client.Submit("log", message);
        }

        public static void SubmitException(this ExceptionlessClient client, Exception exception)
        {
            client.Submit("error", exception.ToString());
        }
    }
}
