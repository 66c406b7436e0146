namespace SeoTools.UI.RefEdit.Modal
{
    public interface IModalWindowController
    {
        /// <summary>
        /// Nullable result allows a third outcome besides accept and reject.
        /// </summary>
        bool? ShowDialog();
        void Close();
    }
}
