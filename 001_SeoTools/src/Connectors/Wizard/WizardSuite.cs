using SeoToolsConnectorApi.Common;

namespace SeoTools.Connectors.Wizard
{
    /// <summary>
    /// Для хранения списка пакетов коннекторов с пометкой об установке
    /// </summary>
    public class WizardSuite
    {
        /// <summary>
        /// Данные о пакете
        /// </summary>
        public Suite Suite { get; set; }

        /// <summary>
        /// Установленная ревизия
        /// </summary>        
        public Revision InstalledRevision { get; set; }

        /// <summary>
        /// Идентификатор этого пакета (из URL)
        /// </summary>
        public string Id => Suite.Id;

        /// <summary>
        /// The parameterless constructor leaves Suite null, so reading Id before Suite is assigned
        /// throws a NullReferenceException.
        /// </summary>
        public WizardSuite()
        {
        }
    }
}
