/*
 * Declares an empty exception type and a plain data record of activation details: customer,
 * expiry, identifiers, email and trial flag.
 */
using System;

namespace SeoTools.Store
{
    public class ProRequiredException : Exception
    {
    }

    public class StoreActivation
    {
        public string CustomerName { get; set; }
        public DateTime Expires { get; set; }
        public Guid ActivationId { get; set; }
        public string Email { get; set; }
        public Guid LicenseKey { get; set; }
        public bool IsTrial { get; set; }
    }
}
