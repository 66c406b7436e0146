namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public interface IGroupedComboBoxCustomValueParameterItem : IListParameterItem, IGroupedComboBoxParameterItem
    {
        /// <summary>
        /// Unlike the inherited members, IsCustom is settable, so the flag can change later.
        /// </summary>
        bool IsCustom { get; set; }
    }
}
