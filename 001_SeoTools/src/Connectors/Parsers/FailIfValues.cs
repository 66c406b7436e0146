using SeoTools.Utils;

namespace SeoTools.Connectors.Parsers
{
    /// <summary>
    /// Values follow member order from zero, so reordering changes any stored number.
    /// </summary>
    public enum FailIfValues
    {
        IsNotEmpty,
        IsEmpty,
        IsEqual,
        IsNotEqual,
        RegexMatches,
        EmptyResponse
    }
}
