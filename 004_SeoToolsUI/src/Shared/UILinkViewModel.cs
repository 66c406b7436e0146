using System;
using System.Windows.Input;

namespace SeoToolsUI.Shared
{
    /// <summary>
    /// A link shown as Text; clicking it runs Command with Uri as the parameter (Uri may be null).
    /// </summary>
    public class UILinkViewModel
    {
        public UILinkViewModel(string text, Uri uri, ICommand command)
        {
            Text = text;
            Uri = uri;
            Command = command;
        }

        public string Text { get; }
        public Uri Uri { get; }
        public ICommand Command { get; }
    }
}
