using System.Threading;
using System.Threading.Tasks;

namespace SeoTools.UI.RefEdit
{
    /// <summary>
    /// Resolves a cell reference for the picker; the longer overload adds cancellation, multi-line
    /// input and range acceptance.
    /// </summary>
    public interface IRefEditManager
    {
        Task<string> GetRefAsync(string current);
        Task<string> GetRefAsync(string current, CancellationToken cancelToken, bool isMultiLine, bool isAcceptRange);
    }
}
