using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    /// <summary>
    /// The fields are reordered by dragging one onto another; the model moves it and tells the
    /// caller.
    /// </summary>
    public partial class UIFieldsListBoxParameterView : UserControl
    {
        public UIFieldsListBoxParameterView()
        {
            InitializeComponent();
        }

        private void List_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            var item = ItemOf(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                DragDrop.DoDragDrop(List, item, DragDropEffects.Move);
            }
        }

        private void List_Drop(object sender, DragEventArgs e)
        {
            var model = DataContext as UIFieldsListBoxParameterModel;
            var dragged = e.Data.GetData(typeof(UIFieldsListBoxParameterItem)) as UIFieldsListBoxParameterItem;
            var target = ItemOf(e.OriginalSource as DependencyObject);
            if (model == null || dragged == null || target == null) return;
            model.Move(model.Items.IndexOf(dragged), model.Items.IndexOf(target));
        }

        private static UIFieldsListBoxParameterItem ItemOf(DependencyObject element)
        {
            return (element as FrameworkElement)?.DataContext as UIFieldsListBoxParameterItem;
        }
    }
}
