/*
 * Parses spin syntax into a tree of nodes in one left-to-right pass. Only top-level braces are
 * split here: text outside them becomes literals, and each top-level group becomes a
 * SpinAlternatives. The text of each alternative is parsed again recursively, which is how nesting
 * is handled. The result is a SpinSequence when there are several parts, the single part itself
 * when there is one, and an empty literal for empty input.
 */
using System;

namespace SeoTools.Content.Spinner
{
    public static class SpinParser
    {
        /// <summary>
        /// TheSiteSpinner grammar: https://www.webdevsolutions.net/thesitespinner/help/tssfnltxmenu.htm
        /// </summary>
        public static ISpinNode Parse(string input)
        {
            SpinSequence items = new SpinSequence();

            SpinAlternatives alternatives = null;

            var length = input.Length;
            var depth = 0;
            // begin marks where the text not yet turned into a node starts; depth counts unescaped
            // open braces.
            var begin = 0;

            // Example: a {b|c} d gives the literal "a ", alternatives b and c, and the literal "
            // d", which expand to a b d and a c d.
            for (int i = 0; i < length; i++)
            {
                if (input[i] == '{')
                {
                    // A brace or pipe right after a backslash counts as text. The backslash stays
                    // in the literal, and SpinLiteral removes it.
                    if (i == 0 || input[i - 1] != '\\')
                    {
                        if (depth == 0)
                        {
                            if (begin != i)
                            {
                                items.AddLast(new SpinLiteral(input.Substring(begin, i - begin)));
                            }

                            alternatives = new SpinAlternatives();
                            begin = i + 1;
                        }

                        depth++;
                    }
                }

                if (input[i] == '|')
                {
                    if (i == 0 || input[i - 1] != '\\')
                    {
                        if (depth == 0 || alternatives == null)
                        {
                            throw new SpinParserException("Unexpected '|'.");
                        }

                        // Pipes at deeper levels belong to nested groups and are left for the
                        // recursive parse of this alternative.
                        if (depth == 1)
                        {
                            alternatives.AddLast(Parse(input.Substring(begin, i - begin)));
                            begin = i + 1; // 1 because pipe is single character
                        }
                    }
                }

                if (input[i] == '}')
                {
                    if (i == 0 || input[i - 1] != '\\')
                    {
                        if (depth == 0 || alternatives == null)
                        {
                            throw new SpinParserException("Unexpected '}'.");
                        }

                        if (depth == 1)
                        {
                            alternatives.AddLast(Parse(input.Substring(begin, i - begin)));

                            // A group with a single choice, such as {a}, is unwrapped to that
                            // choice.
                            if (alternatives.Count == 1)
                            {
                                items.AddLast(alternatives.First.Value);
                            }
                            else
                            {
                                items.AddLast(alternatives);
                            }

                            alternatives = null;
                            begin = i + 1;
                        }

                        depth--;
                    }
                }
            }

            // Example: {a leaves depth at 1 and throws here, while a} has already thrown
            // Unexpected '}'.
            if (depth != 0)
            {
                throw new SpinParserException("Unbalanced brackets.");
            }

            if (begin != length)
            {
                items.AddLast(new SpinLiteral(input.Substring(begin, length - begin)));
            }

            if (items.Count == 0)
            {
                return new SpinLiteral("");
            }

            if (items.Count > 1)
            {
                return items;
            }

            return items.First.Value;
        }
    }

    class SpinParserException : Exception
    {
        public SpinParserException(string message) : base(message) { }
    }
}
