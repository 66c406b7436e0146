using System;
using System.Globalization;
using System.Windows.Data;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Helpers
{
    /// <summary>
    /// Shows UIProxyModel.Mode as a check box: checked means Custom (use the given server),
    /// unchecked means System.
    /// </summary>
    public class ProxyModeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is UIProxyModel.ProxyMode mode && mode == UIProxyModel.ProxyMode.Custom;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isCustom && isCustom ? UIProxyModel.ProxyMode.Custom : UIProxyModel.ProxyMode.System;
        }
    }
}
