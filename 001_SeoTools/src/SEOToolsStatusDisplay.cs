using SeoTools.Utils;

namespace SeoTools
{
    /// <summary>What the add-in shows in Excel's status bar about itself.</summary>
    public class SEOToolsStatusDisplay
    {
        public static SEOToolsStatusDisplay Instance { get; } = new SEOToolsStatusDisplay();

        public void SetNewVersionAvailable()
        {
            SeoToolsUtils.SetStatusBar("A new version of SeoTools is available.");
        }
    }
}
