using SeoTools.Utils;

namespace SeoTools.Store.API
{
    public enum ApiExceptionType
    {
        /// <summary>
        /// Negative values sit apart from the positive API error codes; Unknown is 0, so an unset
        /// value reads as Unknown.
        /// </summary>
        [StringValue("ServerError")]
        ServerError = -2,
        [StringValue("InvalidResponse")]
        InvalidResponse = -1,
        [StringValue("Unknown")]
        Unknown = 0,
        /// <summary>
        /// Each StringValue equals its member name, so a rename must update both to keep them
        /// equal.
        /// </summary>
        [StringValue("CustomerNotFound")]
        CustomerNotFound = 1,
        [StringValue("ActivationNotFound")]
        ActivationNotFound = 2,
        [StringValue("ActivationExpired")]
        ActivationExpired = 3,
        [StringValue("ActivationNotMatchingFingerPrint")]
        ActivationNotMatchingFingerPrint = 4,
        [StringValue("ActivationNotActive")]
        ActivationNotActive = 5,
        [StringValue("MaxRegistrationsPerActivation")]
        MaxRegistrationsPerActivation = 6,
        [StringValue("UserAgentHadTrial")]
        UserAgentHadTrial = 7,
        [StringValue("InvalidEmail")]
        InvalidEmail = 8,
        [StringValue("EmailHadTrial")]
        EmailHadTrial = 9
    }
}
