using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using SeoToolsUI.MVVM;
using SeoToolsUI.ViewModels;

namespace SeoToolsUI.Views
{
    /// <summary>
    /// Edits a copy of UIFilterFieldsModel.SelectedFilters, one row per filter; OK writes the
    /// complete rows (field and operator chosen) and the and/or choice back to the model.
    /// </summary>
    public partial class UIFilterFieldsWindow : Window
    {
        private readonly UIFilterFieldsModel _model;
        private readonly ObservableCollection<Row> _rows;

        public UIFilterFieldsWindow(UIFilterFieldsModel model)
        {
            InitializeComponent();
            _model = model;
            Title = model.WindowTitle;
            var fields = model.Fields ?? new UIFilterFieldsModel.Field[0];
            _rows = new ObservableCollection<Row>((model.SelectedFilters ?? new UIFilterFieldsModel.Filter[0]).Select(f =>
            {
                var field = fields.FirstOrDefault(x => x.Id == f.FieldId);
                return new Row(fields)
                {
                    Field = field,
                    Operator = field?.Operators?.FirstOrDefault(o => o.Id == f.OperatorId),
                    Expression = f.Expression
                };
            }));
            Rows.ItemsSource = _rows;
            AndOption.IsChecked = model.BooleanOperator == UIFilterFieldsModel.BooleanOperators.And;
            OrOption.IsChecked = model.BooleanOperator == UIFilterFieldsModel.BooleanOperators.Or;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _rows.Add(new Row(_model.Fields ?? new UIFilterFieldsModel.Field[0]) { Expression = string.Empty });
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            if (Rows.SelectedItem is Row row) _rows.Remove(row);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            _model.SelectedFilters = _rows.Where(r => r.Field != null && r.Operator != null).Select(r => new UIFilterFieldsModel.Filter
            {
                FieldId = r.Field.Id,
                OperatorId = r.Operator.Id,
                Expression = r.Expression ?? string.Empty
            }).ToArray();
            _model.BooleanOperator = OrOption.IsChecked == true ? UIFilterFieldsModel.BooleanOperators.Or : UIFilterFieldsModel.BooleanOperators.And;
            DialogResult = true;
        }

        public class Row : ViewModelBase
        {
            private UIFilterFieldsModel.Field _field;
            private UIFilterFieldsModel.Operator _operator;

            public Row(UIFilterFieldsModel.Field[] fields)
            {
                Fields = fields;
            }

            public UIFilterFieldsModel.Field[] Fields { get; }
            public UIFilterFieldsModel.Field Field { get { return _field; } set { Set(ref _field, value); } }
            public UIFilterFieldsModel.Operator Operator { get { return _operator; } set { Set(ref _operator, value); } }
            public string Expression { get; set; }
        }
    }
}
