/*
 * Shows a list parameter as radio buttons: the controller builds one UI item per parameter item,
 * keeps a two-way map between them, and turns the model's selected UI item back into the
 * parameter's Value.
 */
using System.Collections.ObjectModel;
using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.RadioButtons;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons
{
    public class RadioButtonsParameter : ListParameter<IListParameterItem>
    {
    }

    public class RadioButtonsParameterController : ParameterController<RadioButtonsParameter, UIRadioButtonsParameterModel>
    {
        private Map<IListParameterItem, UIListParameterItem> _itemsMap;
        private bool _syncing;


        public RadioButtonsParameterController(RadioButtonsParameter parameter) : base(parameter)
        {

        }


        protected override UIRadioButtonsParameterModel CreateModel()
        {
            return new UIRadioButtonsParameterModel();
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            // Set while the model is rebuilt so that assigning Items and SelectedItem does not
            // write a selection back into Parameter.Value.
            _syncing = true;

            // The shown title falls back to the identifier when the item has no title.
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
            switch (property)
            {
                case nameof(Model.SelectedItem):
                    if (_syncing == false)
                        Parameter.Value = Model.SelectedItem != null ? _itemsMap.Reverse[Model.SelectedItem] : null;
                    break;
            }
        }
    }
}
