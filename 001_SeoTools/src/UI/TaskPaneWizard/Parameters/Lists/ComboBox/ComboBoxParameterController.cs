/*
 * Bridges a single-choice list parameter to its drop-down model. Each parameter item is mapped to
 * a display item, the model is filled from the parameter, and selection changes in the model are
 * mapped back to the parameter's Value.
 */
using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox;
using System.Collections.ObjectModel;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public class ComboBoxParameterController : ParameterController<ComboBoxParameter, UIComboBoxParameterModel>
    {
        public ComboBoxParameterController(ComboBoxParameter parameter)
            : base(parameter)
        {
        }
        
        private Map<IListParameterItem, UIListParameterItem> _itemsMap;
        /// <summary>
        /// Set while the model is filled, so the SelectedItem change raised during filling is not
        /// written back to the parameter.
        /// </summary>
        private bool _syncing;

        protected override UIComboBoxParameterModel CreateModel()
        {
            return new UIComboBoxParameterModel();
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            _syncing = true;

            _itemsMap = Parameter.Items.ToMap(item => new UIListParameterItem
            {
                Title = !string.IsNullOrEmpty(item.Title) ? item.Title : item.Identifier.ToString()
            });

            Model.Items = new ObservableCollection<UIListParameterItem>(_itemsMap.Forward);
            Model.SelectedItem = Parameter.Value != null ? _itemsMap.Forward[Parameter.Value] : null;

            _syncing = false;
        }

        protected override void OnModelPropertyChanged(string property)
        {
            if (property == nameof(UIComboBoxParameterModel.SelectedItem) && !_syncing)
            {
                Parameter.Value = Model.SelectedItem != null ? _itemsMap.Reverse[Model.SelectedItem] : null;
            }
        }
    }
}
