/*
 * Binds a check-list parameter to its UI model. SetModelFromParameter builds a two-way map from
 * parameter items to UI items, checks each UI item from the parameter's separator-joined
 * identifier string or, when that string is empty, from the item's own IsSelected, and subscribes
 * to every UI item. Each later checkbox toggle rebuilds Parameter.Value from the checked UI items
 * through the map's reverse side; changes to the model itself are ignored.
 */
using System.Linq;
using SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox;
using SeoTools.Utils;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.ItemsListBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ItemsListBox
{
	public class ItemsListBoxParameterController : ParameterController<ItemsListBoxParameter, UIItemsListBoxParameterModel>
	{
		private Map<ItemsListParameterItem, UIItemsListBoxParameterItem> _itemsMap;

		public ItemsListBoxParameterController(ItemsListBoxParameter parameter) : base(parameter)
		{ }

		protected override UIItemsListBoxParameterModel CreateModel()
		{
			return new UIItemsListBoxParameterModel();
		}

		protected override void SetModelFromParameter()
		{
			base.SetModelFromParameter();

			// Parts are trimmed and lowercased so that, with Separator ",", the string "Foo, BAR"
			// yields "foo" and "bar" and matches items regardless of case.
			var identifiers = Parameter.CommaStringValue
			.Split(new string[]{Parameter.Separator}, System.StringSplitOptions.None)
			.Select(e => e.Trim().ToLower());

			_itemsMap = Parameter.Items.ToMap(item => new UIItemsListBoxParameterItem {
				Title = !string.IsNullOrEmpty(item.Title) ? item.Title : item.Identifier.ToString(),
				IsSelected = !string.IsNullOrEmpty(Parameter.CommaStringValue) ? identifiers.Contains(item.Identifier.ToLower()) : item.IsSelected
			});

			Model.Items = new System.Collections.ObjectModel.ObservableCollection<UIItemsListBoxParameterItem>(_itemsMap.Forward);
			foreach(var item in Model.Items)
				item.PropertyChanged += (s, e) => OnItemPropertyChanged(e.PropertyName);
			// Stores the initial checked set; this is a deferred query over Model.Items, evaluated
			// again each time Value is enumerated.
			Parameter.Value = Model.Items.Where(item => item.IsSelected).Select(item => _itemsMap.Reverse[item]);
		}

		protected override void OnModelPropertyChanged(string property)
		{ }

		private void OnItemPropertyChanged(string property)
		{
			if(property == nameof(UIItemsListBoxParameterItem.IsSelected))
			{
				// Any IsSelected change replaces Value with the items whose boxes are now checked;
				// other property changes leave it alone.
				Parameter.Value = Model.Items.Where(item => item.IsSelected).Select(item => _itemsMap.Reverse[item]);
			}
		}
	}
}
