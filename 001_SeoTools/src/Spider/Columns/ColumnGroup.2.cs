namespace SeoTools.Spider.Columns
{
  public class ColumnGroup
  {
    public string Name { get; set; }

    /// <summary>
    /// Groups are listed by Order first, then by column name.
    /// </summary>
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
