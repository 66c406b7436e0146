namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons
{
    /// <summary>
    /// Uses the interface as item type, so any IListParameterItem implementation can be offered.
    /// </summary>
    public class RadioButtonsParameter : ListParameter<IListParameterItem>
    {
    }
}
