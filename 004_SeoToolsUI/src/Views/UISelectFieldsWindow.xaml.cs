using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Lists the entries of UISelectFieldsModel.DataSource, reading each entry's id, label, group
    /// and description through the property names the model gives. OK writes the ids of the
    /// checked entries, comma-separated in list order, into SelectedFields.
    /// </summary>
    public partial class UISelectFieldsWindow : Window
    {
        private readonly UISelectFieldsModel _model;
        private readonly List<Item> _items;

        public UISelectFieldsWindow(UISelectFieldsModel model)
        {
            InitializeComponent();
            _model = model;
            Title = model.WindowTitle;
            var selected = (model.SelectedFields ?? string.Empty).Split(',').Select(s => s.Trim()).ToList();
            _items = (model.DataSource ?? new object[0]).Cast<object>().Select(entry => new Item
            {
                Id = Read(entry, model.IdField),
                Label = Read(entry, model.LabelField),
                Group = Read(entry, model.GroupField),
                Description = Read(entry, model.DescriptionField)
            }).ToList();
            foreach (var item in _items)
            {
                item.IsSelected = selected.Contains(item.Id);
            }
            DataContext = _items;
        }

        private static string Read(object entry, string property)
        {
            if (entry == null || string.IsNullOrEmpty(property)) return null;
            return entry.GetType().GetProperty(property)?.GetValue(entry, null)?.ToString();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            _model.SelectedFields = string.Join(",", _items.Where(i => i.IsSelected).Select(i => i.Id));
            DialogResult = true;
        }

        public class Item
        {
            public string Id { get; set; }
            public string Label { get; set; }
            public string Group { get; set; }
            public string Description { get; set; }
            public bool IsSelected { get; set; }
        }
    }
}
