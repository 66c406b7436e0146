using System.Collections.ObjectModel;
using System.Linq;
using SeoToolsUI.TaskPaneWizard.Parameters.Lists.ComboBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.Lists.ComboBox
{
    public class GroupedComboBoxCustomValueParameterController : ParameterController<GroupedComboBoxCustomValueParameter, UIGroupedComboBoxCustomValueParameterModel>
    {
        /// <summary>
        /// Pairs each parameter item with its UI item. Lookups in both directions compare
        /// references, not equality.
        /// </summary>
        private ParameterModelPair<IGroupedComboBoxCustomValueParameterItem, UIGroupedComboBoxCustomValueParameterItem>[] itemPairs;
        private bool isUpdating;
        public GroupedComboBoxCustomValueParameterController(GroupedComboBoxCustomValueParameter parameter) : base(parameter)
        {
        }
        protected override UIGroupedComboBoxCustomValueParameterModel CreateModel()
        {
            return CreateCustomValueModel();
        }
        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();
            isUpdating = true;
            while (true)
            {
                itemPairs = Parameter.Items.Select(a => new ParameterModelPair<IGroupedComboBoxCustomValueParameterItem, UIGroupedComboBoxCustomValueParameterItem>(a, new UIGroupedComboBoxCustomValueParameterItem
                {
                    Title = string.IsNullOrEmpty(a.Title) ? a.Identifier.ToString() : a.Title,
                    Group = a.Group,
                    IsCustom = a.IsCustom
                })).ToArray();
                break;
            }
            while (true)
            {
                Model.Items = new ObservableCollection<UIGroupedComboBoxCustomValueParameterItem>(itemPairs.Select(a => a.Model));
                // If Parameter.Value is not one of these exact item instances, nothing is
                // selected.
                Model.SelectedItem = Parameter.Value != null ? itemPairs.FirstOrDefault(MatchesParameterValue)?.Model : null;
                break;
            }
            // Runs while isUpdating is still true, so filling the text is not copied back to the
            // parameter.
            SetCustomValue(Model, Parameter.CustomValue);
            isUpdating = false;
        }
        protected override void OnModelPropertyChanged(string property)
        {
            if (!isUpdating)
            {
                if (PropertyNameMatches(property, Module1.adf<string>(981372416u)))
                {
                    // Single throws unless exactly one pair holds the selected UI item. The
                    // selection must therefore come from Model.Items built above.
                    Parameter.Value = Model.SelectedItem != null ? itemPairs.Single(MatchesSelectedItem).Parameter : null;
                    if (Model.SelectedItem != null && IsCustomItem(Model.SelectedItem))
                    {
                        // Picking the custom entry with an empty field fills it with
                        // InitialCustomValue. Text the user has already typed is kept.
                        if (IsEmptyText(GetCustomValue(Model)))
                        {
                            SetCustomValue(Model, Parameter.InitialCustomValue);
                        }
                    }
                }
                else if (PropertyNameMatches(property, Module1.adg<string>(3835955560u)))
                {
                    // Copied even when a non-custom item is selected. SaveConfig and GetValues use
                    // it only while the custom entry is selected.
                    Parameter.CustomValue = GetCustomValue(Model);
                }
            }
        }
        private bool MatchesParameterValue(ParameterModelPair<IGroupedComboBoxCustomValueParameterItem, UIGroupedComboBoxCustomValueParameterItem> a)
        {
            return (object)a.Parameter == (object)Parameter.Value;
        }
        private bool MatchesSelectedItem(ParameterModelPair<IGroupedComboBoxCustomValueParameterItem, UIGroupedComboBoxCustomValueParameterItem> a)
        {
            return (object)a.Model == (object)Model.SelectedItem;
        }
        internal static UIGroupedComboBoxCustomValueParameterModel CreateCustomValueModel() {
            return new UIGroupedComboBoxCustomValueParameterModel();
        }
        internal static void SetCustomValue(UIGroupedComboBoxCustomValueParameterModel a, string e) {
            a.CustomValue = e;
        }
        internal static bool PropertyNameMatches(string a, string e) {
            return a == e;
        }
        internal static bool IsCustomItem(UIGroupedComboBoxCustomValueParameterItem a) {
            return a.IsCustom;
        }
        internal static string GetCustomValue(UIGroupedComboBoxCustomValueParameterModel a) {
            return a.CustomValue;
        }
        internal static bool IsEmptyText(string a) {
            return string.IsNullOrEmpty(a);
        }
    }
}
