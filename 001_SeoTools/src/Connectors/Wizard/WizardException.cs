using System;

namespace SeoTools.Connectors.Wizard
{
    public class WizardStorageException : Exception
    {
        /// <summary>
        /// The cause defaults to null, so callers may pass only a message.
        /// </summary>
        public WizardStorageException(string message, Exception e = null) : base(message, e)
        {
        }
    }

    public class ConnectorApiException : Exception
    {
        public ConnectorApiException(string message, Exception e = null) : base(message, e)
        {
        }
    }
}
