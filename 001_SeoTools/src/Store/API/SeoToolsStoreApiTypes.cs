/*
 * Defines the request and response payloads for the store's licensing API, plus the exception
 * raised for its errors. Each request type computes Hash over a fixed, ordered set of its own
 * fields with CryptUtils.HashForInput and SeoToolsConfig.GuidLabel, and checks it with
 * CryptUtils.ValidateInput over that same set. A sender calls UpdateHash after filling every
 * field, and the receiver reads IsValid. A response hashes its activation id together with the id
 * of the request it answers, so a client validates it against the RequestId it sent.
 */
using System;
using SeoTools.Utils;

namespace SeoTools.Store.API
{
    public class ApiException : Exception
    {
        public ApiExceptionType Type { get; set; }

        public ApiException(ApiExceptionType e, string message = null) : base(message)
        {
            Type = e;
        }

        /// <summary>
        /// Maps an error code string to ApiExceptionType without regard to case. Null or
        /// unrecognised text becomes Unknown, while a numeric string such as "7" parses to that
        /// underlying value even if no member has it.
        /// </summary>
        public ApiException(string e, string message = null) : base(message)
        {
            if (!Enum.TryParse(e, true, out ApiExceptionType resultType))
                resultType = ApiExceptionType.Unknown;

            Type = resultType;
        }
    }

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

        /// <summary>
        /// Call this after every hashed field is set, because a later change to one of them leaves
        /// Hash computed from the old values. MachineName is not passed in, so it has no effect on
        /// Hash.
        /// </summary>
        public void UpdateHash()
        {
            Hash = CryptUtils.HashForInput(
                new object[] {
                    Email,
                    LicenseKey,
                    ProductId,
                    FingerPrint,
                    UserAgent,
                    RequestId
                },
                SeoToolsConfig.GuidLabel);
        }
        /// <summary>
        /// Checks the same fields, in the same order and with the same label, as UpdateHash. When
        /// adding a field, keep the two lists identical.
        /// </summary>
        internal bool IsValid => CryptUtils.ValidateInput(
            new object[] {
                    Email,
                    LicenseKey,
                    ProductId,
                    FingerPrint,
                    UserAgent,
                    RequestId
                },
            SeoToolsConfig.GuidLabel,
            Hash);
    }

    public class ApiResponse
    {
        public string Hash { get; set; }

        public ApiResponse()
        {

        }

        /// <summary>
        /// The request id goes into Hash but is not stored, so whoever checks the response must
        /// supply it again to IsValid.
        /// </summary>
        public ApiResponse(Guid activationId, Guid requestId)
        {
            ActivationId = activationId;
            Hash = CryptUtils.HashForInput(
                  new object[]
                  {
                      activationId,
                      requestId
                  },
                  SeoToolsConfig.GuidLabel);
        }

        public Guid ActivationId { get; set; }

        /// <summary>
        /// Pass the RequestId of the request this response answers. A response built for another
        /// request id is checked against different input.
        /// </summary>
        public bool IsValid(Guid requestId)
        {
            return CryptUtils.ValidateInput(
                  new object[]
                  {
                      ActivationId,
                      requestId
                  },
                  SeoToolsConfig.GuidLabel,
                  Hash);
        }
    }

    public class ApiTrialRequest
    {
        public Guid RequestId { get; set; }

        public string Email { get; set; }

        public string Hash { get; set; }

        public Guid ProductId { get; set; }

        public void UpdateHash()
        {
            Hash = CryptUtils.HashForInput(
                new object[] {
                    Email,
                    RequestId,
                    ProductId
                },
                SeoToolsConfig.GuidLabel);
        }

        internal bool IsValid => CryptUtils.ValidateInput(new object[] {
                    Email,
                    RequestId,
                    ProductId
                }, SeoToolsConfig.GuidLabel, Hash);
    }

    public class ApiUnregisterRequest
    {
        public Guid ActivationId { get; set; }

        public Guid RequestId { get; set; }

        public string Hash { get; set; }

        /// <summary>
        /// Force is outside the hashed fields, so setting it after UpdateHash does not alter Hash.
        /// </summary>
        public bool Force { get; set; }

        public void UpdateHash()
        {
            Hash = CryptUtils.HashForInput(
                   new object[]
                   {
                      ActivationId,
                      RequestId
                   },
                   SeoToolsConfig.GuidLabel);
        }
        internal bool IsValid => CryptUtils.ValidateInput(
                  new object[]
                  {
                      ActivationId,
                      RequestId
                  },
                  SeoToolsConfig.GuidLabel, Hash);
    }

    public class ApiVerifyRequest
    {
        public Guid ActivationId { get; set; }

        public string FingerPrint { get; set; }

        public string UserAgent { get; set; }

        public string MachineName { get; set; }

        public Guid RequestId { get; set; }

        public string Hash { get; set; }

        public void UpdateHash()
        {
            Hash = CryptUtils.HashForInput(
                   new object[]
                   {
                      ActivationId,
                      FingerPrint,
                      UserAgent,
                      RequestId
                   },
                   SeoToolsConfig.GuidLabel);
        }

        /// <summary>
        /// FingerPrint and UserAgent are covered but MachineName is not, which matches UpdateHash.
        /// </summary>
        internal bool IsValid => CryptUtils.ValidateInput(
                  new object[]
                  {
                      ActivationId,
                      FingerPrint,
                      UserAgent,
                      RequestId
                  },
                  SeoToolsConfig.GuidLabel,
                  Hash);
    }

    public class ApiVerifyResponse : ApiResponse
    {
        public ApiVerifyResponse()
        {

        }

        public string CustomerName { get; set; }

        public DateTime Expires { get; set; }

        /// <summary>
        /// Only activationId and requestId reach the base hash. CustomerName and Expires are
        /// carried without a hash, so IsValid does not cover them.
        /// </summary>
        public ApiVerifyResponse(Guid activationId, Guid requestId, string customerName, DateTime expires) : base(activationId, requestId)
        {
            CustomerName = customerName;
            Expires = expires;
        }
    }
}
