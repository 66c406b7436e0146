using System;
using System.Text.RegularExpressions;

namespace SeoToolsUI
{
    /// <summary>
    /// Input checks used to enable the register button.
    /// </summary>
    public static class Validators
    {
        /// <summary>True for text of the form name@domain.tld (no spaces).</summary>
        public static bool ValidateEmail(string email)
        {
            return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>True when the text parses as a GUID (license keys are GUIDs).</summary>
        public static bool ValidateGuid(string value)
        {
            return Guid.TryParse(value, out _);
        }
    }
}
