namespace SeoTools
{
    /// <summary>The context that goes with a crash report.</summary>
    public class ExceptionReport
    {
        public bool Unhandled { get; set; }
        public string UserAgent { get; set; }
        public string FingerPrint { get; set; }
        public string ConfigPath { get; set; }
        public string XllPath { get; set; }
        public bool IsPro { get; set; }
    }
}
