using SeoToolsUI.TaskPaneWizard.Parameters.Lists;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public class GroupedComboBoxParameter : ListParameter<IGroupedComboBoxParameterItem>
    {
    }
}
