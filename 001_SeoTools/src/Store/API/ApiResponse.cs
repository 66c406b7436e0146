/*
 * Store reply whose Hash ties ActivationId to the RequestId of the request it answers; the
 * parameterless constructor serves deserialization.
 */
using System;
using SeoTools.Utils;

namespace SeoTools.Store.API
{
	public class ApiResponse
	{
		public ApiResponse() { }

		public ApiResponse(Guid activationId, Guid requestId)
		{
			ActivationId = activationId;
			Hash = CryptUtils.HashForInput(new Object[] { activationId, requestId }, SeoToolsConfig.STORE_SECRET);
		}

		public string Hash { get; set; }
		public Guid ActivationId { get; set; }

		/// <summary>
		/// The caller passes in the requestId it sent, because the reply does not carry one.
		/// </summary>
		public bool IsValid(Guid requestId)
		{
			return CryptUtils.ValidateInput(new Object[] { ActivationId, requestId }, SeoToolsConfig.STORE_SECRET, Hash);
		}
	}
}
