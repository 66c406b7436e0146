using SeoTools.Utils;

namespace SeoTools.Connectors.Parsers
{
    /// <summary>
    /// Values follow member order from zero; add new actions at the end.
    /// </summary>
    public enum FailActionValues
    {
        Retry,
        Message,
        EmptyResult,
        Request
    }
}
