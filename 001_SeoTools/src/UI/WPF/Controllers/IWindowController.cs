/*
 * Contract for controllers that hand out the WPF Window they manage.
 */
using System.Windows;

namespace SeoTools.UI.WPF.Controllers
{
    interface IWindowController
    {
        Window GetWindow();
    }
}
