using System;

namespace SeoTools.UI
{
    /// <summary>The user cancelled a dialog or a sign-in; callers stop quietly.</summary>
    public class CancelledException : Exception
    {
        public CancelledException() : base("Cancelled by the user.")
        {
        }
    }
}
