using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using SeoToolsUI.MVVM;
using SeoToolsUI.Shared;
using SeoToolsUI.TaskPaneWizard.Components;

namespace SeoToolsUI.TaskPaneWizard
{
    /// <summary>
    /// The wizard task pane: the wizard's views (CurrentWizardViewModel is the one shown), its
    /// commands, sign-in and registration state, the output options (formula or values, dump,
    /// transpose, with the Can* flags saying which may be changed) and the buttons that manage
    /// connectors, save, load and reset a configuration, read the current cell's formula and
    /// insert. Choosing another view raises CurrentWizardViewChanged with both view identifiers.
    /// HasUpdate is the Visibility of the update notice as text ("Visible" or "Collapsed").
    /// </summary>
    public class UITaskPaneWizardModel : ViewModelBase
    {
        private ObservableCollection<UIWizardViewModel> _wizardViews;
        private UIWizardViewModel _currentWizardViewModel;
        private ObservableCollection<UICommandModel> _commands;
        private UIRegistrationModel _registration;
        private UIAuthenticationModel _authentication;
        private UIOutputMode _outputMode;
        private bool _dump, _transpose, _canDump, _canTransponse, _canChangeDump, _canChangeTranspose;
        private bool _saveConfiguration, _isCustomIcon, _applyGroupedComboboxStyle;
        private ImageSource _customIconId;
        private string _hasUpdate = "Collapsed";

        public UITaskPaneWizardModel(ICommand openManager, UILinkViewModel manageConnectorsLink, ICommand save, ICommand load,
            ICommand reset, ICommand read, ICommand insert)
        {
            _OpenManagerCommand = openManager;
            ManageConnectorsLink = manageConnectorsLink;
            _SaveCommand = save;
            _LoadCommand = load;
            _ResetCommand = reset;
            _ReadCommand = read;
            _InsertCommand = insert;
        }

        public event EventHandler<CurrentWizardViewChangedEventArgs> CurrentWizardViewChanged;

        public ICommand _OpenManagerCommand { get; }
        public UILinkViewModel ManageConnectorsLink { get; }
        public ICommand _SaveCommand { get; }
        public ICommand _LoadCommand { get; }
        public ICommand _ResetCommand { get; }
        public ICommand _ReadCommand { get; }
        public ICommand _InsertCommand { get; }

        public ObservableCollection<UIWizardViewModel> WizardViews { get { return _wizardViews; } set { Set(ref _wizardViews, value); } }

        public UIWizardViewModel CurrentWizardViewModel
        {
            get { return _currentWizardViewModel; }
            set
            {
                var old = _currentWizardViewModel;
                if (!Set(ref _currentWizardViewModel, value)) return;
                CurrentWizardViewChanged?.Invoke(this, new CurrentWizardViewChangedEventArgs(old?.ViewIdentifier, value?.ViewIdentifier));
            }
        }

        public ObservableCollection<UICommandModel> Commands { get { return _commands; } set { Set(ref _commands, value); } }
        public UIRegistrationModel Registration { get { return _registration; } set { Set(ref _registration, value); } }
        public UIAuthenticationModel Authentication { get { return _authentication; } set { Set(ref _authentication, value); } }

        public UIOutputMode OutputMode { get { return _outputMode; } set { Set(ref _outputMode, value); } }
        public bool Dump { get { return _dump; } set { Set(ref _dump, value); } }
        public bool Transpose { get { return _transpose; } set { Set(ref _transpose, value); } }
        public bool CanDump { get { return _canDump; } set { Set(ref _canDump, value); } }
        public bool CanTransponse { get { return _canTransponse; } set { Set(ref _canTransponse, value); } }
        public bool CanChangeDump { get { return _canChangeDump; } set { Set(ref _canChangeDump, value); } }
        public bool CanChangeTranspose { get { return _canChangeTranspose; } set { Set(ref _canChangeTranspose, value); } }
        public bool SaveConfiguration { get { return _saveConfiguration; } set { Set(ref _saveConfiguration, value); } }

        public bool IsCustomIcon { get { return _isCustomIcon; } set { Set(ref _isCustomIcon, value); } }
        public ImageSource CustomIconId { get { return _customIconId; } set { Set(ref _customIconId, value); } }
        public string HasUpdate { get { return _hasUpdate; } set { Set(ref _hasUpdate, value); } }
        /// <summary>Set when the views fall into more than one group, so the view list shows group headings.</summary>
        public bool ApplyGroupedComboboxStyle { get { return _applyGroupedComboboxStyle; } set { Set(ref _applyGroupedComboboxStyle, value); } }
    }
}
