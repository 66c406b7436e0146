using System.Collections;

namespace SeoToolsUI.ViewModels
{
    /// <summary>
    /// Picks items of DataSource with check boxes. The *Field properties name the properties of
    /// each DataSource entry that give its id, label, group and description. SelectedFields is
    /// the comma-separated ids of the chosen items: the window starts from it and writes it back
    /// only on OK.
    /// </summary>
    public class UISelectFieldsModel
    {
        public string WindowTitle { get; set; }
        public string IdField { get; set; }
        public string LabelField { get; set; }
        public string GroupField { get; set; }
        public string DescriptionField { get; set; }
        public IEnumerable DataSource { get; set; }
        public string SelectedFields { get; set; } = string.Empty;
    }
}
