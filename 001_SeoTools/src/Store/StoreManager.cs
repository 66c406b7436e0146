/*
 * Keeps one StoreManager in a nested class; its Activation is shared by all calls and saved
 * through SeoToolsSettings. Verify, Unregister, Trial and RegisterAsync each sign a request that
 * has a fresh RequestId and POST it. They turn HTTP failures into ApiException and accept a reply
 * only if its hash matches that RequestId. Init loads the saved activation and then verifies it.
 */
using ExcelDna.Integration;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

using SeoTools.Store.API;
using SeoTools.UI.WPF.Controllers;
using SeoToolsUI.ViewModels;
using RestSharp;
using SeoTools.Utils;

namespace SeoTools.Store
{
	public class StoreManager
	{
		const string ERROR_CODE_HEADER = "X-SeoTools-Error";

		/// <summary>
		/// Returns true at once if registered. Otherwise it shows the register dialog and then
		/// returns the state left after the dialog closes. With a verifyOnceKey the dialog appears
		/// only the first time that key is seen; a null key shows it on every call.
		/// </summary>
		public static bool RequireRegistration(StoreFeature feature, string verifyOnceKey = null)
		{
			if (!Instance.IsRegistered) {
				// The lock stays held while the modal dialog is open, so a concurrent caller waits
				// and then finds the key already recorded.
				lock (_HasCheckedRequiredProForFeature) {
					if (verifyOnceKey == null || !_HasCheckedRequiredProForFeature.Contains(verifyOnceKey)) {
						if (verifyOnceKey != null) {
							_HasCheckedRequiredProForFeature.Add(verifyOnceKey);
						}
						var window = WindowFactory.BuildRegisterWindow(feature, null);
						SeoToolsUtils.LicenseDialogOpen = true;
						try { window.ShowDialog(); } finally { SeoToolsUtils.LicenseDialogOpen = false; }
					}
				}
				return Instance.IsRegistered;
			}
			return true;
		}

		/// <summary>
		/// Keys for which the dialog was already offered; the set is never cleared.
		/// </summary>
		private static readonly HashSet<string> _HasCheckedRequiredProForFeature = new HashSet<string>();

		public static StoreManager Instance {
			get {
				return Nested._instance;
			}
		}

		class Nested
		{
			internal static readonly StoreManager _instance = new StoreManager();
		}

		StoreManager()
		{ }

		public StoreActivation Activation {
			get;
			set;
		}

		/// <summary>
		/// Compares against local time. An activation whose Expires equals now already counts as
		/// unregistered here, yet Verify does not treat it as expired.
		/// </summary>
		public bool IsRegistered {
			get {
				return Activation != null && Activation.Expires > DateTime.Now;
			}
		}

		public string LicenseStatus {
			get {
				// Activation is read once, so every check below uses the same object even if
				// another thread replaces it.
				var activation = Activation;

				if (activation == null) {
					return "none";
				}
				
				if (activation.Expires <= DateTime.Now) {
					return "expired";

				}

				if (activation.IsTrial) {
					return "trial";
				}

				return "pro";
			}
		}

		public void Init()
		{
			Activation = SeoToolsSettings.Instance.StoreActivation;
			if (Activation != null) {
				Verify(SeoToolsSettings.Instance.StoreProxy);
			}
		}

