/*
 * Exception type that carries only a message, used for spinner parse failures.
 */
using System;

namespace SolmeZa.Content.Spinner
{
    internal class SpinParserException : Exception
    {

        public SpinParserException(string message)
            : base(message)
        {
        }
    }
}
