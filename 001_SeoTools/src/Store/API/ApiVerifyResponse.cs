/*
 * Reply to verify and register that adds customer name, expiry and trial flag; the inherited Hash
 * covers only ActivationId and the request id, not these fields.
 */
using System;

namespace SeoTools.Store.API
{
	public class ApiVerifyResponse : ApiResponse
	{
		public ApiVerifyResponse() { }

		public string CustomerName { get; set; }
		public DateTime Expires { get; set; }
		public bool IsTrial { get; set; }

		public ApiVerifyResponse(Guid activationId, Guid requestId, string customerName, DateTime expires, bool isTrial = false)
			: base(activationId, requestId)
		{
			CustomerName = customerName;
			Expires = expires;
			IsTrial = isTrial;
		}
	}
}
