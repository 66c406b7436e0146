namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    /// <summary>
    /// Adds no members; all list behaviour comes from ListParameter.
    /// </summary>
    public class ComboBoxParameter : ListParameter<IListParameterItem>
    {
        public ComboBoxParameter() : base()
        {
        }
    }
}
