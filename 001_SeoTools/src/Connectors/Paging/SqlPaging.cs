/*
 * Adds nothing to AbstractPaging and carries only the shared paging settings.
 */
namespace SeoTools.Connectors.Paging
{
    public class SqlPaging : AbstractPaging
    {
        
    }
}
