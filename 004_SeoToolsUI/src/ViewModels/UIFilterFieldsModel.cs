namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// Builds a list of filters "field operator expression" joined by BooleanOperator. Fields
    /// lists the fields with the operators each allows. The window starts from SelectedFilters
    /// and BooleanOperator and writes both back only on OK.
    /// </summary>
    public class UIFilterFieldsModel
    {
        public enum BooleanOperators
        {
            And,
            Or
        }

        public class Operator
        {
            public string Id { get; set; }
            public string Label { get; set; }
        }

        public class Field
        {
            public string Id { get; set; }
            public string Label { get; set; }
            public string Group { get; set; }
            public Operator[] Operators { get; set; }
        }

        public class Filter
        {
            public string FieldId { get; set; }
            public string OperatorId { get; set; }
            public string Expression { get; set; }
        }

        public string WindowTitle { get; set; }
        public Field[] Fields { get; set; } = new Field[0];
        public Filter[] SelectedFilters { get; set; } = new Filter[0];
        public BooleanOperators BooleanOperator { get; set; }
    }
}
