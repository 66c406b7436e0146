namespace SeoTools.UI.WPF.Controllers
{
    /// <summary>
    /// Base of the window controllers; each one builds its window and gives it with GetWindow.
    /// </summary>
    public abstract class ControllerBase
    {
    }
}
