using SeoToolsUI.MVVM;

namespace SeoToolsUI.ViewModels.UIHttpSettings
{
    /// <summary>One request header; Value changes when a preset is applied.</summary>
    public class UIRequestHeaderModel : ViewModelBase
    {
        private string _name;
        private string _value;

        public string Name { get { return _name; } set { Set(ref _name, value); } }
        public string Value { get { return _value; } set { Set(ref _value, value); } }
    }
}
