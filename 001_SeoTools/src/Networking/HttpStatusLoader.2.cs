using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SeoTools.Utils;

namespace SeoTools.Networking
{
	public static class HttpStatusLoader
	{
		private class UriResult
		{
			public Uri Uri
			{
				get;
				set;
			}
		}

		private class MessageResult
		{
			public string Message
			{
				get;
				set;
			}
		}

		public static async Task<string> GetHttpStatus(string url, HttpSettings settings, string method, CancellationToken ct, string part = "all")
		{
			Uri uri = new Uri(url);
			HttpWebRequest request = HttpUtils.GetHttpWebRequest(uri, settings);
			request.Method = method;
			// Automatic redirects are turned off so the first response's own status and redirect
			// target are reported, not those of the final page.
			request.AllowAutoRedirect = false;
			using (HttpLoaderResult result = await HttpLoader.Load(request, settings, ct))
			{
				return result.Match<string>(delegate(HttpWebResponse response)
				{
					string status = String.Format(Module1.adg<string>(4076857337u), (int)response.StatusCode, response.StatusDescription);
					string location = response.GetResponseHeader(Module1.adg<string>(1430817711u));
					string lowerPart = part.ToLower();
					if (lowerPart == Module1.adg<string>(781089361u))
					{
						return String.Format(Module1.ade<string>(3588380461u), (int)response.StatusCode);
					}
					if (lowerPart == Module1.adc<string>(2558711630u))
					{
						return response.StatusDescription ?? "";
					}
					if (lowerPart == Module1.adc<string>(3068596986u))
					{
						// A redirect target equal to the requested address comes back as an empty
						// string.
						if (location != uri.OriginalString)
						{
							return location;
						}
						return string.Empty;
					}
					if (lowerPart == Module1.adg<string>(1970385354u))
					{
						status = status + Module1.adg<string>(3790320454u) + location;
						return status;
					}
					throw new Exception(Module1.adf<string>(2031987241u) + part + Module1.adf<string>(1561648113u));
				}, delegate(WebException exc)
				{
					HttpWebResponse httpWebResponse = exc.Response as HttpWebResponse;
					// With no HTTP response there is no status to report, so only the exception
					// message is returned.
					if (httpWebResponse == null)
					{
						return exc.Message;
					}
					if (part.ToLower() == Module1.adg<string>(781089361u))
					{
						return String.Format(Module1.ade<string>(3588380461u), (int)httpWebResponse.StatusCode);
					}
					if (part.ToLower() == Module1.adg<string>(3149241977u))
					{
						return httpWebResponse.StatusDescription ?? "";
					}
					return String.Format(Module1.ade<string>(3972736940u), (int)httpWebResponse.StatusCode, httpWebResponse.StatusDescription);
				});
			}
		}

		public static async Task<List<string>> GetHttpStatusFinalLocation(string url, HttpSettings settings, CancellationToken ct)
		{
			UriResult current = new UriResult
			{
				Uri = new Uri(url)
			};
			List<string> redirections = new List<string>();
			MessageResult error = null;
			// Each pass requests one address and returns either the next address to follow or a
			// message that ends the chain; the message itself is not added to the returned list.
			do
			{
				ct.ThrowIfCancellationRequested();
				HttpWebRequest request = HttpUtils.GetHttpWebRequest(current.Uri, settings);
				request.Method = Module1.adh<string>(3879286286u);
				request.AllowAutoRedirect = false;
				using (HttpLoaderResult result = await HttpLoader.Load(request, settings, ct))
				{
					// The current address is copied to a local before current is replaced below.
					Uri uri = current.Uri;
					Either<UriResult, MessageResult> either = result.Match<Either<UriResult, MessageResult>>(
						response => GetAfterResponse(uri, response, settings, redirections),
						exc => GetHttpStatusError(uri, exc));
					current = either.Match<UriResult>((UriResult a) => a, (MessageResult a) => null);
					error = either.Match<MessageResult>((UriResult a) => null, (MessageResult a) => a);
				}
			}
			while (error == null);
			return redirections;
		}

		private static Either<UriResult, MessageResult> GetAfterResponse(Uri uri, HttpWebResponse response, HttpSettings settings, IList<string> redirections)
		{
			// The current address is recorded before the target is resolved, so the loop check
			// below also counts it.
			redirections.Add(uri.OriginalString);
			string responseHeader = response.GetResponseHeader(Module1.adh<string>(3251395245u));
			if (!string.IsNullOrEmpty(responseHeader) && responseHeader != uri.OriginalString)
			{
				try
				{
					uri = GetUrlFromLocation(responseHeader, uri);
				}
				catch (ArgumentException ex) when (ex.ParamName == Module1.adg<string>(3595451789u))
				{
					return new MessageResult
					{
						Message = Module1.adg<string>(2148949033u) + responseHeader
					};
				}

				// Two earlier visits, or one visit that is not the latest entry, mean a loop. A
				// single self-redirect is allowed once, and its next pass then counts two visits
				// and stops.
				int num = redirections.Count(redirection => redirection == uri.OriginalString);
				if (num > 1)
				{
					return new MessageResult
					{
						Message = Module1.adg<string>(1803752930u) + uri.OriginalString
					};
				}
				if (num == 1 && redirections[redirections.Count - 1] != uri.OriginalString)
				{
					return new MessageResult
					{
						Message = Module1.adg<string>(1803752930u) + uri.OriginalString
					};
				}
				return new UriResult
				{
					Uri = uri
				};
			}

			// Without a redirect header the body is checked for a meta refresh, and its target or
			// the current address ends the chain.
			string refresh = GetMetaRefresh(HttpUtils.ProcessContent(response, Encoding.GetEncoding(settings.ResponseEncoding), settings.ThrowIfMimeTypeNotSupported, out Encoding encoding, settings.RequestContentType));
			return new MessageResult
			{
				Message = refresh ?? uri.OriginalString
			};
		}

		private static MessageResult GetHttpStatusError(Uri uri, WebException exc)
		{
			WebResponse response = exc.Response;
			if (response != null)
			{
				HttpWebResponse httpWebResponse = (HttpWebResponse)response;
				return new MessageResult
				{
					Message = String.Format(Module1.ade<string>(4023407519u), (int)httpWebResponse.StatusCode, httpWebResponse.StatusDescription, uri.OriginalString)
				};
			}
			return new MessageResult
			{
				Message = exc.Message
			};
		}

		private static Uri GetUrlFromLocation(string location, Uri uri)
		{
			Uri result;
			// An absolute target is used as is; otherwise it is resolved against the current
			// address.
			if (!Uri.TryCreate(location, UriKind.Absolute, out result))
			{
				if (!Uri.TryCreate(uri, location, out result))
				{
					throw new ArgumentException(Module1.adg<string>(2646759196u), Module1.adh<string>(2886031911u));
				}
			}
			return result;
		}

		private static string GetMetaRefresh(string content)
		{
			Match match = Regex.Match(content, Module1.adh<string>(3451350427u), RegexOptions.IgnoreCase);
			if (match.Success)
			{
				Match match2 = Regex.Match(match.Groups[0].Value, Module1.adh<string>(1965773826u), RegexOptions.IgnoreCase);
				if (match2.Success)
				{
					return match2.Groups[1].Value;
				}
			}
			return null;
		}
	}
}
