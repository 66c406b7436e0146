namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.RadioButtons
{
    public class UIRadioButtonsParameterModel : UIListParameterModel<UIListParameterItem>
    {
    }
}
