namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    /// <summary>
    /// Plain data holder usable both as an offered field and as a chosen value.
    /// </summary>
    public class FieldsListParameterItem : IListParameterItem, IFieldsListParameterItem
    {
        public string Identifier { get; set; }
        public string Title { get; set; }
        public string HelpText { get; set; }
        public bool IsSelected { get; set; }
    }
}
