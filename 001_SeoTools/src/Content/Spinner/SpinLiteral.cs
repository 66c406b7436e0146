/*
 * A plain text node that yields exactly one string: its text with \{, \} and \| turned back into
 * the bare characters, so a\{b is stored as a{b.
 */
using System;
using System.Collections.Generic;

namespace SeoTools.Content.Spinner
{
    public class SpinLiteral : ISpinNode
    {
        public string Literal { get; set; }

        public SpinLiteral(string literal)
        {
            Literal = literal
                .Replace(@"\{", "{")
                .Replace(@"\}", "}")
                .Replace(@"\|", "|");
        }

        public IEnumerable<string> Spin(Random random)
        {
            yield return Literal;
        }
    }
}
