using System.IO;
using System.Reflection;

namespace SeoTools
{
    /// <summary>The factory settings shipped with the add-in (Defaults/SeoTools.config.xml).</summary>
    internal static class Defaults
    {
        internal static string SeoToolsConfig
        {
            get
            {
                using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SeoTools.Defaults.SeoTools.config.xml")))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
