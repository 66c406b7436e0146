using System;

namespace SeoTools.Connectors.Parsers.Exceptions
{
    public class EmptyResultException : Exception
    {
        /// <summary>
        /// Carries only the default message, so catching code must rely on the type.
        /// </summary>
        public EmptyResultException()
        {
        }
    }
}
