namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// Orders results by a list of fields, each ascending or descending. The window starts from
    /// SortByFields and writes it back only on OK.
    /// </summary>
    public class UISortFieldsModel
    {
        public enum SortOrder
        {
            Asc,
            Desc
        }

        public class Field
        {
            public string Id { get; set; }
            public string Label { get; set; }
            public string Group { get; set; }
        }

        public class SortByField
        {
            public SortOrder SortOrder { get; set; }
            public string FieldId { get; set; }
        }

        public string WindowTitle { get; set; }
        public Field[] Fields { get; set; } = new Field[0];
        public SortByField[] SortByFields { get; set; } = new SortByField[0];
    }
}
