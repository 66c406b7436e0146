using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.FieldsListBox;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    public class FieldsListBoxParameterController : ParameterController<FieldsListBoxParameter, UIFieldsListBoxParameterModel>
    {
        private Map<IFieldsListParameterItem, UIFieldsListBoxParameterItem> mapModel;

        public FieldsListBoxParameterController(FieldsListBoxParameter param) : base(param)
        {

        }

        protected override UIFieldsListBoxParameterModel CreateModel()
        {
            return new UIFieldsListBoxParameterModel();
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            // Each parameter item gets one UI item; ConvertUIParameter relies on this reverse
            // lookup.
            mapModel = this.Parameter.Items.ToMap(v => this.ConvertItem(v));
            Model.Items = new ObservableCollection<UIFieldsListBoxParameterItem>(mapModel.Forward);

            // Removing first keeps repeated calls from subscribing the handler twice.
            Model.DragAndDropHappens -= UpdateParameterItemOrder;
            Model.DragAndDropHappens += UpdateParameterItemOrder;

            // Each item is hooked so ticking it updates the parameter.
            foreach (UIListParameterItem item in Model.Items)
                item.PropertyChanged += Item_PropertyChanged;
        }

        private void UpdateParameterItemOrder()
        {
            // Both lists are built from Model.Items as it is now; the dragged order sets both the
            // selection order and the full order.
            Parameter.Value = Model.Items.Where(model => model.IsSelected).Select(model => ConvertUIParameter(model)).ToList();
            Parameter.AllValuesOrder = Model.Items.Select(model => ConvertUIParameter(model)).ToList();
        }

        protected override void OnModelPropertyChanged(string property)
        {
        }

        private void OnItemPropertyChanged(string property)
        {
            // Other item property changes are ignored.
            if (property == "SelectedOptions")
            {
                Parameter.Value = Model.Items.Where(model => model.IsSelected).Select(model => ConvertUIParameter(model)).ToList();
                Parameter.AllValuesOrder = Model.Items.Select(model => ConvertUIParameter(model)).ToList();
            }
        }

        private UIFieldsListBoxParameterItem ConvertItem(IFieldsListParameterItem item)
        {
            var pItem = new UIFieldsListBoxParameterItem()
            {
                Title = string.IsNullOrEmpty(item.Title) ? item.Identifier.ToString() : item.Title,
                HelpText = item.HelpText,
            };
            // A null Value leaves every item unticked.
            pItem.IsSelected = this.Parameter.Value?.Any(i => i.Identifier == item.Identifier) ?? false;
            return pItem;
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnItemPropertyChanged(e.PropertyName);
        }

        private IFieldsListParameterItem ConvertUIParameter(UIFieldsListBoxParameterItem item)
        {
            return mapModel.Reverse[item];
        }
    }
}
