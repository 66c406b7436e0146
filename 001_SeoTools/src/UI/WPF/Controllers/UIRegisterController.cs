/*
 * Drives the license window. It fills the model from the stored activation, registers an email and
 * license key with the store, requests a trial key by email, and unregisters this computer. Each
 * store call raises Model.Registering and the wait cursor first, and a finally block resets both.
 * Successful results go through _UpdateModel or Model.Reset. API errors are mapped by type to
 * message boxes, some of which offer a follow-up: opening the activations page, forcing the
 * unregister, or removing the activation locally. The view is created only after the model is
 * filled, so it opens showing the current activation state.
 */
using SeoTools.Store;
using SeoTools.Store.API;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using SeoTools.Networking;
using SeoTools.Tracking;
using SeoTools.Utils;
using MessageBox = System.Windows.MessageBox;

namespace SeoTools.UI.WPF.Controllers
{
    public class UIRegisterController : IWindowController
    {
        public UIRegisterWindow View { get; set; }

        public UIRegisterModel Model { get; set; }

        /// <summary>
        /// Both arguments are optional: a feature whose title and link are shown, and an action run
        /// by the model's close command.
        /// </summary>
        public UIRegisterController(StoreFeature feature = null, Action onClose = null)
        {
            Model = new UIRegisterModel
            {
                Purchase = new DelegateCommand(_ => _Purchase()),
                Register = new AsyncDelegateCommand(_Register, _ => (Validators.ValidateEmail(Model.Email) && Validators.ValidateGuid(Model.LicenseKey))),
                Unregister = new DelegateCommand(_ => _Unregister(false)),
                Trial = new DelegateCommand(_ => _Trial()),
                OpenFeatureUrl = new DelegateCommand(_ => _OpenFeatureUrl()),
                OpenProxySettings = new DelegateCommand(_ => HttpUtils.OpenLocalProxySettings(Model.ProxySettings)),
                OpenWebsite = new DelegateCommand(o => SeoToolsUtils.OpenWebpage((string)o)),
                ProxySettings = SeoToolsSettings.Instance.StoreProxy
            };

            // Without onClose, this controller does not assign a close command.
            if (onClose != null)
            {
                Model.Close = new DelegateCommand(_ => onClose());
            }

            if (feature != null)
            {
                Model.FeatureTitle = feature.Title;
                Model.FeatureUrl = feature.Url;
            }
            
            // A stored activation fills the model and clears the feature title and link; a null
            // activation resets the model to the unregistered state.
            _UpdateModel(SeoToolsSettings.Instance.StoreActivation);

            View = new UIRegisterWindow(Model);

            Tracker.UiOpened("register");
        }

        public System.Windows.Window GetWindow()
        {
            return View;
        }

        private void _OpenFeatureUrl()
        {
            SeoToolsUtils.OpenWebpage(Model.FeatureUrl);
        }

        private void _Purchase()
        {
            SeoToolsUtils.OpenWebpage(SeoToolsConfig.STORE_PURCHASE_URL);
        }

        /// <summary>
        /// Awaits the store registration and hands the returned activation to _UpdateModel. Every
        /// failure is reported by a message box and leaves the model's registration data as it was.
        /// The finally block runs only after the awaited call has finished.
        /// </summary>
        private async Task _Register(object _)
        {
            try
            {
                Model.Registering = true;
                // Cursor here is the Windows Forms cursor, because that namespace is imported.
                Cursor.Current = Cursors.WaitCursor;

                _UpdateModel(await StoreManager.Instance.RegisterAsync(Model.Email, Model.LicenseKey, Model.ProxySettings));
            }
            catch (ApiException apiException)
            {
                if (apiException.Type == ApiExceptionType.CustomerNotFound)
                {
                    MessageBox.Show($"No customer found with email '{Model.Email}' and license key '{Model.LicenseKey}'. Try again.", "SeoTools Store");
                }
                else if (apiException.Type == ApiExceptionType.ActivationNotFound)
                {
                    _AskToReviewActivations();
                }
                else if (apiException.Type == ApiExceptionType.UserAgentHadTrial)
                {
                    MessageBox.Show("This computer have a previous trial activation. Try again.", "SeoTools Store");
                }
                else
                {
                    // If the error type has no string value, its enum name is used instead, giving
                    // text in the form "Type:message".
                    _FailedToRegister($"{apiException.Type.GetStringValue() ?? apiException.Type.ToString()}:{apiException.Message}");
                }
            }
            catch (Exception exception)
            {
                _FailedToRegister($"{exception.GetType().Name}:{exception.Message}");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                Model.Registering = false;
            }
        }

