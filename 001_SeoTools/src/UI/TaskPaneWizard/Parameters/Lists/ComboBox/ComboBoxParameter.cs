/*
 * Single-choice list parameter that adds nothing to its ListParameter base.
 */
using SeoToolsUI.TaskPaneWizard.Parameters.Lists;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public class ComboBoxParameter : ListParameter<IListParameterItem>
    {
    }
}
