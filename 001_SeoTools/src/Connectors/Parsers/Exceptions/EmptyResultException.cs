/*
 * Carries no message or extra data. Only its type sets it apart.
 */
using System;

namespace SeoTools.Connectors.Parsers.Exceptions
{
    public class EmptyResultException : Exception
    {
        public EmptyResultException() : base()
        {
        }
    }
}