        private void _Trial()
        {
            // Empty emails are disallowed; cancelling the prompt returns null and nothing is sent.
            var prompt = new UIPromptController("Request a Trial", "What's your email?", "", false);
            var email = prompt.Prompt();
            if (email == null)
            {
                return;
            }

            // ApiException is mapped by type; other exceptions are reported by a message box. The
            // finally block resets the cursor and busy flag.
            try
            {
                Model.Registering = true;
                Cursor.Current = Cursors.WaitCursor;

                StoreManager.Instance.Trial(email, SeoToolsSettings.Instance.StoreProxy);

                MessageBox.Show($"An email has been set to {email} with your trial key.", "SeoTools Store");
            }
            catch (ApiException apiException)
            {
                if (apiException.Type == ApiExceptionType.EmailHadTrial)
                {
                    MessageBox.Show($"Email {email} already has request a trial.", "SeoTools Store");
                }
                else if (apiException.Type == ApiExceptionType.InvalidEmail)
                {
                    MessageBox.Show($"{email} is not a valid email adress.", "SeoTools Store");
                }
                else
                {
                    MessageBox.Show($"Request failed.{Environment.NewLine}{Environment.NewLine}{apiException.Type.GetStringValue()}:{apiException.Message}{Environment.NewLine}{Environment.NewLine}Please try again.", "SeoTools Store", MessageBoxButton.OK);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show($"Request failed.{Environment.NewLine}{Environment.NewLine}{exception.GetType().Name}:{exception.Message}{Environment.NewLine}{Environment.NewLine}Please try again.", "SeoTools Store", MessageBoxButton.OK);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                Model.Registering = false;
            }
        }

        /// <summary>
        /// The first attempt runs without force. If the server reports
        /// MaxRegistrationsPerActivation and the user agrees, the method calls itself once more
        /// with force set to true.
        /// </summary>
        private void _Unregister(bool force = false)
        {
            bool shouldTryAgain = false;
            try
            {
                Model.Registering = true;
                Cursor.Current = Cursors.WaitCursor;

                StoreManager.Instance.Unregister(SeoToolsSettings.Instance.StoreProxy, force);

                // A successful unregister returns the model to the unregistered state.
                Model.Reset();
            }
            catch (ApiException apiException)
            {
                if (apiException.Type == ApiExceptionType.MaxRegistrationsPerActivation)
                {
                    if (MessageBoxResult.Yes == MessageBox.Show("This activation can't be activated on any computer again. Unregister anyway?", "SeoTools Store", MessageBoxButton.YesNo))
                    {
                        shouldTryAgain = true;
                    }
                }
                else
                {
                    _FailedToUnregister($"{apiException.Type.GetStringValue()}:{apiException.Message}");
                }
            }
            catch (Exception exception)
            {
                _FailedToUnregister($"{exception.GetType().Name}:{exception.Message}");
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                Model.Registering = false;
            }

            // The retry runs after the finally block, so the second attempt sets and clears the
            // busy state on its own.
            if (shouldTryAgain)
            {
                _Unregister(true);
            }
        }

        /// <summary>
        /// A non-null activation fills in the customer details, marks the model registered, and
        /// clears the busy flag.
        /// </summary>
        private void _UpdateModel(StoreActivation activation)
        {
            if (activation != null)
            {
                Model.Registered = true;
                Model.Email = activation.Email;
                Model.LicenseKey = activation.LicenseKey.ToString();
                Model.Expires = activation.Expires;
                Model.CustomerName = activation.CustomerName;
                Model.Registering = false;

                // If we have set a featured url, then reset.
                Model.FeatureTitle = null;
                Model.FeatureUrl = null;
            }
            else
            {
                Model.Reset();
            }
        }

        private void _AskToReviewActivations()
        {
            // Answering Yes opens the activations page in the browser.
            if (MessageBoxResult.Yes == MessageBox.Show("No activations available for this account. Review activations?", "SeoTools Store", MessageBoxButton.YesNo))
            {
                _ReviewActivations();
            }
        }

        private void _FailedToUnregister(string error)
        {
            // Answering Yes removes the activation locally and resets the model, even though the
            // server call failed.
            if (MessageBoxResult.Yes == MessageBox.Show($"Failed to unregister from server.{Environment.NewLine}{Environment.NewLine}{error}{Environment.NewLine}{Environment.NewLine}Remove activation anyway?", "SeoTools Store", MessageBoxButton.YesNo))
            {
                StoreManager.Instance.RemoveActivation();
                Model.Reset();
            }
        }

        private void _FailedToRegister(string error)
        {
            // Only informs the user; the model is left unchanged.
            MessageBox.Show($"Failed to register.{Environment.NewLine}{Environment.NewLine}{error}{Environment.NewLine}{Environment.NewLine}Please try again.", "SeoTools Store", MessageBoxButton.OK);
        }

        private void _ReviewActivations()
        {
            SeoToolsUtils.OpenWebpage(SeoToolsConfig.STORE_ACTIVATIONS_URL);
        }
    }
}
