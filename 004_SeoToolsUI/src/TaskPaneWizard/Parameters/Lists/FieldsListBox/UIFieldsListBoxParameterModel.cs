using System;

namespace SeoToolsUI.TaskPaneWizard.Parameters.Lists.FieldsListBox
{
    /// <summary>
    /// A list of check boxes for output fields whose order the user sets by dragging. Move
    /// reorders Items and raises DragAndDropHappens, so the caller reads the new order.
    /// </summary>
    public class UIFieldsListBoxParameterModel : UIListParameterModel<UIFieldsListBoxParameterItem>
    {
        public event Action DragAndDropHappens;

        /// <summary>Moves the item at oldIndex to newIndex (a drop in the list).</summary>
        public void Move(int oldIndex, int newIndex)
        {
            if (oldIndex == newIndex || oldIndex < 0 || newIndex < 0 || oldIndex >= Items.Count || newIndex >= Items.Count) return;
            Items.Move(oldIndex, newIndex);
            DragAndDropHappens?.Invoke();
        }
    }
}
