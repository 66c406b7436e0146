using System;

namespace SeoTools.Connectors.Wizard
{

    /// <summary>
    /// Параметры для доступа к ConnectorApi
    /// </summary>
    public class ConnectorApiSettings
    {
        /// <summary>
        /// VersionedSuiteStorage refuses settings whose ClientVerson is null.
        /// </summary>
        public Version ClientVerson { get; set; }
        public Uri ApiUrl { get; set; }

        public ConnectorApiSettings()
        {
        }
    }
}