		public void Verify(UIProxyModel proxySettings)
		{
			if (Activation == null) {
				return;
			}

			// An activation that has expired locally is removed without contacting the server.
			if (Activation.Expires < DateTime.Now) {
				var expiredMessageBuilder = new System.Text.StringBuilder();
				expiredMessageBuilder.AppendFormat("Your SeoTools Pro activation expired {0:yyyy-MM-dd}.", Activation.Expires);
				expiredMessageBuilder.AppendLine();
				expiredMessageBuilder.AppendLine();
				expiredMessageBuilder.Append("Please purchase a new activation or reregister to use an already purchased activation.");
				MessageBox.Show(expiredMessageBuilder.ToString(), "SeoTools Store");
				RemoveActivation();
				return;
			}

			// Verify returns at once. The server call runs in a task, and a continuation goes back
			// to the main thread to show the start window if the activation ended up missing or
			// expired.
			SeoToolsUtils.RunOnMainThread(new ExcelAction(delegate {
				Task.Factory.StartNew(delegate {
					try {
						var client = _GetRestClient(proxySettings);

						var request = new RestRequest("api/verify", Method.POST);
						var requestId = Guid.NewGuid();
						var apiData = new ApiVerifyRequest() {
							ActivationId = Activation.ActivationId,
							FingerPrint = FingerPrint.Value(),
							RequestId = requestId,
							UserAgent = SeoToolsFunctions.SeoToolsUserAgent(),
							MachineName = SeoToolsUtils.GetMachineName()
						};
						apiData.UpdateHash();
						request.AddObject(apiData);

						// _ThrowIfError turns transport and HTTP failures into ApiException. A
						// null Data makes IsValid throw NullReferenceException, which the general
						// catch reports while keeping the activation.
						var response = client.Execute<ApiVerifyResponse>(request);
						_ThrowIfError(response);
						var data = response.Data;

						if (!data.IsValid(requestId)) {
							throw new ApiException(ApiExceptionType.InvalidResponse);
						}

						// The server's values overwrite the local copy and are saved, so the next
						// Init starts from them.
						Activation.CustomerName = data.CustomerName;
						Activation.Expires = data.Expires;
						Activation.IsTrial = data.IsTrial;

						SeoToolsSettings.Instance.StoreActivation = Activation;
						SeoToolsSettings.Instance.Save();

					} catch (ApiException aex) {
						// ServerError and Unknown cover connection failures, non-401 HTTP errors
						// and unrecognised codes, and these keep the activation. Any other type
						// tells the user and then removes it.
						if (aex.Type != ApiExceptionType.ServerError && aex.Type != ApiExceptionType.Unknown) {
							if (aex.Type == ApiExceptionType.ActivationExpired) {
								var result = MessageBox.Show("Your SeoTools Pro activation has expired. Renew?", "SeoTools Store", MessageBoxButton.YesNo);
								if (result == MessageBoxResult.Yes) {
									// Instance.Activation is still set here, because
									// RemoveActivation runs only after this branch.
									var url = SeoToolsConfig.STORE_PURCHASE_URL + "?email=" + WebUtility.UrlEncode(Instance.Activation.Email);
									SeoToolsUtils.OpenWebpage(url);
								}
							} else {
								var exceptionMessageBuilder = new System.Text.StringBuilder();
								exceptionMessageBuilder.AppendFormat("Failed to verify your SeoTools Pro activation.{0}{0}", Environment.NewLine);
								exceptionMessageBuilder.AppendFormat("Error:{0}{1}{1}", EnumUtils.GetStringValue(aex.Type), Environment.NewLine);
								exceptionMessageBuilder.AppendFormat("Please reregister with a valid activation.");
								MessageBox.Show(exceptionMessageBuilder.ToString(), "SeoTools Store");
								ErrorManager.ReportException(aex);
							}

							RemoveActivation();
						}
					} catch (Exception ex) {
						ErrorManager.ReportException(ex);
						SeoToolsUtils.ErrorIfDebug("StoreManager.Verify", null, ex);
					}
				}).ContinueWith(delegate (Task _) {
					SeoToolsUtils.RunOnMainThread(new ExcelAction(delegate {
						if (!Instance.IsRegistered) {
							var startWindow = WindowFactory.BuildStartWindow(null);
							startWindow.ShowDialog();
						}
					}));
				});
			}));
		}

		public void RemoveActivation()
		{
			SeoToolsSettings.Instance.StoreActivation = null;
			SeoToolsSettings.Instance.Save();
			Activation = null;
		}

		/// <summary>
		/// Runs synchronously and throws ApiException on failure. The local activation is removed
		/// only after a reply with a valid hash.
		/// </summary>
		public void Unregister(UIProxyModel proxySettings, bool force = false)
		{
			if (Activation == null) {
				return;
			}

			var client = _GetRestClient(proxySettings);

			var request = new RestRequest("api/unregister", Method.POST);
			var requestId = Guid.NewGuid();
			var apiData = new ApiUnregisterRequest() {
				RequestId = requestId,
				ActivationId = Activation.ActivationId,
				Force = force
			};
			apiData.UpdateHash();
			request.AddObject(apiData);

			var response = client.Execute<ApiResponse>(request);
			_ThrowIfError(response);
			if (!response.Data.IsValid(requestId)) {
				throw new ApiException(ApiExceptionType.InvalidResponse);
			}

			RemoveActivation();
		}

		/// <summary>
		/// Changes no local state; success is signalled only by returning without an exception.
		/// </summary>
		public void Trial(string email, UIProxyModel proxySettings)
		{
			var client = _GetRestClient(proxySettings);

			var request = new RestRequest("api/trial", Method.POST);
			var requestId = Guid.NewGuid();
			var apiData = new ApiTrialRequest() {
				Email = email,
				ProductId = SeoToolsConfig.STORE_PRODUCT_ID,
				RequestId = requestId
			};
			apiData.UpdateHash();
			request.AddObject(apiData);

			var response = client.Execute<ApiResponse>(request);
			_ThrowIfError(response);
			if (!response.Data.IsValid(requestId)) {
				throw new ApiException(ApiExceptionType.InvalidResponse);
			}
		}

