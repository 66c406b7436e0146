namespace SeoTools.Content.Spinner
{
	public static class SpinParser
	{
		/// <summary>
		/// "a{b|c}d" parses to a sequence: literal "a", a choice of "b" or "c", literal "d".
		/// </summary>
		public static ISpinNode Parse(string input)
		{
			int depth = 0;
			int start = 0;
			SpinSequence spinSequence = new SpinSequence();
			SpinAlternatives spinAlternatives = null;
			int length = InputLength(input);
			for (int pos = 0; pos < length; pos++)
			{
				char current = CharAt(input, pos);
				if (current == '{')
				{
					// A brace or bar after a backslash stays text, backslash included.
					if (pos != 0 && CharAt(input, pos - 1) == '\\')
					{
						continue;
					}
					// Only the outermost brace flushes pending text and opens a group; nested
					// braces just raise depth.
					if (depth == 0)
					{
						if (start != pos)
						{
							spinSequence.AddLast(new SpinLiteral(Slice(input, start, pos - start)));
						}
						spinAlternatives = new SpinAlternatives();
						start = pos + 1;
					}
					depth++;
				}
				else if (current == '|')
				{
					if (pos != 0 && CharAt(input, pos - 1) == '\\')
					{
						continue;
					}
					if (depth == 0 || spinAlternatives == null)
					{
						throw new SpinParseException("Nested spin error: Illegal nest");
					}
					// Deeper bars are split by the recursive Parse of this alternative.
					if (depth == 1)
					{
						spinAlternatives.AddLast(Parse(Slice(input, start, pos - start)));
						start = pos + 1;
					}
				}
				else if (current == '}')
				{
					if (pos != 0 && CharAt(input, pos - 1) == '\\')
					{
						continue;
					}
					if (depth == 0 || spinAlternatives == null)
					{
						throw new SpinParseException("Nested spin error: Illegal start of nest");
					}
					if (depth == 1)
					{
						spinAlternatives.AddLast(Parse(Slice(input, start, pos - start)));
						// A one-alternative group like "{b}" is unwrapped.
						if (spinAlternatives.Count == 1)
						{
							spinSequence.AddLast(spinAlternatives.First.Value);
						}
						else
						{
							spinSequence.AddLast(spinAlternatives);
						}
						spinAlternatives = null;
						start = pos + 1;
					}
					depth--;
				}
			}
			if (depth != 0)
			{
				throw new SpinParseException("Nested spin error");
			}
			if (start != length)
			{
				spinSequence.AddLast(new SpinLiteral(Slice(input, start, length - start)));
			}
			// Empty input yields an empty literal.
			if (spinSequence.Count == 0)
			{
				return new SpinLiteral("");
			}
			if (spinSequence.Count > 1)
			{
				return spinSequence;
			}
			return spinSequence.First.Value;
		}

		internal static int InputLength(string input)
		{
			return input.Length;
		}

		internal static char CharAt(string input, int index)
		{
			return input[index];
		}

		internal static string Slice(string input, int startIndex, int length)
		{
			return input.Substring(startIndex, length);
		}
	}
}
