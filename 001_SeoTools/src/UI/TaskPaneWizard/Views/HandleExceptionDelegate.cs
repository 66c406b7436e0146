using System;

namespace SeoTools.UI.TaskPaneWizard.Views
{
    /// <summary>
    /// The returned flag tells the caller the outcome of handling the exception.
    /// </summary>
    public delegate bool HandleExceptionDelegate(Exception e);
}
