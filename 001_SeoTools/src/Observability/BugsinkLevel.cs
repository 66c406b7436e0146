/*
 * Severity levels, ordered from Info at 0 to Fatal at 3.
 */
namespace SeoTools.Observability
{
    internal enum BugsinkLevel
    {
        Info = 0,
        Warning = 1,
        Error = 2,
        Fatal = 3
    };
}
