using SeoTools.UI.TaskPaneWizard;

namespace SeoTools.Connectors.Converters
{
    public interface IConverter
    {
        /// <summary>
        /// Named-argument callers must write Identifier with its capital I.
        /// </summary>
        ResultCell Convert(string input, string Identifier);
    }
}
