/*
 * Immutable name, group and tooltip describing one available spider column.
 */
namespace SeoTools.Spider.Columns
{
    public class ColumnMetadata
    {
        public string Name { get; }
        public ColumnGroup Group { get; }
        public string ToolTip { get; }

        public ColumnMetadata(string name, ColumnGroup group, string toolTip)
        {
            this.Name = name;
            this.Group = group;
            this.ToolTip = toolTip;
        }
    }
}
