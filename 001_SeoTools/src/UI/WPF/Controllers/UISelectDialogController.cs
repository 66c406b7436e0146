/*
 * Shows a modal list of strings and returns the index of the entry the user confirms, or null when
 * cancelled. Rename and delete first call the caller's delegates with the current index and then
 * update the in-window list, so the caller's list and Items stay aligned by position. Each item
 * carries its own command that confirms the dialog.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.ViewModels.ItemViewModels;
using SeoToolsUI.Views;

using Window = System.Windows.Window;

namespace SeoTools.UI.WPF.Controllers
{
    public class UISelectDialogController : IWindowController
    {
        private readonly RenameDelegate _rename;
        private readonly DeleteDelegate _delete;

        public UISelectDialogController(string title, IEnumerable<string> list, RenameDelegate rename, DeleteDelegate delete)
        {
            // Rename, delete and confirm are enabled only while a valid row is selected; cancel is
            // always enabled.
            Model = new UISelectDialogModel(
                new DelegateCommand(_ => Rename(), _ => IsItemSelected),
                new DelegateCommand(_ => Delete(), _ => IsItemSelected),
                new DelegateCommand(_ => Close(true), _ => IsItemSelected),
                new DelegateCommand(_ => Close(false)))
            {
                Title = title,
                Items = new ObservableCollection<UISelectDialogItemModel>(list.Select(item => new UISelectDialogItemModel(item, new DelegateCommand(_ => Close(true)))))
            };

            View = new UISelectDialogWindow(Model);

            _rename = rename;
            _delete = delete;
        }

        public int? Select()
        {
            var window = WindowFactory.SetupWindow(GetWindow());
            var result = window.ShowDialog();
            // The index refers to the list as it stands after any deletes made in this dialog.
            // Example: delete index 0 from a, b, c and then confirm c, and 1 is returned.
            return (result == true) ? Model.SelectedIndex : default(int?);
        }

        public Window GetWindow()
        {
            return View;
        }

        private UISelectDialogWindow View { get; set; }

        private UISelectDialogModel Model { get; set; }

        private bool IsItemSelected
        {
            get
            {
                // Negative values and indexes past the end both count as no selection.
                return Model.SelectedIndex >= 0 && Model.SelectedIndex < Model.Items.Count;
            }
        }

        private void Rename()
        {
            var selectedModel = Model.Items[Model.SelectedIndex];
 
            // The prompt starts with the current name and rejects empty input; cancelling leaves
            // both lists unchanged.
            var prompt = new UIPromptController(null, $"Rename '{selectedModel.Item}'.", selectedModel.Item, false);
            var name = prompt.Prompt();
            if (name != null)
            {
                _rename(Model.SelectedIndex, name);
                Model.Items[Model.SelectedIndex].Item = name;
            }
        }

        private void Delete()
        {
            // The delegate runs before the removal, so it receives the index the caller's list
            // still uses.
            _delete(Model.SelectedIndex);
            Model.Items.RemoveAt(Model.SelectedIndex);
        }

        private void Close(bool result)
        {
            View.DialogResult = result;
            View.Close();
        }

        public delegate void RenameDelegate(int index, string name);

        public delegate void DeleteDelegate(int index);
    }
}