		public Task<StoreActivation> RegisterAsync(string email, string licenseKey, UIProxyModel proxySettings)
		{
			// A malformed key throws here, before any request is sent and outside the returned
			// task.
			var _licenseKey = new Guid(licenseKey);

			var client = _GetRestClient(proxySettings);

			var request = new RestRequest("api/register", Method.POST);
			var requestId = Guid.NewGuid();
			var apiData = new ApiRegisterRequest() {
				Email = email,
				LicenseKey = _licenseKey,
				ProductId = SeoToolsConfig.STORE_PRODUCT_ID,
				RequestId = requestId,
				FingerPrint = FingerPrint.Value(),
				UserAgent = SeoToolsFunctions.SeoToolsUserAgent(),
				MachineName = SeoToolsUtils.GetMachineName()
			};
			apiData.UpdateHash();
			request.AddObject(apiData);

			// The task is completed from the ExecuteAsync callback, either with the new activation
			// or with the exception.
			var tcs = new TaskCompletionSource<StoreActivation>();
			client.ExecuteAsync<ApiVerifyResponse>(request, delegate (IRestResponse<ApiVerifyResponse> _response) {
				var _error = _GetException(_response);

				if (_error != null) {
					tcs.SetException(_error);
				} else {
					var activationResponse = _response.Data;
					// A body that failed to deserialize or has a mismatched hash completes the
					// task with InvalidResponse.
					if (activationResponse == null || !activationResponse.IsValid(requestId)) {
						tcs.SetException(new ApiException(ApiExceptionType.InvalidResponse));
						return;
					}

					// Activation is set and saved before SetResult, so IsRegistered is already
					// current when awaiting code resumes.
					Activation = new StoreActivation() {
						ActivationId = activationResponse.ActivationId,
						CustomerName = activationResponse.CustomerName,
						Expires = activationResponse.Expires,
						IsTrial = activationResponse.IsTrial,
						Email = email,
						LicenseKey = _licenseKey
					};

					var settings = SeoToolsSettings.Instance;
					settings.ShowStartWindowIfPro = false;
					settings.StoreActivation = Activation;
					settings.Save();

					tcs.SetResult(Activation);
				}
			});

			return tcs.Task;
		}

		void _ThrowIfError(IRestResponse response)
		{
			var exception = _GetException(response);
			if (exception != null) {
				throw exception;
			}
		}

		/// <summary>
		/// Uses the first non-blank X-SeoTools-Error header value, trimmed. For example, "
		/// ActivationExpired " becomes "ActivationExpired", which ApiException maps to that type.
		/// If there is no such header, it falls back to the HTTP status description.
		/// </summary>
		static string _GetErrorCode(IRestResponse response)
		{
			if (response.Headers != null) {
				foreach (Parameter header in response.Headers) {
					if (header != null && header.Name != null &&
						header.Name.Equals(ERROR_CODE_HEADER, StringComparison.OrdinalIgnoreCase)
					) {
						string code = header.Value == null ? null : header.Value.ToString();
						if (!string.IsNullOrWhiteSpace(code)) {
							return code.Trim();
						}
					}
				}
			}

			return response.StatusDescription;
		}

		/// <summary>
		/// Returns null on success; otherwise it returns the exception that callers throw or put on
		/// their task.
		/// </summary>
		Exception _GetException(IRestResponse response)
		{
			if (response == null) {
				return new ApiException(ApiExceptionType.ServerError, "Server unavailable.");
			}

			// RestSharp 106 completes a response with an error status (4xx, 5xx) as ResponseStatus.Completed.
			if (!response.IsSuccessful) {
				//Something went wrong with the connection
				if (response.StatusCode == 0) {
					// StatusCode 0 means no HTTP reply arrived, so the transport's error message
					// is used.
					return new ApiException(ApiExceptionType.ServerError, response.ErrorMessage);
				}

				//Check specific HttpStatusCodes

				//Unauthorized
				if (response.StatusCode == HttpStatusCode.Unauthorized) {
					// Only a 401 takes its type from the error code. A 403 carrying an
					// ActivationExpired header still becomes ServerError, and Verify then keeps
					// the activation.
					return new ApiException(_GetErrorCode(response));
				}

				//Generic
				return new ApiException(ApiExceptionType.ServerError, _GetErrorCode(response));
			}

			return null;
		}

		/// <summary>
		/// Builds a new client on every call, and proxySettings must not be null. System mode uses
		/// an address-less WebProxy with default credentials; every other mode uses Server with the
		/// given user name and password.
		/// </summary>
		RestClient _GetRestClient(UIProxyModel proxySettings)
		{
			var client = new RestClient(SeoToolsConfig.STORE_DOMAIN);

			//Set the proxy
			client.Proxy = proxySettings.Mode == UIProxyModel.ProxyMode.System ? new WebProxy() { UseDefaultCredentials = true } : new WebProxy(proxySettings.Server) {
				Credentials = new NetworkCredential(proxySettings.Username, proxySettings.Password)
			};

			return client;
		}
	}
}
