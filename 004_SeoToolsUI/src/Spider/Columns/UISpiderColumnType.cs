using System.Windows.Input;

namespace SeoToolsUI.Spider.Columns
{
    /// <summary>
    /// An available column type; _SelectCommand adds a column of this type.
    /// </summary>
    public class UISpiderColumnType
    {
        public UISpiderColumnType(ICommand select)
        {
            _SelectCommand = select;
        }

        public ICommand _SelectCommand { get; }

        public string Name { get; set; }
        public string ToolTip { get; set; }
        public UISpiderColumnTypeGroup Group { get; set; }
    }
}
