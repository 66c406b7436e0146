using System.Collections.ObjectModel;
using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.RadioButtons;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.RadioButtons
{
    public class RadioButtonsParameterController : ParameterController<RadioButtonsParameter, UIRadioButtonsParameterModel>
    {
        /// <summary>
        /// Pairs each parameter item with its UI item; Forward maps parameter to UI, Reverse maps
        /// back.
        /// </summary>
        private Map<IListParameterItem, UIListParameterItem> _map;

        private bool _initializing;

        public RadioButtonsParameterController(RadioButtonsParameter parameter) : base(parameter)
        {
        }

        protected override UIRadioButtonsParameterModel CreateModel() => new();

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            // Blocks write-back while the model is rebuilt, so setting Items and SelectedItem
            // cannot overwrite the parameter value.
            this._initializing = true;
            // An item with an empty Title is shown by its Identifier.
            this._map = this.Parameter.Items.ToMap(r => new UIListParameterItem { Title = string.IsNullOrEmpty(r.Title) ? r.Identifier.ToString() : r.Title });
            this.Model.Items = new ObservableCollection<UIListParameterItem>(this._map.Forward);
            this.Model.SelectedItem = this.Parameter.Value == null ? null : this._map.Forward[this.Parameter.Value];
            this._initializing = false;
        }

        protected override void OnModelPropertyChanged(string property)
        {
            if (property != nameof(UIListParameterModel<UIListParameterItem>.SelectedItem)) return;
            if (this._initializing) return;
                // Clearing the selection sets the parameter value to null.
                this.Parameter.Value = this.Model.SelectedItem == null ? null : this._map.Reverse[this.Model.SelectedItem];
        }
    }
}
