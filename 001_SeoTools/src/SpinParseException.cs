using System;

/// <summary>
/// Signals unbalanced braces or a bar outside any braces.
/// </summary>
internal class SpinParseException : Exception
{
	public SpinParseException(string message) : base(message)
	{
	}
}
