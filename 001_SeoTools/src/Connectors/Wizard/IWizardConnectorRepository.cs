using SeoToolsConnectorApi.Common;
using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.Connectors.Wizard
{
    public interface IWizardConnectorRepository
    {
        Task Initialize();
        Task<Metadata> GetMetadata(CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// This is the only count that is synchronous and takes no cancellation token.
        /// </summary>
        int GetInstalledCount();
        Task<int> GetUpdatedCount(CancellationToken cancelToken = default(CancellationToken));
        Task<int> GetNewCount(CancellationToken cancelToken = default(CancellationToken));
        Task<int> GetTotalSuitsCount(CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Null query, category, offset or limit leave that filter or paging choice to the
        /// implementation.
        /// </summary>
        Task<SearchResult<WizardSuite>> GetSuites(string query = null, string category = null, int? offset = null, int? limit = null, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Unlike GetSuites and GetUpdatedSuites, this takes no query or category filter.
        /// </summary>
        Task<SearchResult<WizardSuite>> GetNewSuites(int? offset = null, int? limit = null, CancellationToken cancelToken = default(CancellationToken));
        Task<SearchResult<WizardSuite>> GetUpdatedSuites(string query = null, string category = null, int? offset = null, int? limit = null, CancellationToken cancelToken = default(CancellationToken));
        Task Install(WizardSuite suite, Revision revision, CancellationToken cancelToken = default(CancellationToken));
        /// <summary>
        /// Removal is synchronous and keyed only by suite id, while Install needs a suite and a
        /// revision.
        /// </summary>
        void Remove(string suiteId);
    }
}
