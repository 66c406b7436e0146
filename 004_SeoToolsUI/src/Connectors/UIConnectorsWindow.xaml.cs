using System;
using System.Windows;
using SeoToolsUI.Connectors.Suites;

namespace SeoToolsUI.Connectors
{
    public partial class UIConnectorsWindow : Window
    {
        public UIConnectorsWindow()
        {
            InitializeComponent();
            SuiteFilterBox.ItemsSource = Enum.GetValues(typeof(UISuitesModel.SuiteFilters));
        }
    }
}
