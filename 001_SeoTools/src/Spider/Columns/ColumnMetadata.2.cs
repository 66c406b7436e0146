namespace SeoTools.Spider.Columns
{
  /// <summary>
  /// Describes one pickable column type. Name is the key the factory creates it by.
  /// </summary>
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
