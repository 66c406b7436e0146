using System.Collections.Generic;
using System.Linq;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.ViewModels.ItemViewModels;
using SeoToolsUI.Views;

namespace SeoTools.UI.WPF.Controllers
{
    /// <summary>
    /// Modal list picker that returns the chosen index, or null on cancel. Rename and delete go
    /// through the caller's delegates, so the caller's list and Items must stay index-aligned.
    /// </summary>
    public class UISelectDialogController : ControllerBase
    {
        private readonly UISelectDialogWindow view;
        private readonly UISelectDialogModel model;
        
        private readonly RenameDelegate renameDelegate;
        private readonly DeleteDelegate deleteDelegate;

        public delegate void RenameDelegate(int index, string name);
        public delegate void DeleteDelegate(int index);

        #region Properties

        private UISelectDialogWindow View => view;
        private UISelectDialogModel Model => model;
        
        /// <summary>
        /// Rename, Delete and OK use this check. Any SelectedIndex outside Items, such as -1,
        /// disables them.
        /// </summary>
        private bool IsItemSelected => Model.SelectedIndex >= 0 && Model.SelectedIndex < Model.Items.Count;

        #endregion
        public UISelectDialogController(string title, IEnumerable<string> items, RenameDelegate renameDelegate, DeleteDelegate deleteDelegate)
        {
            var model = new UISelectDialogModel(
                new DelegateCommand(RenameCommand, CanItemCommand),
                new DelegateCommand(DeleteCommand, CanItemCommand),
                new DelegateCommand(OkCommand, CanItemCommand),
                new DelegateCommand(CancelCommand, null))
            {
                Title = title,
                Items = new System.Collections.ObjectModel.ObservableCollection<UISelectDialogItemModel>(items.Select(x => new UISelectDialogItemModel(x, new DelegateCommand(_ => CloseWindow(true)))))
            };

            this.model = model;
            this.view = new UISelectDialogWindow(Model);

            this.renameDelegate = renameDelegate;
            this.deleteDelegate = deleteDelegate;
        }

        public int? Select()
        {
            if (WindowFactory.PrepareOwnedWindow(GetWindow()).ShowDialog() != true)
                return null;
            else
                return Model.SelectedIndex;
        }

        public System.Windows.Window GetWindow()
        {
            return View;
        }

        #region Commands

        void RenameCommand(object param)
        {
            var item = Model.Items[Model.SelectedIndex];
            var controller = new UIPromptController(null, $"{Labels.Name} {item.Item}:", item.Item, false, null);
            var name = controller.Prompt();
            // A null name means the prompt was cancelled, and nothing changes.
            if (name != null)
            {
                renameDelegate(Model.SelectedIndex, name);
                Model.Items[Model.SelectedIndex].Item = name;
            }
        }
        void DeleteCommand(object param)
        {
            // The delegate runs before RemoveAt, so the index still names the deleted entry in
            // both lists. Later entries then shift down by one.
            deleteDelegate(Model.SelectedIndex);

            Model.Items.RemoveAt(Model.SelectedIndex);
        }
        void OkCommand(object param)
        {
            CloseWindow(true);
        }
        void CancelCommand(object param)
        {
            CloseWindow(false);
        }
        bool CanItemCommand(object param)
        {
            return IsItemSelected;
        }

        #endregion

        private void CloseWindow(bool ok)
        {
            View.DialogResult = ok;
            View.Close();
        }

    }

}
