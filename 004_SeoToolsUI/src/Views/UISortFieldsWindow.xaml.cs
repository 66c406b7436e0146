using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Edits a copy of UISortFieldsModel.SortByFields, one row per field in sort order; OK writes
    /// the rows with a field chosen back to the model.
    /// </summary>
    public partial class UISortFieldsWindow : Window
    {
        private readonly UISortFieldsModel _model;
        private readonly ObservableCollection<Row> _rows;

        public UISortFieldsWindow(UISortFieldsModel model)
        {
            InitializeComponent();
            _model = model;
            Title = model.WindowTitle;
            var fields = model.Fields ?? new UISortFieldsModel.Field[0];
            _rows = new ObservableCollection<Row>((model.SortByFields ?? new UISortFieldsModel.SortByField[0]).Select(s => new Row(fields)
            {
                Field = fields.FirstOrDefault(f => f.Id == s.FieldId),
                SortOrder = s.SortOrder
            }));
            Rows.ItemsSource = _rows;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _rows.Add(new Row(_model.Fields ?? new UISortFieldsModel.Field[0]));
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (Rows.SelectedItem is Row row) _rows.Remove(row);
        }

        private void Up_Click(object sender, RoutedEventArgs e) => MoveSelected(-1);

        private void Down_Click(object sender, RoutedEventArgs e) => MoveSelected(1);

        private void MoveSelected(int by)
        {
            int index = Rows.SelectedIndex;
            if (index < 0 || index + by < 0 || index + by >= _rows.Count) return;
            _rows.Move(index, index + by);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            _model.SortByFields = _rows.Where(r => r.Field != null).Select(r => new UISortFieldsModel.SortByField
            {
                FieldId = r.Field.Id,
                SortOrder = r.SortOrder
            }).ToArray();
            DialogResult = true;
        }

        public class Row
        {
            public Row(UISortFieldsModel.Field[] fields)
            {
                Fields = fields;
            }

            public UISortFieldsModel.Field[] Fields { get; }
            public Array Orders { get; } = Enum.GetValues(typeof(UISortFieldsModel.SortOrder));
            public UISortFieldsModel.Field Field { get; set; }
            public UISortFieldsModel.SortOrder SortOrder { get; set; }
        }
    }
}
