using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels.UIHttpSettings
{
    /// <summary>A ready-made header value; Command puts it into the model's request headers.</summary>
    public class UIPresetHeaderModel
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public ICommand Command { get; set; }
    }

    /// <summary>
    /// Builds the User-Agent presets of the HTTP settings window (bots, browsers, devices).
    /// Applying one sets the User-Agent header, replacing the value of an existing one.
    /// </summary>
    public static class PresetHeaders
    {
        private const string UserAgent = "User-Agent";

        public static ObservableCollection<UIPresetHeaderModel> BuildUserAgentBots(UIHttpSettingsModel model, params string[] userAgents)
            => Build(model, UserAgent, userAgents);

        public static ObservableCollection<UIPresetHeaderModel> BuildUserAgentBrowsers(UIHttpSettingsModel model, params string[] userAgents)
            => Build(model, UserAgent, userAgents);

        public static ObservableCollection<UIPresetHeaderModel> BuildUserAgentDevices(UIHttpSettingsModel model, params string[] userAgents)
            => Build(model, UserAgent, userAgents);

        private static ObservableCollection<UIPresetHeaderModel> Build(UIHttpSettingsModel model, string name, string[] values)
        {
            return new ObservableCollection<UIPresetHeaderModel>(values.Select(value => new UIPresetHeaderModel
            {
                Name = name,
                Value = value,
                Command = new DelegateCommand(_ => SetHeader(model, name, value)),
            }));
        }

        private static void SetHeader(UIHttpSettingsModel model, string name, string value)
        {
            if (model.RequestHeaders == null)
                model.RequestHeaders = new ObservableCollection<UIRequestHeaderModel>();

            var header = model.RequestHeaders.FirstOrDefault(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
            if (header != null)
                header.Value = value;
            else
                model.RequestHeaders.Add(new UIRequestHeaderModel { Name = name, Value = value });
        }
    }
}
