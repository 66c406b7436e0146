using System;
using System.Collections.ObjectModel;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard.Parameters;

namespace SeoToolsUI.TaskPaneWizard.Components
{
    /// <summary>
    /// One view of a wizard (one function or connector): its parameters and commands, the group
    /// it is listed under, its help link, the identifier of the view and the Excel window
    /// (OwnerWindow) whose workbook the view inserts into.
    /// </summary>
    public class UIWizardViewModel : ViewModelBase
    {
        private string _title, _group;
        private UILinkViewModel _helpLink;

        public ObservableCollection<UIParameterModel> Parameters { get; set; }
        public ObservableCollection<UICommandModel> Commands { get; set; }

        public string Title { get { return _title; } set { Set(ref _title, value); } }
        public string Group { get { return _group; } set { Set(ref _group, value); } }
        public UILinkViewModel HelpLink { get { return _helpLink; } set { Set(ref _helpLink, value); } }

        public string ViewIdentifier { get; set; }
        public IntPtr OwnerWindow { get; set; }
    }
}
