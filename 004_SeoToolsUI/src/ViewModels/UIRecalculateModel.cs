using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Forms;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels
{
    public class UIRecalculateModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The dialog opens with all cells selected, and error and blank unselected. Each flag is
        /// stored on its own, and no setter here clears the other two.
        /// </summary>
        private bool allLevel = true;
        private bool errorLevel = false;
        private bool blankLevel = false;

        /// <summary>
        /// Counts are held as display text and stay null until assigned.
        /// </summary>
        private string _formulas;
        private string _errors;
        private string _blanks;

        public string Formulas
        {
            get { return _formulas; }
            set
            {
                // Skipping unchanged values spares bindings redundant change notifications.
                if (value == _formulas) return;
                _formulas = value;
                OnPropertyChanged(nameof(Formulas));
            }
        }

        public string Errors
        {
            get { return _errors; }
            set
            {
                if (value == _errors) return;
                _errors = value;
                OnPropertyChanged(nameof(Errors));
            }
        }

        public string Blanks
        {
            get { return _blanks; }
            set
            {
                if (value == _blanks) return;
                _blanks = value;
                OnPropertyChanged(nameof(Blanks));
            }
        }



        public bool AllLevel
        {
            get
            {
                return allLevel;
            }

            set
            {
                if (value == allLevel)
                {
                    return;
                }

                allLevel = value;
                OnPropertyChanged(nameof(AllLevel));
            }
        }

        public bool ErrorLevel
        {
            get
            {
                return errorLevel;
            }

            set
            {
                if (value == errorLevel)
                {
                    return;
                }

                this.errorLevel = value;
                OnPropertyChanged(nameof(ErrorLevel));
            }
        }

        public bool BlankLevel
        {
            get
            {
                return blankLevel;
            }

            set
            {
                if (value == blankLevel)
                {
                    return;
                }

                this.blankLevel = value;
                OnPropertyChanged(nameof(BlankLevel));
            }
        }



        public DelegateCommand _OkCommand { get; }
        public DelegateCommand _CancelCommand { get; }

        public event EventHandler CloseRequested;
        public event EventHandler CancelAndCloseRequested;

        public UIRecalculateModel()
        {
            // Both commands can always execute, so OK and Cancel are never disabled. If nothing is
            // subscribed to the matching event, running the command does nothing and the dialog
            // stays open.
            _OkCommand = new DelegateCommand(
                _ =>
                {
                    CloseRequested?.Invoke(this, EventArgs.Empty);
                }, _ => true
            );
            _CancelCommand = new DelegateCommand(
                _ =>
                {
                    CancelAndCloseRequested?.Invoke(this, EventArgs.Empty);
                }, _ => true
            );
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters pass the name explicitly; when it is omitted, the calling member's name is
        /// filled in.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
