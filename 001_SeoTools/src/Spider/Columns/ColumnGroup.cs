/*
 * A named group with a sort order, used to arrange column metadata.
 */
namespace SeoTools.Spider.Columns
{
    public class ColumnGroup
    {
        public string Name { get; set; }
        public int Order { get; set; }

        public ColumnGroup()
        {
        }

        public ColumnGroup(string name, int order)
        {
            this.Name = name;
            this.Order = order;
        }
    }
}
