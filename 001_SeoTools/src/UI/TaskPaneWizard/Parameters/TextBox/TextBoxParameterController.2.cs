using SeoTools.UI.RefEdit;
using SeoToolsUI.MVVM;
using SeoToolsUI.TaskPaneWizard.Parameters.TextBox;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace SeoTools.UI.TaskPaneWizard.Parameters.TextBox
{
    public class TextBoxParameterController
        : ParameterController<TextBoxParameter, UITextBoxParameterModel>
    {
        #region Private Data

        private readonly IRefEditManager _refEditManager;

        private CancellationTokenSource _refEditCancellationTokenSource;

        private bool _isApplyingRefEditResult;

        #endregion

        #region Constructors

        public TextBoxParameterController(TextBoxParameter parameter, IRefEditManager refEditManager)
            : base(parameter)
        {
            _refEditManager = refEditManager;
        }

        #endregion

        #region ParameterController Override

        protected override UITextBoxParameterModel CreateModel()
        {
            var model = new UITextBoxParameterModel
            {
                Select = new DelegateCommand(o => ExecuteRefEdit(), o => CanExecuteRefEdit()),
                IsRefEditEnabled = _refEditManager != null
            };

            // Range conversion is wired only when a ref-edit manager was supplied. It then runs on
            // every Value change, including changes this class makes itself.
            if (model.IsRefEditEnabled)
            {
                model.PropertyChanged += (s, e) => {
                    if (e.PropertyName == nameof(UITextBoxParameterModel.Value))
                    {
#pragma warning disable CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                        // Not awaited. The async method catches its own exceptions, so none are
                        // left unobserved.
                        ExecuteRefEditCallbackAsync();
#pragma warning restore CS4014 // Because this call is not awaited, execution of the current method continues before the call is completed
                    }
                };
            }

            return model;
        }

        protected override void SetModelFromParameter()
        {
            base.SetModelFromParameter();

            Model.Value = Parameter.Value;
            Model.HasSelect = Parameter.SelectValue != null;
            Model.IsMultiline = Parameter.Multiline;
            Model.Syntax = Parameter.Syntax;
            Model.SyntaxHelpText = Parameter.SyntaxHelpText;
            Model.IsPassword = Parameter.Password;
            Model.MaxLength = Parameter.MaxLength;
            Model.IsAcceptRange = Parameter.AcceptRange;
            Model.IsHidden = Parameter.Hidden ? "Collapsed" : "Visible";
        }

        protected override void OnModelPropertyChanged(string property)
        {
            if (property == nameof(UITextBoxParameterModel.Value))
            {
                Parameter.Value = Model.Value;
            }
        }

        #endregion

        #region Event Handlers
        private void ExecuteRefEdit()
        {
            try
            {
                // The parameter is set first, so the model's write-back repeats the same value. A
                // cancelled selection leaves both values unchanged.
                Model.Value = Parameter.Value = Parameter.SelectValue();
            }
            catch (CancelledException) { }
            catch (Exception ex)
            {
                SeoToolsUtils.LogError(TextResources.RangeSelectionError, null, ex, null, true);
            }
        }

        private bool CanExecuteRefEdit()
        {
            return Model.HasSelect;
        }

        /// <summary>
        /// Handles RefEdit's Value's change event (e.g. when the user changes his selection in excel range)
        /// </summary>
        private async Task ExecuteRefEditCallbackAsync()
        {
            try
            {
                // Guards against re-entry. Assigning Model.Value below raises PropertyChanged
                // again, which would otherwise start another conversion.
                if (_isApplyingRefEditResult)
                    return;

                CancellationTokenSource cts = null;
                try
                {
                    Model.IsRefEditing = true;
                    // Cancels the previous token source before replacing it for this conversion.
                    _refEditCancellationTokenSource?.Cancel();
                    cts = new CancellationTokenSource();
                    _refEditCancellationTokenSource = cts;
                    var address = await _refEditManager.ToA1Async(Model.Value, Model.IsMultiline, Model.IsAcceptRange, cts.Token);
                    // A newer edit started its own conversion; this result is out of date.
                    if (cts != _refEditCancellationTokenSource)
                        return;
                    // Parameter is set before Model, so the write-back in OnModelPropertyChanged
                    // only repeats the value. The callback raised by Model.Value returns early
                    // because _isApplyingRefEditResult is still true.
                    _isApplyingRefEditResult = true;
                    try
                    {
                        Parameter.Value = address;
                        Model.Value = address;
                    }
                    finally
                    {
                        _isApplyingRefEditResult = false;
                    }
                }
                finally
                {
                    // Cleared even on failure; otherwise later value changes would never be
                    // converted again.
                    if (cts == _refEditCancellationTokenSource)
                        Model.IsRefEditing = false;
                }
            }
            catch (CancelledException) { }
            catch (OperationCanceledException) { }
            catch (Exception ex)
            {
                SeoToolsUtils.LogError(TextResources.RangeSelectionError, null, ex, null, true);
            }
        }

        #endregion
    }
}
