/*
 * Unregister payload whose hash covers only ActivationId and RequestId.
 */
using System;
using SeoTools.Utils;

namespace SeoTools.Store.API
{
	public class ApiUnregisterRequest
	{
		public Guid ActivationId { get; set; }
		public Guid RequestId { get; set; }

		public string Hash { get; set; }
		/// <summary>
		/// Force is sent with the request but is not hashed, so changing it leaves Hash unchanged.
		/// </summary>
		public bool Force { get; set; }

		public void UpdateHash()
		{
			Hash = CryptUtils.HashForInput(new Object[] { ActivationId, RequestId }, SeoToolsConfig.STORE_SECRET);
		}

		internal bool IsValid {
			get {
				return CryptUtils.ValidateInput(new Object[] { ActivationId, RequestId }, SeoToolsConfig.STORE_SECRET, Hash);
			}
		}
	}
}
