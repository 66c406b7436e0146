/*
 * Keeps a grouped drop-down parameter that also accepts a typed custom value in step with its UI
 * model. SetModelFromParameter builds one UI item per parameter item and keeps them paired, so a
 * selection can be mapped either way by reference; it then copies the current selection and custom
 * value into the model. OnModelPropertyChanged pushes user edits of the selection and of the
 * custom value back to the parameter, except while that copy is running.
 */
using System.Linq;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
	public class GroupedComboBoxCustomValueParameterController : ParameterController<GroupedComboBoxCustomValueParameter, UIGroupedComboBoxCustomValueParameterModel>
	{
		private ParameterModelPair<IGroupedComboBoxCustomValueParameterItem, UIGroupedComboBoxCustomValueParameterItem>[] _items;
		/// <summary>
		/// True only inside SetModelFromParameter, so model changes caused by its own assignments
		/// are not written back to the parameter.
		/// </summary>
		private bool _syncing;

		public GroupedComboBoxCustomValueParameterController(GroupedComboBoxCustomValueParameter parameter) : base(parameter)
		{ }

		protected override UIGroupedComboBoxCustomValueParameterModel CreateModel()
		{
			return new UIGroupedComboBoxCustomValueParameterModel();
		}

		protected override void SetModelFromParameter()
		{
			base.SetModelFromParameter();

			_syncing = true;
			// An empty title falls back to the identifier, so an item with Identifier "de" and no
			// Title is shown as "de".
			_items = Parameter.Items.Select(item => new ParameterModelPair<IGroupedComboBoxCustomValueParameterItem, UIGroupedComboBoxCustomValueParameterItem>(item, new UIGroupedComboBoxCustomValueParameterItem {
				Title = !string.IsNullOrEmpty(item.Title) ? item.Title : item.Identifier.ToString(),
				Group = item.Group,
                IsCustom = item.IsCustom
			})).ToArray();

			Model.Items = new System.Collections.ObjectModel.ObservableCollection<UIGroupedComboBoxCustomValueParameterItem>(_items
				.Select(i => i.Model));
			// The match is by reference, so a Value that is not one of Items leaves the model with
			// nothing selected.
			Model.SelectedItem = Parameter.Value != null
				? _items.FirstOrDefault(item => ReferenceEquals(item.Parameter, Parameter.Value))?.Model
				: null;
			Model.CustomValue = Parameter.CustomValue;
			_syncing = false;
		}

		protected override void OnModelPropertyChanged(string property)
		{
			if(_syncing)
				return;

			if(property == nameof(UIGroupedComboBoxCustomValueParameterModel.SelectedItem) && !_syncing)
			{
				// Single throws unless exactly one pair holds the selected model; the model's
				// items are only ever built from _items.
				Parameter.Value = Model.SelectedItem != null
					? _items.Single(item => ReferenceEquals(item.Model, Model.SelectedItem)).Parameter
					: null;

                // Choosing a custom entry while the text is empty fills in InitialCustomValue;
                // text the user already typed is kept.
                if (Model.SelectedItem?.IsCustom == true && string.IsNullOrEmpty(Model.CustomValue))
                {
                    Model.CustomValue = Parameter.InitialCustomValue;
                }
			}
            else if(property == nameof(UIGroupedComboBoxCustomValueParameterModel.CustomValue))
			{
				Parameter.CustomValue = Model.CustomValue;
			}
		}
	}
}
