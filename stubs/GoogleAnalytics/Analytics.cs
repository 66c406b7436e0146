// Stand-in for Google.Apis.Analytics.v3 (the Google Analytics v3 client, not served; the v3 API is retired):
// the data classes and the requests SeoTools' GAManager sends (core reporting ga and mcf, account summaries,
// custom dimensions and metrics, profiles). A request is answered by AnalyticsService.Respond, which a user of
// the stand-in sets, a remote service being out of reach.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Analytics.v3.Data;
using Google.Apis.Services;

namespace Google.Apis.Analytics.v3
{
    public class AnalyticsService
    {
        /// <summary>Answers a request with its data object; unset, the service is out of reach.</summary>
        public static Func<object, object> Respond;

        public AnalyticsService(BaseClientService.Initializer initializer) { Initializer = initializer; }
        public BaseClientService.Initializer Initializer { get; }
        public DataResource Data { get; } = new DataResource();
        public ManagementResource Management { get; } = new ManagementResource();

        public static class Scope
        {
            public const string AnalyticsReadonly = "https://www.googleapis.com/auth/analytics.readonly";
        }
    }

    public abstract class AnalyticsBaseServiceRequest<TResponse>
    {
        public TResponse Execute() =>
            (TResponse)(AnalyticsService.Respond ?? throw new NotSupportedException("The Google Analytics v3 service is not reachable."))(this);

        public Task<TResponse> ExecuteAsync(CancellationToken cancellationToken) => Task.Run(() => Execute(), cancellationToken);
    }

    public class DataResource
    {
        public GaResource Ga { get; } = new GaResource();
        public McfResource Mcf { get; } = new McfResource();

        public class ReportRequest<TResponse> : AnalyticsBaseServiceRequest<TResponse>
        {
            public string Ids { get; set; }
            public string StartDate { get; set; }
            public string EndDate { get; set; }
            public string Metrics { get; set; }
            public string Dimensions { get; set; }
            public string Filters { get; set; }
            public int? MaxResults { get; set; }
            public int? StartIndex { get; set; }
        }

        public class GaResource
        {
            public GetRequest Get(string ids, string startDate, string endDate, string metrics) =>
                new GetRequest { Ids = ids, StartDate = startDate, EndDate = endDate, Metrics = metrics };

            public class GetRequest : ReportRequest<GaData>
            {
                public string Segment { get; set; }
            }
        }

        public class McfResource
        {
            public GetRequest Get(string ids, string startDate, string endDate, string metrics) =>
                new GetRequest { Ids = ids, StartDate = startDate, EndDate = endDate, Metrics = metrics };

            public class GetRequest : ReportRequest<McfData> { }
        }
    }

    public class ManagementResource
    {
        public AccountSummariesResource AccountSummaries { get; } = new AccountSummariesResource();
        public CustomDimensionsResource CustomDimensions { get; } = new CustomDimensionsResource();
        public CustomMetricsResource CustomMetrics { get; } = new CustomMetricsResource();
        public ProfilesResource Profiles { get; } = new ProfilesResource();

        public class AccountSummariesResource
        {
            public ListRequest List() => new ListRequest();
            public class ListRequest : AnalyticsBaseServiceRequest<AccountSummaries> { }
        }

        public class CustomDimensionsResource
        {
            public ListRequest List(string accountId, string webPropertyId) => new ListRequest { AccountId = accountId, WebPropertyId = webPropertyId };
            public class ListRequest : AnalyticsBaseServiceRequest<CustomDimensions>
            {
                public string AccountId { get; set; }
                public string WebPropertyId { get; set; }
            }
        }

        public class CustomMetricsResource
        {
            public ListRequest List(string accountId, string webPropertyId) => new ListRequest { AccountId = accountId, WebPropertyId = webPropertyId };
            public class ListRequest : AnalyticsBaseServiceRequest<CustomMetrics>
            {
                public string AccountId { get; set; }
                public string WebPropertyId { get; set; }
            }
        }

        public class ProfilesResource
        {
            public GetRequest Get(string accountId, string webPropertyId, string profileId) =>
                new GetRequest { AccountId = accountId, WebPropertyId = webPropertyId, ProfileId = profileId };
            public class GetRequest : AnalyticsBaseServiceRequest<Profile>
            {
                public string AccountId { get; set; }
                public string WebPropertyId { get; set; }
                public string ProfileId { get; set; }
            }
        }
    }
}

namespace Google.Apis.Analytics.v3.Data
{
    public class GaData
    {
        public IList<ColumnHeadersData> ColumnHeaders { get; set; }
        public IList<IList<string>> Rows { get; set; }
        public int? TotalResults { get; set; }

        public class ColumnHeadersData
        {
            public string Name { get; set; }
        }
    }

    public class McfData
    {
        public IList<ColumnHeadersData> ColumnHeaders { get; set; }
        public IList<IList<RowsData>> Rows { get; set; }
        public int? TotalResults { get; set; }

        public class ColumnHeadersData
        {
            public string Name { get; set; }
        }

        public class RowsData
        {
            public string PrimitiveValue { get; set; }
            public IList<ConversionPathValueData> ConversionPathValue { get; set; }

            public class ConversionPathValueData
            {
                public string InteractionType { get; set; }
                public string NodeValue { get; set; }
            }
        }
    }

    public class AccountSummaries { public IList<AccountSummary> Items { get; set; } }

    public class AccountSummary
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IList<WebPropertySummary> WebProperties { get; set; }
    }

    public class WebPropertySummary
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public IList<ProfileSummary> Profiles { get; set; }
    }

    public class ProfileSummary
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class CustomDimensions { public IList<CustomDimension> Items { get; set; } }

    public class CustomDimension
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int? Index { get; set; }
        public string Scope { get; set; }
        public bool? Active { get; set; }
    }

    public class CustomMetrics { public IList<CustomMetric> Items { get; set; } }

    public class CustomMetric
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int? Index { get; set; }
        public string Scope { get; set; }
        public string Type { get; set; }
        public bool? Active { get; set; }
    }

    public class Profile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string AccountId { get; set; }
        public string WebPropertyId { get; set; }
        public string WebsiteUrl { get; set; }
        public string Timezone { get; set; }
        public string Currency { get; set; }
        public string Type { get; set; }
    }
}
