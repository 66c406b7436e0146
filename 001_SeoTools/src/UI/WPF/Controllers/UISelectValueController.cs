/*
 * Shows a modal table picker and returns the key of the chosen row. Each row has a key and up to
 * four more columns, under up to five headers. Rows come either from a fixed list given to the
 * constructor or from an async loader that runs when the window loads and again for each next
 * page. Pagination details are read back from a callback after every load. _isLoaded keeps confirm
 * and cancel disabled until the first load ends, and _canCancel re-enables cancel even if that
 * load failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using SeoTools.Connectors;

using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels.UISelectValue;
using SeoToolsUI.Views;


namespace SeoTools.UI.WPF.Controllers
{
    public class UISelectValueController : IWindowController
    {
        private readonly Func<Task<IEnumerable<KeyValuePair<string, string[]>>>> _getValuesAsync;
        private readonly Func<SelectValuePaginationInfo> _getPaginationInfo;
        private bool _isLoaded;
        private bool _canCancel;

        private UISelectValueModel Model { get; set; }
        private UISelectValueWindow View { get; set; }

        private UISelectValueController(string title, string[] headers)
        {
            // Confirm needs a finished load and a selected row; cancel needs a finished load or a
            // finished load attempt; the third command loads the next page.
            Model = new UISelectValueModel(
                new DelegateCommand(_ => Close(true), _ => _isLoaded && Model.SelectedItem != null),
                new DelegateCommand(_ => Close(false), _ => _isLoaded || _canCancel),
                new DelegateCommand(_ => GetNextPageAsync()))
            {
                Title = title
            };

            SetHeaders(Model, headers);

            View = new UISelectValueWindow { DataContext = Model };
            View.Loaded += ViewOnLoaded;
        }

        private void SetHeaders(UISelectValueModel model, string[] headers)
        {
            // The first header is required and headers beyond the fifth are ignored. Example: Id
            // and Name fill Header1 and Header2, and the rest become null.
            model.Header1 = headers[0];
            model.Header2 = headers.Length > 1 ? headers[1] : null;
            model.Header3 = headers.Length > 2 ? headers[2] : null;
            model.Header4 = headers.Length > 3 ? headers[3] : null;
            model.Header5 = headers.Length > 4 ? headers[4] : null;
        }

        public UISelectValueController(string title, string[] headers, IEnumerable<KeyValuePair<string, string[]>> values)
            : this(title, headers)
        {
            if (values == null) throw new ArgumentNullException("values");
            // With fixed values the loader stays null, so the Loaded handler only updates
            // pagination and marks the window loaded.
            SetItemsFromKeyValuePairs(values);
        }


        public UISelectValueController(string title, string[] headers, bool hasPagination,
            Func<Task<IEnumerable<KeyValuePair<string, string[]>>>> getValues,
            Func<SelectValuePaginationInfo> getPaginationInfo)
            : this(title, headers)
        {
            _getValuesAsync = getValues ?? throw new ArgumentNullException("getValues");
            _getPaginationInfo = getPaginationInfo;
            // When hasPagination is false, UpdatePagination returns at once and the pagination
            // callback is never called.
            Model.ShowPaginationControls = hasPagination;
        }

        public Window GetWindow()
        {
            return View;
        }

        public string Select()
        {
            var window = WindowFactory.SetupWindow(GetWindow());
            var result = window.ShowDialog();

            // Value1 holds the row's key.
            return (result == true) ? Model.SelectedItem.Value1 : null;
        }

        /// <summary>
        /// Runs when the window loads. It shows the wait cursor, fetches rows if a loader exists,
        /// and then refreshes pagination before enabling confirm.
        /// </summary>
        private async void ViewOnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Make sure the computation intensive parts of getting values are being called async.
                await Task.Yield();

                if (_getValuesAsync != null)
                {
                    SetItemsFromKeyValuePairs(await _getValuesAsync());
                }
                UpdatePagination();
                _isLoaded = true;
            }
            catch (Exception ex)
            {
                // Closing with false makes Select return null. A new exception is then thrown
                // carrying the original message or fallback text; because the handler is async
                // void, it is raised on the dispatcher and does not reach Select's caller.
                Close(false);

                throw new Exception(!string.IsNullOrEmpty(ex.Message) ? ex.Message : "Failed to fetch data");
            }
            finally
            {
                Mouse.OverrideCursor = null;

                // Runs whether the load succeeded or failed, so cancel always becomes available.
                _canCancel = true;
            }
        }

        /// <summary>
        /// Each pair becomes one row: the key goes to Value1 and array entries 0 to 3 go to Value2
        /// to Value5. Example: key k with array a gives Value1 k, Value2 a, and null for the rest.
        /// The whole collection is replaced, so rows from a previous page are discarded.
        /// </summary>
        private void SetItemsFromKeyValuePairs(IEnumerable<KeyValuePair<string, string[]>> values)
        {
            Model.Items = new System.Collections.ObjectModel.ObservableCollection<SeoToolsUI.ViewModels.UISelectValue.UISelectItemModel>(
                from value in values
                select new UISelectItemModel(new DelegateCommand(_ => Close(true)))
                           {
                               Value1 = value.Key,
                               Value2 = value.Value.Length > 0 ? value.Value[0] : null,
                               Value3 = value.Value.Length > 1 ? value.Value[1] : null,
                               Value4 = value.Value.Length > 2 ? value.Value[2] : null,
                               Value5 = value.Value.Length > 3 ? value.Value[3] : null
                           });
        }

        private void Close(bool result)
        {
            View.DialogResult = result;
            View.Close();
        }

        private async void GetNextPageAsync()
        {
            // HasMorePages is cleared before the fetch and restored by UpdatePagination, or to its
            // previous value if the fetch fails. The loader takes no arguments, so it must track
            // which page comes next itself.
            var hadMorePages = Model.HasMorePages;
            Model.HasMorePages = false;
            try
            {
                SetItemsFromKeyValuePairs(await _getValuesAsync());
                UpdatePagination();
            }
            catch (Exception ex)
            {
                Model.HasMorePages = hadMorePages;
                MessageBox.Show(!string.IsNullOrEmpty(ex.Message) ? ex.Message : "Failed to fetch data");
            }
        }

        private void UpdatePagination()
        {
            if (!Model.ShowPaginationControls) return;

            // Called after every load, so the page title and the more-pages flag match the rows
            // just shown.
            var paginationInfo = _getPaginationInfo();
            Model.HasMorePages = paginationInfo.HasMorePages;
            Model.PaginationInfo = paginationInfo.PaginationTitle;
        }
    }
}
