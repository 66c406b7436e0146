/*
 * Registration payload posted to the store. UpdateHash signs the selected fields with
 * SeoToolsConfig.STORE_SECRET, and IsValid re-checks the same fields as they currently stand.
 */
using System;
using SeoTools.Utils;

namespace SeoTools.Store.API
{
	public class ApiRegisterRequest
	{
		public string Email { get; set; }
		public Guid LicenseKey { get; set; }
		public Guid ProductId { get; set; }
		public string FingerPrint { get; set; }
		public string UserAgent { get; set; }
		public string MachineName { get; set; }

		public Guid RequestId { get; set; }
		public string Hash { get; set; }

		public void UpdateHash()
		{
			// Call this only after every hashed field is set. MachineName is sent but is not among
			// the hashed fields, so it does not change Hash.
			Hash = CryptUtils.HashForInput(new Object[] { Email, LicenseKey, ProductId, FingerPrint, UserAgent, RequestId }, SeoToolsConfig.STORE_SECRET);
		}

		internal bool IsValid {
			get {
				return CryptUtils.ValidateInput(new Object[] { Email, LicenseKey, ProductId, FingerPrint, UserAgent, RequestId }, SeoToolsConfig.STORE_SECRET, Hash);
			}
		}
	}
}
