namespace SeoToolsUI.ViewModels.ItemViewModels
{
    /// <summary>One line of progress figures: a label and its value as text.</summary>
    public class UIProgressStatsItem
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }
}
