// Stand-in for Google.Api.Ads.AdWords (Lib, Headers, Util.Reports, v201809) of the Google Ads API client
// (not served; the v201809 SOAP API is retired): data classes with the fields SeoTools reads and sets, and
// services that answer through a function a user of the stand-in sets (Respond), a remote service being out of reach.
using System;
using Google.Api.Ads.AdWords.Lib;
using Google.Api.Ads.Common.Lib;
using Google.Api.Ads.Common.Util.Reports;

namespace Google.Api.Ads.AdWords.Lib
{
    public class AdWordsAppConfig : AppConfig
    {
        public string DeveloperToken { get; set; }
        public string UserAgent { get; set; }
        public string ClientCustomerId { get; set; }
    }

    public class AdWordsUser : AdsUser
    {
        public AdWordsUser() : base(new AdWordsAppConfig()) { }
    }

    public static class AdWordsService
    {
        public static class v201809
        {
            public static readonly ServiceSignature TargetingIdeaService = new ServiceSignature(typeof(Google.Api.Ads.AdWords.v201809.TargetingIdeaService));
            public static readonly ServiceSignature CampaignService = new ServiceSignature(typeof(Google.Api.Ads.AdWords.v201809.CampaignService));
            public static readonly ServiceSignature AdGroupCriterionService = new ServiceSignature(typeof(Google.Api.Ads.AdWords.v201809.AdGroupCriterionService));
            public static readonly ServiceSignature CustomerService = new ServiceSignature(typeof(Google.Api.Ads.AdWords.v201809.CustomerService));
        }
    }

    public class AdWordsReportsException : Exception
    {
        public AdWordsReportsException(string message, object[] errors) : base(message) { Errors = errors; }
        public object[] Errors { get; }
    }
}

namespace Google.Api.Ads.AdWords.Headers
{
    public class RequestHeader
    {
        public string clientCustomerId { get; set; }
    }
}

namespace Google.Api.Ads.AdWords.Util.Reports
{
    public enum DownloadFormat { CSV, XML, GZIPPED_CSV, GZIPPED_XML }

    public static class AwqlApi
    {
        public const string ReportPath = "api/adwords/reportdownload/v201809";
    }

    public class ReportUtilities
    {
        /// <summary>Answers a report query (user, path, query, format) with the report bytes; unset, the service is out of reach.</summary>
        public static Func<AdWordsUser, string, string, string, byte[]> Respond;

        private readonly AdWordsUser user;
        private readonly string path, query, format;

        public ReportUtilities(AdWordsUser user, string path, string query, string format)
        {
            this.user = user; this.path = path; this.query = query; this.format = format;
        }

        public Action<ReportResponse> OnReady { get; set; }
        public Action<Exception> OnFailed { get; set; }

        public ReportResponse GetResponse()
        {
            var respond = Respond ?? throw new NotSupportedException("The AdWords v201809 report service is not reachable.");
            return new ReportResponse(() => respond(user, path, query, format));
        }

        public void GetResponseAsync()
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                ReportResponse response;
                try { response = GetResponse(); }
                catch (Exception e) { OnFailed?.Invoke(e); return; }
                OnReady?.Invoke(response);
            });
        }
    }
}

namespace Google.Api.Ads.AdWords.v201809
{
    using Google.Api.Ads.AdWords.Headers;

    public abstract class AdWordsSoapClient : AdsClient
    {
        public RequestHeader RequestHeader { get; set; } = new RequestHeader();
        protected static TResult Call<TArg, TResult>(Func<TArg, TResult> respond, TArg arg) =>
            respond != null ? respond(arg) : throw new NotSupportedException("The AdWords v201809 service is not reachable.");
    }

    public class TargetingIdeaService : AdWordsSoapClient
    {
        public static Func<TargetingIdeaSelector, TargetingIdeaPage> Respond;
        public TargetingIdeaPage get(TargetingIdeaSelector selector) => Call(Respond, selector);
    }

    public class CampaignService : AdWordsSoapClient
    {
        public static Func<Selector, CampaignPage> Respond;
        public CampaignPage get(Selector selector) => Call(Respond, selector);
    }

    public class AdGroupCriterionService : AdWordsSoapClient
    {
        public static Func<Selector, AdGroupCriterionPage> Respond;
        public AdGroupCriterionPage get(Selector selector) => Call(Respond, selector);
    }

    public class CustomerService : AdWordsSoapClient
    {
        public static Func<AdsUser, Customer[]> Respond;
        public Customer[] getCustomers() => Call(Respond, User);
    }

    public class Customer
    {
        public long customerId { get; set; }
        public string descriptiveName { get; set; }
    }

    // Selectors
    public class Paging
    {
        public int startIndex { get; set; }
        public int numberResults { get; set; }
    }

    public enum PredicateOperator { EQUALS, NOT_EQUALS, IN, NOT_IN, GREATER_THAN, LESS_THAN, CONTAINS }

    public class Predicate
    {
        public string field { get; set; }
        public PredicateOperator @operator { get; set; }
        public string[] values { get; set; }
    }

    public class DateRange
    {
        public string min { get; set; }
        public string max { get; set; }
    }

    public class Selector
    {
        public string[] fields { get; set; }
        public Predicate[] predicates { get; set; }
        public DateRange dateRange { get; set; }
        public Paging paging { get; set; }
    }

    // Targeting ideas
    public enum RequestType { IDEAS, STATS }
    public enum IdeaType { KEYWORD, PLACEMENT }
    public enum AttributeType { UNKNOWN, COMPETITION, EXTRACTED_FROM_WEBPAGE, KEYWORD_TEXT, SEARCH_VOLUME, TARGETED_MONTHLY_SEARCHES, AVERAGE_CPC }

