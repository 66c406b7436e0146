/*
 * Shows a web sign-in window and watches its model for changes to the page URL or page title,
 * passing each new page to a caller-supplied extractor that returns either one access token or a
 * set of named tokens. Each constructor picks one of these modes and subscribes the change handler
 * before the view is built. GetToken or GetTokens then shows the window modally. When extraction
 * succeeds, the handler sets a true dialog result and closes the window, which ends the modal wait
 * and lets the captured value be returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;

namespace SeoTools.UI.WPF.Controllers
{
    public class UIOAuthLoginController : IWindowController
    {
        private readonly Func<PageData, string> _getTokenFunc;
        private readonly Func<PageData, Dictionary<string, string>> _getTokensFunc;
        /// <summary>
        /// Set only by the constructors; it decides which extractor and which result field the
        /// change handler uses.
        /// </summary>
        private readonly bool _extractMultipleTokens;
        private string _token;
        private Dictionary<string, string> _tokens;
        /// <summary>
        /// Keys that must all appear in the extracted dictionary before the window closes.
        /// </summary>
        private string[] _tokenParams;

        private UIOAuthLoginModel Model { get; }

        private UIOAuthLoginWindow View { get; }

        public UIOAuthLoginController(string windowTitle, Uri loginUri, Func<PageData, string> getTokenFunc)
        {
            if (getTokenFunc == null)
            {
                throw new ArgumentNullException("getTokenFunc");
            }

            _extractMultipleTokens = false;
            _getTokenFunc = getTokenFunc;

            Model = new UIOAuthLoginModel
                        {
                            Title = windowTitle,
                            Url = loginUri,
                        };

            Model.PropertyChanged += CurrentPagePropertyChanged;

            View = new UIOAuthLoginWindow { DataContext = Model };
        }

        public UIOAuthLoginController(string windowTitle, Uri loginUri, Func<PageData, Dictionary<string, string>> getTokenFunc, string[] tokenParams)
        {
            _extractMultipleTokens = true;

            _tokenParams = tokenParams;
            _getTokensFunc = getTokenFunc ?? throw new ArgumentNullException("getTokenFunc");

            Model = new UIOAuthLoginModel
            {
                Title = windowTitle,
                Url = loginUri,
            };

            Model.PropertyChanged += CurrentPagePropertyChanged;

            View = new UIOAuthLoginWindow { DataContext = Model };
        }

        public string GetToken()
        {
            var window = WindowFactory.SetupWindow(View);

            // The result is true only when the handler closed the window after a successful
            // extraction, so closing the window by hand returns null.
            return (window.ShowDialog() != true) ? null : _token;
        }

        public Dictionary<string, string> GetTokens()
        {
            var window = WindowFactory.SetupWindow(View);

            return (window.ShowDialog() != true) ? null : _tokens;
        }

        public Window GetWindow()
        {
            return View;
        }

        private void CurrentPagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only URL and page-title changes run the extractor; every other model property change
            // is ignored.
            if (e.PropertyName != "Url" && e.PropertyName != "PageTitle") return;

            if (_extractMultipleTokens == false)
            {
                _token = _getTokenFunc(new PageData { Title = Model.PageTitle, Url = Model.Url });
                // A null or empty token keeps the window open, waiting for the next navigation.
                if (!string.IsNullOrEmpty(_token))
                {
                    // A dialog result that was already set is left as it is.
                    if (!View.DialogResult.HasValue)
                    {
                        View.DialogResult = true;
                    }
                    View.Close();
                }
            }
            else
            {
                _tokens = _getTokensFunc(new PageData { Title = Model.PageTitle, Url = Model.Url });
                
                // Example: with required keys access_token and refresh_token, a page yielding only
                // access_token keeps the window open, and a page yielding both closes it; the
                // Count check also stops an empty result from closing the window when no keys are
                // required.
                if (_tokens.Count > 0 && _tokenParams.All(p => _tokens.ContainsKey(p)))
                {
                    if (!View.DialogResult.HasValue)
                    {
                        View.DialogResult = true;
                    }
                    View.Close();
                }
            }
        }

        /// <summary>
        /// A snapshot of the current page's title and URL, handed to the extractor.
        /// </summary>
        public class PageData
        {
            public string Title { get; set; }

            public Uri Url { get; set; }
        }
    }
}
