/*
 * Keeps a grouped drop-down parameter and its UI model in step. SetModelFromParameter pairs each
 * parameter item with a new UI item, fills the model's list and selects the UI item paired with
 * the parameter's current value; afterwards a selection change in the model is mapped back through
 * the pairs and stored as the parameter's value.
 */
using System.Linq;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
	public class GroupedComboBoxParameterController : ParameterController<GroupedComboBoxParameter, UIGroupedComboBoxParameterModel>
	{
		private ParameterModelPair<IGroupedComboBoxParameterItem, UIGroupedComboBoxParameterItem>[] _items;
		/// <summary>
		/// Set during SetModelFromParameter so the selection it assigns is not echoed back into
		/// Parameter.Value.
		/// </summary>
		private bool _syncing;

		public GroupedComboBoxParameterController(GroupedComboBoxParameter parameter) : base(parameter)
		{ }

		protected override UIGroupedComboBoxParameterModel CreateModel()
		{
			return new UIGroupedComboBoxParameterModel();
		}

		protected override void SetModelFromParameter()
		{
			base.SetModelFromParameter();

			_syncing = true;
			// Titles fall back to the identifier when empty, e.g. Identifier "en" with no Title is
			// shown as "en".
			_items = Parameter.Items.Select(item => new ParameterModelPair<IGroupedComboBoxParameterItem, UIGroupedComboBoxParameterItem>(item, new UIGroupedComboBoxParameterItem {
				Title = !string.IsNullOrEmpty(item.Title) ? item.Title : item.Identifier.ToString(),
				Group = item.Group
			})).ToArray();

			Model.Items = new System.Collections.ObjectModel.ObservableCollection<UIGroupedComboBoxParameterItem>(_items
				.Select(i => i.Model));
			// A Value not found by reference among Items gives no selection rather than an error.
			Model.SelectedItem = Parameter.Value != null
				? _items.FirstOrDefault(item => ReferenceEquals(item.Parameter, Parameter.Value))?.Model
				: null;
			_syncing = false;
		}

		protected override void OnModelPropertyChanged(string property)
		{
			if(property == nameof(UIGroupedComboBoxParameterModel.SelectedItem) && !_syncing)
			{
				// Clearing the selection sets the parameter value to null; otherwise Single
				// requires the selected model to be one of _items.
				Parameter.Value = Model.SelectedItem != null
					? _items.Single(item => ReferenceEquals(item.Model, Model.SelectedItem)).Parameter
					: null;
			}
		}
	}
}
