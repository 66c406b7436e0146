using SeoTools.Utils;
using System.Xml.Linq;

namespace SeoTools.GoogleAdwords
{
    public partial class AdwordsManager
    {
        /// <summary>
        /// Every output is set to null before any lookup, as C# requires for out parameters, so an
        /// early return or a missing attribute leaves that value null.
        /// </summary>
        private void LoadAccountSettings(out string customerId, out string adGroupId, out string campaignId, out long? minImpressions, out long? maxImpressions)
        {
            XElement root = SeoToolsSettings.Instance.GetRoot();
            customerId = null;
            adGroupId = null;
            campaignId = null;
            minImpressions = default(long?);
            maxImpressions = default(long?);
            XElement xElement2 = GetElement(root, ToXName(Module1.adh<string>(2580096653u)));
            // Without this element nothing else is read.
            if (xElement2 == null)
            {
                return;
            }
            XAttribute xAttribute = GetAttribute(xElement2, ToXName(Module1.adf<string>(3713343464u)));
            if (xAttribute != null)
            {
                customerId = GetAttributeValue(xAttribute);
            }
            XAttribute xAttribute2 = GetAttribute(xElement2, ToXName(Module1.adh<string>(407893073u)));
            if (xAttribute2 != null)
            {
                adGroupId = GetAttributeValue(xAttribute2);
            }
            XAttribute xAttribute3 = GetAttribute(xElement2, ToXName(Module1.adg<string>(1578460521u)));
            if (xAttribute3 != null)
            {
                campaignId = GetAttributeValue(xAttribute3);
            }
            XAttribute xAttribute4 = GetAttribute(xElement2, ToXName(Module1.adg<string>(1102125852u)));
            if (xAttribute4 != null)
            {
                long? nullable;
                // A value that IsNullOrEmptyString accepts gives null, not zero. A non-numeric or
                // out-of-range value makes long.Parse throw, and the exception leaves this method.
                if (!IsNullOrEmptyString(GetAttributeValue(xAttribute4)))
                {
                    nullable = long.Parse(GetAttributeValue(xAttribute4));
                }
                else
                {
                    nullable = default(long?);
                }
                minImpressions = nullable;
            }
            // The upper limit follows the same rules and is not checked against the lower one.
            XAttribute xAttribute5 = GetAttribute(xElement2, ToXName(Module1.adf<string>(3759779822u)));
            if (xAttribute5 != null)
            {
                long? nullable2;
                if (!IsNullOrEmptyString(GetAttributeValue(xAttribute5)))
                {
                    nullable2 = long.Parse(GetAttributeValue(xAttribute5));
                }
                else
                {
                    nullable2 = default(long?);
                }
                maxImpressions = nullable2;
            }
        }
    }
}
