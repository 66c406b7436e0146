using System.Windows.Input;

namespace SeoToolsUI.ViewModels.UISelectValue
{
    /// <summary>
    /// One row: Value1 is the key returned when the row is chosen (also called Id), Value2..Value5
    /// the other columns (Value2 also called Title). A double click runs _SelectCommand.
    /// </summary>
    public class UISelectItemModel
    {
        public UISelectItemModel(ICommand select)
        {
            _SelectCommand = select;
        }

        public ICommand _SelectCommand { get; }

        public string Value1 { get; set; }
        public string Value2 { get; set; }
        public string Value3 { get; set; }
        public string Value4 { get; set; }
        public string Value5 { get; set; }
        public string Id { get { return Value1; } set { Value1 = value; } }
        public string Title { get { return Value2; } set { Value2 = value; } }
    }
}
