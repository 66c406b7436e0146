using SeoTools.Networking;
using SeoTools.Store;
using SeoTools.Store.API;
using SeoTools.Tracking;
using SeoTools.UI.WPF;
using SeoTools.UI.WPF.Controllers;
using SeoTools.Utils;
using SeoToolsUI;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;
using SeoToolsUI.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace SeoTools.UI.WPF.Controllers
{

    public class UIRegisterController : ControllerBase
    {

        public UIRegisterController(StoreFeature toTryFeature = null, Action registerAction = null)
        {
            // model
            UIRegisterModel model = new UIRegisterModel();
            model.Purchase = new DelegateCommand((a) => SeoToolsUtils.OpenBrowser(SeoToolsConfig.ImageRootUrl));
            // The command is enabled only when the email is valid and the key parses as a GUID.
            model.Register = new AsyncDelegateCommand((a) => RegisterAsync(), (a) => Validators.ValidateEmail(this.Model.Email) && Validators.ValidateGuid(Model.LicenseKey));
            model.Unregister = new DelegateCommand((a) => Unregister(false));
            model.Trial = new DelegateCommand((a) => Trial());
            model.OpenFeatureUrl = new DelegateCommand((a) => SeoToolsUtils.OpenBrowser(Model.FeatureUrl));
            model.OpenProxySettings = new DelegateCommand((a) => HttpUtils.OpenLocalProxySettings(Model.ProxySettings));
            // The command parameter is cast to string, so it must be a string or null.
            model.OpenWebsite = new DelegateCommand((a) => SeoToolsUtils.OpenBrowser((string)a));
            model.ProxySettings = SeoToolsSettings.Instance.StoreProxy;

            // Without a registerAction, Close is left unset.
            if (registerAction != null)
            {
                model.Close = new DelegateCommand((o) => registerAction());
            }

            if (toTryFeature != null)
            {
                model.FeatureTitle = toTryFeature.Title;
                model.FeatureUrl = toTryFeature.Url;
            }

            // The model must be assigned before FillModelProperties runs, because that method and
            // the command lambdas read this.Model.
            this.Model = model;

            FillModelProperties(SeoToolsSettings.Instance.StoreActivation);
            // The window is created after the saved activation is loaded, so it binds to filled-in
            // values.
            this.View = new UIRegisterWindow(model);
            Tracker.Track("Open Ui Register Controller", null, 1);
        }

        private SeoToolsUI.Views.UIRegisterWindow view;
        private UIRegisterModel model;

        public UIRegisterWindow View { get => view; set => view = value; }
        public UIRegisterModel Model { get => model; set => model = value; }

        public Window GetWindow()
        {
            return View;
        }

        private async Task RegisterAsync()
        {
            try
            {
                Model.Registering = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                // Registration uses the proxy held in the dialog model, so edits made in the proxy
                // settings apply here. Trial and unregister read the saved store proxy instead.
                var ret = await StoreManager.Instance.RegisterAsync(this.Model.Email, this.Model.LicenseKey, this.Model.ProxySettings);
                // A null result resets the model rather than marking the user as registered.
                this.FillModelProperties(ret);
            }
            catch (ApiException e)
            {
                switch (e.Type)
                {
                    case ApiExceptionType.CustomerNotFound:
                        MessageBox.Show(string.Concat("Details:", this.Model.Email, " - ", this.Model.LicenseKey, " was not found."), "Error");
                        break;
                    case ApiExceptionType.ActivationNotFound:
                        this.ConfirmOpenStyleRoot();
                        break;
                    case ApiExceptionType.UserAgentHadTrial:
                        MessageBox.Show("This computer already had a trial.", "SeoTools");
                        break;
                    default:
                        // GetStringValue can return null, so this falls back to the enum name.
                        this.ShowMessage((EnumUtils.GetStringValue(e.Type) ?? e.Type.ToString()) + " - " + e.Message);
                        break;
                }
            }
            catch (Exception e)
            {
                this.ShowMessage(e.GetType().Name + " - " + e.Message);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                Model.Registering = false;
            }
        }

        private void Trial()
        {
            var email = new UIPromptController("Trial", "Email:", "", false, null).Prompt();
            // A null result means the prompt was cancelled. An empty string is still sent to the
            // store.
            if (email != null)
            {
                try
                {
                    Model.Registering = true;
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                    StoreManager.Instance.Trial(email, SeoToolsSettings.Instance.StoreProxy);
                    MessageBox.Show(email + " was sent a trial. Thanks!", "Trial");
                }
                catch (ApiException ae)
                {
                    switch (ae.Type)
                    {
                        case ApiExceptionType.EmailHadTrial:
                            MessageBox.Show("Sorry... " + email + " had a trial in the past, we cannot deliver another!", "Trial");
                            break;
                        case ApiExceptionType.InvalidEmail:
                            MessageBox.Show(email + " is not valid.", "Trial");
                            break;
                        default:
                            MessageBox.Show(string.Format("Details:{0}{1}", Environment.NewLine, EnumUtils.GetStringValue(ae.Type) + " - " + ae.Message), "Error", MessageBoxButton.OK);
                            break;
                    }
                }
                finally
                {
                    System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                    Model.Registering = false;
                }
            }
        }

        private void Unregister(bool overallocated = false)
        {
            var overAllocated = false;

            try
            {
                Model.Registering = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                StoreManager.Instance.Unregister(SeoToolsSettings.Instance.StoreProxy, overallocated);
                this.Model.Reset();
            }
            catch (ApiException e)
            {
                switch (e.Type)
                {
                    // This case shows no error. It only asks whether to free every activation, and
                    // the answer is stored for the retry below.
                    case ApiExceptionType.MaxRegistrationsPerActivation:
                        var res = MessageBox.Show("Do you want to unregister all activations?", "Yes", System.Windows.MessageBoxButton.YesNo);
                        if (res == System.Windows.MessageBoxResult.Yes)
                        {
                            overAllocated = true;
                        }

                        break;
                    default:
                        // Non-API failures during unregister also go through this dialog.
                        // Answering Yes removes the local activation and resets the model even
                        // though the store call failed.
                        this.ShowErrorMessage(EnumUtils.GetStringValue(e.Type) + " - " + e.Message);
                        break;
                }
            }
            catch (Exception e2)
            {
                this.ShowErrorMessage(e2.GetType().Name + " - " + e2.Message);
            }
            finally
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
                Model.Registering = false;
            }

            // The retry runs only after the finally block has reset the cursor and the Registering
            // flag. Each Yes to the prompt leads to another call with true, and that call can
            // prompt again.
            if (overAllocated)
            {
                this.Unregister(true);
            }
        }

        private void FillModelProperties(StoreActivation st)
        {
            if (st != null)
            {
                this.Model.Registered = true;
                this.Model.Email = st.Email;
                this.Model.LicenseKey = st.LicenseKey.ToString();
                this.Model.Expires = st.Expires;
                this.Model.CustomerName = st.CustomerName;
                this.Model.Registering = false;
                // A successful activation clears the feature-to-try details so the trial prompt no
                // longer appears.
                this.Model.FeatureTitle = null;
                this.Model.FeatureUrl = null;
            }
            else
            {
                this.Model.Reset();
            }


        }

        private void ConfirmOpenStyleRoot()
        {
            // The browser opens only when the user answers Yes. Otherwise nothing changes.
            if (MessageBox.Show("Register a different account and remove current activation?", "SeoTools", System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
            {
                SeoToolsUtils.OpenBrowser(SeoToolsConfig.StyleRootUrl);
            }
        }

        private void ShowErrorMessage(string message)
        {
            if (MessageBox.Show(string.Format("Details:{0}{1}{0}{0}Remove current activation?", Environment.NewLine, message), "Error", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // Choosing Yes drops the local activation without asking the store, then clears
                // the dialog.
                StoreManager.Instance.RemoveActivation();
                this.Model.Reset();
            }
        }

        private void ShowMessage(string message)
        {
            MessageBox.Show(string.Format("Details:{0}{1}", Environment.NewLine, message), "SeoTools", System.Windows.MessageBoxButton.OK);
        }
    }
}
