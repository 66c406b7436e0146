/*
 * Plain data for one field entry: identifier, display title, help text and checked state.
 */

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    public class FieldsListParameterItem : IFieldsListParameterItem
    {
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string HelpText { get; set; }
        public bool IsSelected { get; set; }
    }
}
