/*
 * Decides whether an exception from the connectors wizard is reported to the user. It returns true
 * after showing an error, so callers can use it as an exception filter and swallow the exception.
 * API and local storage failures get specific messages. Any other exception gets a generic
 * message, unless a debugger is attached; then false lets it propagate.
 */
using SeoTools.Connectors.Wizard.UI;
using SeoTools.Utils;
using System;
using System.Linq;

namespace SeoTools.Connectors.Wizard.UI
{
    public static class WizardErrorHandler
    {
        public static bool Handle(Exception ex)
        {
            if (ex is ConnectorApiException)
            {
                // Only these transport-level inner causes count as API failures; any other inner
                // exception falls through to the generic branch below.
                if (ex.InnerException is SeoToolsConnectorApi.Client.ApiException ||
                    ex.InnerException is System.Net.Http.HttpRequestException ||
                    ex.InnerException is System.Net.WebException ||
                    ex.InnerException is System.IO.IOException)
                {
                    SeoToolsUtils.Error("Connectors wizard", "Failed to receive data from connectors API.", ex);
                    return true;
                }
            }
            if (ex is WizardStorageException)
            {
                if (ex.InnerException is System.IO.IOException ||
                    ex.InnerException is System.UnauthorizedAccessException ||
                    ex.InnerException is System.Security.SecurityException)
                {
                    SeoToolsUtils.Error("Connectors wizard", "Failed to access the local storage.", ex);
                    return true;
                } 
                else if (ex.InnerException is System.Xml.XmlException)
                {
                    SeoToolsUtils.Error("Connectors wizard", "Failed to parse suite XML.", ex);
                    return true;
                }
            }
            // With a debugger attached, unexpected errors are not shown, and returning false lets
            // the exception propagate to the caller.
            if (!System.Diagnostics.Debugger.IsAttached)
            {
                SeoToolsUtils.Error("Connectors wizard", "Unexpected error", ex);
                return true;
            }
            return false;
        }

    }
}
