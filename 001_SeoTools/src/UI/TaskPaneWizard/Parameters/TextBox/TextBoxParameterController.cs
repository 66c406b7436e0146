/*
 * Drives a text box input: the model mirrors the parameter's text and display options, and edits
 * to Value flow back to the parameter. A Select command fills the value from the parameter's own
 * picker delegate. When a ref-edit manager is given, switching IsRefEditing on starts an
 * asynchronous fetch of a reference whose result becomes the new value, and switching it off
 * cancels that fetch.
 */
using System;
using System.Threading;
using SeoTools.UI.RefEdit;
using SeoToolsUI;
using SeoToolsUI.MVVM;
using SeoToolsUI.TaskPaneWizard.Parameters.TextBox;

namespace SeoTools.UI.TaskPaneWizard.Parameters.TextBox
{
    public class TextBoxParameterController : ParameterController<TextBoxParameter, UITextBoxParameterModel>
    {
        private readonly IRefEditManager _refEditManager;
        private CancellationTokenSource _refEditCancel;

        public TextBoxParameterController(TextBoxParameter parameter, IRefEditManager refEditManager)
            : base(parameter)
        {
            _refEditManager = refEditManager;
        }

        protected override UITextBoxParameterModel CreateModel()
        {
            var model = new UITextBoxParameterModel
            {
                Select = new DelegateCommand(_ => Select(), _ => Model.HasSelect),
                IsRefEditEnabled = _refEditManager != null
            };
            // Without a manager the IsRefEditing switch is not watched at all.
            if (model.IsRefEditEnabled)
                model.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "IsRefEditing")
                        OnRefEditChanged();
                };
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
            // Visibility is passed as the WPF Visibility names rather than as a bool.
            Model.IsHidden = Parameter.Hidden ? "Collapsed" : "Visible";
        }

        protected override void OnModelPropertyChanged(string property)
        {
            if (property == nameof(Model.Value))
                Parameter.Value = Model.Value;
        }

        private void Select()
        {
            // A CancelledException from the picker leaves the value as it was and shows no error;
            // any other exception is reported.
            try
            {
                Model.Value = Parameter.Value = Parameter.SelectValue();
            }
            catch (CancelledException)
            {
                // Do nothing
            }
            catch (Exception ex)
            {
                SeoToolsUtils.Error("Failed", null, ex);
            }
        }

        private async void OnRefEditChanged()
        {
            if (Model.IsRefEditing)
            {
                _refEditCancel = new CancellationTokenSource();
                try
                {
                    // The current value is passed as the starting point, together with the
                    // multiline and range flags.
                    Model.Value = await _refEditManager.GetRefAsync(Model.Value, _refEditCancel.Token, Model.IsMultiline, Model.IsAcceptRange);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    SeoToolsUtils.Error("Failed", null, ex);
                }
                // Clearing the flag re-enters this method through the property handler, which
                // takes the else branch and cancels and disposes the token source. A cancellation
                // raised by the manager only skips the assignment.
                Model.IsRefEditing = false;
            }
            else
            {
                // This branch also runs when ref-editing is turned off while a fetch is pending,
                // which cancels that GetRefAsync call.
                _refEditCancel?.Cancel();
                _refEditCancel?.Dispose();
                _refEditCancel = null;
            }
        }
    }
}
