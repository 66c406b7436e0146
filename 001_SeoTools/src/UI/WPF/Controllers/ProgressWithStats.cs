namespace SeoTools.UI.WPF.Controllers
{
    /// <summary>
    /// Pairs a progress percentage with caller-defined stats of type TStats.
    /// </summary>
    public class ProgressWithStats<TStats>
    {
        public double Percentage { get; set; }
        public TStats Stats { get; set; }
    }
}
