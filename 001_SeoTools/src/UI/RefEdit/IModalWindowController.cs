namespace SeoTools.UI.RefEdit
{
    public interface IModalWindowController
    {
        /// <summary>
        /// The nullable result matches the bool? returned by WPF Window.ShowDialog.
        /// </summary>
        bool? ShowDialog();
        void Close();
    }
}
