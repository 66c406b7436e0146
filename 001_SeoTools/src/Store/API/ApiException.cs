/*
 * Exception that carries an ApiExceptionType; the string constructor maps error codes sent by the
 * server onto that enum.
 */
using System;

namespace SeoTools.Store.API
{
	public class ApiException : Exception
	{
		public ApiExceptionType Type { get; set; }

		public ApiException(ApiExceptionType type, string message = null)
			: base(message)
		{
			Type = type;
		}

		public ApiException(string type, string message = null)
			: base(message)
		{
			ApiExceptionType _type;

			// Matching ignores case, so "activationexpired" gives ActivationExpired, and a null or
			// unrecognised code becomes Unknown instead of throwing.
			if (!Enum.TryParse<ApiExceptionType>(type, true, out _type)) {
				_type = ApiExceptionType.Unknown;
			}

			Type = _type;
		}
	}
}
