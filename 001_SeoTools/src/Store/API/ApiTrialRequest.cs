/*
 * Trial payload: UpdateHash signs Email, RequestId and ProductId with the store secret, and
 * IsValid re-checks the same three fields in the same order.
 */
using System;
using SeoTools.Utils;

namespace SeoTools.Store.API
{
	public class ApiTrialRequest
	{
		public Guid RequestId { get; set; }

		public string Email { get; set; }
		public string Hash { get; set; }

		public Guid ProductId { get; set; }

		public void UpdateHash()
		{
			Hash = CryptUtils.HashForInput(new Object[] { Email, RequestId, ProductId }, SeoToolsConfig.STORE_SECRET);
		}

		internal bool IsValid {
			get {
				return CryptUtils.ValidateInput(new Object[] { Email, RequestId, ProductId }, SeoToolsConfig.STORE_SECRET, Hash);
			}
		}
	}
}
