namespace SeoTools.Tracking
{
    using System.Threading.Tasks;

    using CSharpAnalytics;

    /// <summary>
    /// Hooks no events and persists nothing. Load always yields default(T), and Save stores
    /// nothing.
    /// </summary>
    public class SeoToolsAutoMeasurement : WinFormAutoMeasurement
    {
        protected override void HookEvents()
        {
        }

        protected override void UnhookEvents()
        {
        }

        protected override Task<T> Load<T>(string name)
        {
            return Task.FromResult(default(T));
        }

        protected override Task Save<T>(T data, string name)
        {
            return Task.FromResult(true);
        }
    }
}
