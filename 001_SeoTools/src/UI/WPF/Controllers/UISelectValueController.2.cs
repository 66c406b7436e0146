using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels.UISelectValue;
using SeoToolsUI.Views;

namespace SeoTools.UI.WPF.Controllers
{
    /// <summary>
    /// Id/title picker. Items come from a list given up front, or from a sync or async loader that
    /// runs when the window loads. Select returns the picked Id, or null.
    /// </summary>
    public class UISelectValueController : ControllerBase
    {
        readonly Func<IEnumerable<KeyValuePair<string, string>>> loadItemsDelegate;
        readonly Func<System.Threading.Tasks.Task<IEnumerable<KeyValuePair<string, string>>>> loadItemsAsyncDelegate;

        bool dataLoaded = false;
        bool loadingFinished = false;

        readonly UISelectValueModel model;
        readonly UISelectValueWindow view;

        #region Properties

        UISelectValueModel Model => model;
        UISelectValueWindow View => view;

        #endregion

        /// <summary>
        /// Private because each public constructor must also supply exactly one item source.
        /// </summary>
        UISelectValueController(string title, string idHeader = "Id", string titleHeader = "Title")
        {
            model = new UISelectValueModel(
                    new DelegateCommand (SuccessCommand, CanSuccessCommand),
                    new DelegateCommand (CancelCommand, CanCancelCommand))
                    {
                        Title = title,
                        IdHeader = idHeader,
                        TitleHeader = titleHeader
                    };

            view = new UISelectValueWindow {DataContext = Model };

            // This is attached for every constructor. When items are passed directly, both
            // delegates are null, so loading only sets the flags.
            view.Loaded += View_LoadedWithDelegate;
        }

        public UISelectValueController(string title, string idHeader, string titleHeader, IEnumerable<KeyValuePair<string, string>> items) : this(title, idHeader, titleHeader)
        {
            if(items == null)
                throw new ArgumentNullException("items");

            model.Items = new System.Collections.ObjectModel.ObservableCollection<UISelectItemModel>(items.Select(x => new UISelectItemModel(new DelegateCommand( _ => CloseWindow(true))) { Id = x.Key, Title = x.Value }));
        }

        public UISelectValueController(string title, string idHeader, string titleHeader, Func<IEnumerable<KeyValuePair<string, string>>> loadItemsDelegate) : this(title, idHeader, titleHeader)
        {
            if(loadItemsDelegate == null)
                throw new ArgumentNullException("loadItemsDelegate");

            this.loadItemsDelegate = loadItemsDelegate;
        }

        public UISelectValueController(string title, string idHeader, string titleHeader, Func<System.Threading.Tasks.Task<IEnumerable<KeyValuePair<string, string>>>> loadItemsDelegate) : this(title, idHeader, titleHeader)
        {
            if (loadItemsDelegate == null)
                throw new ArgumentNullException("loadItemsDelegate");

            this.loadItemsAsyncDelegate = loadItemsDelegate;
        }

        public System.Windows.Window GetWindow()
        {
            return View;
        }

        public string Select()
        {
            if (WindowFactory.PrepareOwnedWindow(GetWindow()).ShowDialog() != true)
                return null;
            else
                return Model.SelectedItem.Id;
        }

        async void View_LoadedWithDelegate(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Yielding lets the window finish showing with the wait cursor before a
                // synchronous loader blocks the UI thread.
                await System.Threading.Tasks.Task.Yield();

                if (loadItemsDelegate != null)
                    Model.Items = new System.Collections.ObjectModel.ObservableCollection<UISelectItemModel>(loadItemsDelegate().Select(x => new UISelectItemModel(new DelegateCommand(_ => CloseWindow(true))) { Id = x.Key, Title = x.Value }));
                else if (loadItemsAsyncDelegate != null)
                    Model.Items = new System.Collections.ObjectModel.ObservableCollection<UISelectItemModel>((await loadItemsAsyncDelegate()).Select(x => new UISelectItemModel(new DelegateCommand(_ => CloseWindow(true))) { Id = x.Key, Title = x.Value }));

                dataLoaded = true;
            }
            catch (Exception ex)
            {
                // On failure the dialog closes as cancelled. The exception then surfaces through
                // the dispatcher, not through Select, because this handler is async void. An empty
                // message becomes "Unexpected error.".
                CloseWindow(false);
                throw new Exception(string.IsNullOrEmpty(ex.Message) ? "Unexpected error." : ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;

                // This is set even after a failure, so Cancel is enabled once loading has ended
                // either way.
                loadingFinished = true;
            }
        }

        #region Private helpers

        void CancelCommand(object param)
        {
            CloseWindow(false);
        }
        void SuccessCommand(object param)
        {
            CloseWindow(true);
        }

        /// <summary>
        /// Cancel stays disabled while the loader is still running.
        /// </summary>
        bool CanCancelCommand(object param)
        {
            if (dataLoaded)
                return true;
            else
                return loadingFinished;
        }
        bool CanSuccessCommand(object param)
        {
            // Select reads SelectedItem.Id after OK, so OK needs a completed load and a selection.
            return dataLoaded && Model.SelectedItem != null;
        }

        #endregion

        void CloseWindow(bool ok)
        {
            View.DialogResult = ok;
            View.Close();
        }
    }

}
