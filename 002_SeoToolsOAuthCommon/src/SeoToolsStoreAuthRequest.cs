/*
 * Describes a client for store authentication: activation and request ids, fingerprint, user
 * agent, machine name and a hash.
 */
using System;

namespace SeoToolsOAuthCommon
{
    public class SeoToolsStoreAuthRequest
    {
        public Guid ActivationId { get; set; }
        public string FingerPrint { get; set; }
        public string UserAgent { get; set; }
        public string MachineName { get; set; }
        public Guid RequestId { get; set; }
        public string Hash { get; set; }
    }
}
