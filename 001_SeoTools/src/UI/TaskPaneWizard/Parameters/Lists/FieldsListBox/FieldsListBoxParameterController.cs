/*
 * Connects the field list parameter to its checklist model. Each field gets a display item with
 * its checked state. Whenever a box is toggled or items are dragged, the parameter's checked list
 * and full order are rebuilt from the model's current order.
 */
using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.FieldsListBox;
using System.Collections.ObjectModel;
using System.Linq;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    public class FieldsListBoxParameterController : ParameterController<FieldsListBoxParameter, SeoToolsUI.TaskPaneWizard.Parameters.Lists.FieldsListBox.UIFieldsListBoxParameterModel>
    {
        public FieldsListBoxParameterController(FieldsListBoxParameter parameter) : base(parameter)
        {
        }

        private Map<IFieldsListParameterItem, UIFieldsListBoxParameterItem> _itemsMap;

        protected override UIFieldsListBoxParameterModel CreateModel()
        {
            return new UIFieldsListBoxParameterModel();
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            _itemsMap = Parameter.Items.ToMap(item => new UIFieldsListBoxParameterItem
            {
                Title = !string.IsNullOrEmpty(item.Title) ? item.Title : item.Identifier.ToString(),
                HelpText = item.HelpText,
                IsSelected = Parameter.Value?.Any(i => i.Identifier == item.Identifier) ?? false
            });

            Model.Items = new ObservableCollection<UIFieldsListBoxParameterItem>(_itemsMap.Forward);

            // Removing the handler before adding it keeps repeated model refreshes from
            // subscribing twice.
            Model.DragAndDropHappens -= UIFieldsListBoxParameterModel_DragAndDropHappens;

            Model.DragAndDropHappens += UIFieldsListBoxParameterModel_DragAndDropHappens;

            foreach (var item in Model.Items)
            {
                // Items are created fresh on each refresh, so each one gets its own handler.
                item.PropertyChanged += (s, e) => OnItemPropertyChanged(e.PropertyName);
            }
        }

        private void UIFieldsListBoxParameterModel_DragAndDropHappens()
        {
            // Both lists are built from the current Model.Items order; later reorders and toggles
            // replace them.
            Parameter.Value = Model.Items.Where(item => item.IsSelected).Select(item => _itemsMap.Reverse[item]).ToList();
            Parameter.AllValuesOrder = Model.Items.Select(item => _itemsMap.Reverse[item]).ToList();
        }

        /// <summary>
        /// Nothing to do here; changes arrive through item events and the drag event.
        /// </summary>
        protected override void OnModelPropertyChanged(string property)
        {
            
        }
        private void OnItemPropertyChanged(string property)
        {
            if (property == nameof(UIFieldsListBoxParameterItem.IsSelected))
            {
                Parameter.Value = Model.Items.Where(item => item.IsSelected).Select(item => _itemsMap.Reverse[item]).ToList();
                Parameter.AllValuesOrder = Model.Items.Select(item => _itemsMap.Reverse[item]).ToList();
            }
            

            
        }
    }


}