    public abstract class SearchParameter { }
    public class RelatedToQuerySearchParameter : SearchParameter { public string[] queries { get; set; } }
    public class RelatedToUrlSearchParameter : SearchParameter { public string[] urls { get; set; } }
    public class LocationSearchParameter : SearchParameter { public Location[] locations { get; set; } }
    public class LanguageSearchParameter : SearchParameter { public Language[] languages { get; set; } }
    public class NetworkSearchParameter : SearchParameter { public NetworkSetting networkSetting { get; set; } }

    public class Criterion { public long id { get; set; } }
    public class Location : Criterion { }
    public class Language : Criterion { }

    public class NetworkSetting
    {
        public bool targetGoogleSearch { get; set; }
        public bool targetSearchNetwork { get; set; }
        public bool targetContentNetwork { get; set; }
        public bool targetPartnerSearchNetwork { get; set; }
    }

    public class TargetingIdeaSelector
    {
        public RequestType requestType { get; set; }
        public IdeaType ideaType { get; set; }
        public AttributeType[] requestedAttributeTypes { get; set; }
        public SearchParameter[] searchParameters { get; set; }
        public Paging paging { get; set; }
    }

    public abstract class Attribute { }
    public class StringAttribute : Attribute { public string value { get; set; } }
    public class DoubleAttribute : Attribute { public double value { get; set; } }
    public class LongAttribute : Attribute { public long value { get; set; } }
    public class WebpageDescriptor { public string url { get; set; } public string title { get; set; } }
    public class WebpageDescriptorAttribute : Attribute { public WebpageDescriptor value { get; set; } }
    public class MonthlySearchVolume
    {
        public int year { get; set; }
        public int month { get; set; }
        public long count { get; set; }
        public bool countSpecified { get; set; }
    }
    public class MonthlySearchVolumeAttribute : Attribute { public MonthlySearchVolume[] value { get; set; } }

    public class Type_AttributeMapEntry
    {
        public AttributeType key { get; set; }
        public Attribute value { get; set; }
    }

    public class TargetingIdea { public Type_AttributeMapEntry[] data { get; set; } }

    public class TargetingIdeaPage
    {
        public int totalNumEntries { get; set; }
        public TargetingIdea[] entries { get; set; }
    }

    // Campaigns
    public class Money { public long microAmount { get; set; } }
    public enum BudgetStatus { UNKNOWN, ENABLED, REMOVED }
    public enum BudgetDeliveryMethod { UNKNOWN, STANDARD, ACCELERATED }
    public class Budget
    {
        public long budgetId { get; set; }
        public string name { get; set; }
        public Money amount { get; set; }
        public int referenceCount { get; set; }
        public BudgetStatus status { get; set; }
        public BudgetDeliveryMethod deliveryMethod { get; set; }
    }
    public enum ConversionOptimizerEligibilityRejectionReason { UNKNOWN, CAMPAIGN_IS_NOT_ACTIVE, NOT_CPC_CAMPAIGN, CONVERSION_TRACKING_NOT_ENABLED, NOT_ENOUGH_CONVERSIONS }
    public class ConversionOptimizerEligibility
    {
        public bool eligible { get; set; }
        public ConversionOptimizerEligibilityRejectionReason[] rejectionReasons { get; set; }
    }
    public enum AdServingOptimizationStatus { UNKNOWN, OPTIMIZE, CONVERSION_OPTIMIZE, ROTATE, ROTATE_INDEFINITELY, UNAVAILABLE }
    public enum ServingStatus { UNKNOWN, SERVING, NONE, ENDED, PENDING, SUSPENDED }
    public enum CampaignStatus { UNKNOWN, ENABLED, PAUSED, REMOVED }
    public class Campaign
    {
        public long id { get; set; }
        public string name { get; set; }
        public CampaignStatus status { get; set; }
        public ServingStatus servingStatus { get; set; }
        public string startDate { get; set; }
        public string endDate { get; set; }
        public Budget budget { get; set; }
        public ConversionOptimizerEligibility conversionOptimizerEligibility { get; set; }
        public AdServingOptimizationStatus adServingOptimizationStatus { get; set; }
        public NetworkSetting networkSetting { get; set; }
    }
    public class CampaignPage
    {
        public int totalNumEntries { get; set; }
        public Campaign[] entries { get; set; }
    }

    // Keywords
    public enum KeywordMatchType { EXACT, PHRASE, BROAD }
    public class Keyword : Criterion
    {
        public string text { get; set; }
        public KeywordMatchType matchType { get; set; }
    }
    public class AdGroupCriterion
    {
        public long adGroupId { get; set; }
        public Criterion criterion { get; set; }
    }
    public enum ApprovalStatus { UNKNOWN, APPROVED, DISAPPROVED, PENDING_REVIEW, UNDER_REVIEW }
    public enum UserStatus { ENABLED, REMOVED, PAUSED }
    public enum SystemServingStatus { UNKNOWN, ELIGIBLE, RARELY_SERVED }
    public class Bid { public Money amount { get; set; } }
    public class QualityInfo { public int qualityScore { get; set; } }
    public class BiddableAdGroupCriterion : AdGroupCriterion
    {
        public ApprovalStatus approvalStatus { get; set; }
        public string[] disapprovalReasons { get; set; }
        public Bid firstPageCpc { get; set; }
        public QualityInfo qualityInfo { get; set; }
        public UserStatus userStatus { get; set; }
        public SystemServingStatus systemServingStatus { get; set; }
    }
    public class AdGroupCriterionPage
    {
        public int totalNumEntries { get; set; }
        public AdGroupCriterion[] entries { get; set; }
    }
}
