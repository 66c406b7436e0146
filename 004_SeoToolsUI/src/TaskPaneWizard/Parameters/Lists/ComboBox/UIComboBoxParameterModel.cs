namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public class UIComboBoxParameterModel : UIListParameterModel<UIListParameterItem>
    {
    }
}
