using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public class ComboBoxParameterController : ParameterController<ComboBoxParameter, UIComboBoxParameterModel>
    {
        /// <summary>
        /// Links each parameter item to the UI item built for it, both ways. It is rebuilt on every
        /// SetModelFromParameter, so UI items from an earlier fill no longer map back.
        /// </summary>
        private Map<IListParameterItem, UIListParameterItem> itemMap;
        /// <summary>
        /// True while the model is being filled from the parameter, so selection changes caused by
        /// that fill are not written back to Parameter.Value.
        /// </summary>
        private bool isUpdating;
        public ComboBoxParameterController(ComboBoxParameter parameter) : base(parameter)
        {
        }
        protected override UIComboBoxParameterModel CreateModel()
        {
            return CreateComboBoxModel();
        }
        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            isUpdating = true;
            // An item with no title shows its identifier as text instead.
            itemMap = Parameter.Items.ToMap(item => new UIListParameterItem {
                Title = string.IsNullOrEmpty(item.Title) ? item.Identifier.ToString() : item.Title});
            while (true)
            {
                Model.Items = new System.Collections.ObjectModel.ObservableCollection<UIListParameterItem>(itemMap.Forward);
                // The value is looked up in the map, so Parameter.Value is expected to be one of
                // Parameter.Items.
                Model.SelectedItem = Parameter.Value != null ? itemMap.Forward[Parameter.Value] : null;
                break;
            }
            isUpdating = false;
        }
        protected override void OnModelPropertyChanged(string property)
        {
            if (PropertyNameMatches(property, Module1.ade<string>(377826770u)))
            {
                while (true)
                {
                    if (isUpdating)
                        break;
                    // A null selection clears the parameter value. Otherwise the chosen UI item is
                    // mapped back to its parameter item.
                    Parameter.Value = Model.SelectedItem != null ? itemMap.Reverse[Model.SelectedItem] : null;
                    break;
                }
            }
        }
        internal static UIComboBoxParameterModel CreateComboBoxModel() {
            return new UIComboBoxParameterModel();
        }
        internal static bool PropertyNameMatches(string a, string e) {
            return a == e;
        }
    }
}
