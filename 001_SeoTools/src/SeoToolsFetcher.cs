using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ExcelDna.Integration;
using Newtonsoft.Json.Linq;
using SeoTools.Networking;
using SeoTools.Utils;
using LiteDB;

namespace SeoTools
{
	public static class SeoToolsFetcher
	{

		/// <summary>
		/// Throttle file downloads to at most five concurrent downloads
		/// </summary>
		private static readonly SemaphoreSlim FileDownloadThrottle = new SemaphoreSlim(5);

		/// <summary>
		/// Locate the target filename in the Content-Dispositon header if it is there
		/// </summary>
		private static readonly Regex ContentDispositionFilenameRegex = new Regex("filename=\"(.*?)\"",RegexOptions.IgnoreCase|RegexOptions.Compiled);

		/// <summary>
		/// Get any .ext value on the end of a url
		/// </summary>
		private static readonly Regex UrlGetFileTypeRegex = new Regex("^(.*)(\\..*?)(\\?.*?)$", RegexOptions.Compiled);

		/// <summary>
		/// Holds one response. The parsed views are built on first access, cached and guarded by a
		/// lock on the instance. They are marked BsonIgnore, so only the body, metadata and headers
		/// go to LiteDB.
		/// </summary>
		public class FetchResult
		{
			[BsonIgnore]
			private JToken _JDocument;

			[BsonIgnore]
			private CsQuery.CQ _CsQuery;

			[BsonIgnore]
			private HtmlAgilityPack.HtmlDocument _HtmlDocument;

			private string _body;

			public string Url { get; set; }

			public string Body
			{
				get => _body;
				// Assigning a new body drops every cached parse under the same lock the getters
				// use, so no view can outlive the text it was built from.
				set { lock (this) { _body = value; _JDocument = null; _CsQuery = null; _HtmlDocument = null; } }
			}

			[BsonIgnore]
			public System.Text.Encoding Encoding { get; set; }

			/// <summary>
			/// Stores the encoding as an integer code page for persistence, because the Encoding
			/// object itself is BsonIgnore; setting it rebuilds Encoding from that number.
			/// </summary>
			public int EncodingCodePage { get => Encoding.CodePage; set { Encoding = System.Text.Encoding.GetEncoding(value); } }

			public WebHeaderCollection Headers { get; set; }

			[BsonIgnore]
			public JToken JDocument
			{
				get
				{
					lock (this)
					{
						if (Body == null) { return null; }
						// Parses only once; later calls return the cached token until Body is
						// reassigned.
						return _JDocument ?? (_JDocument = JToken.Parse(Body));
					}
				}
			}

			[BsonIgnore]
			public CsQuery.CQ CsQuery
			{
				get
				{
					lock (this)
					{
						if (Body == null) { return null; }
						if (_CsQuery != null) { return _CsQuery; }

						byte[] bytes = null;
						var enc = Encoding ?? System.Text.Encoding.UTF8;

						try
						{
							//perf tests faster to use a Stream, but it needs some memory filled first 
							bytes = SeoToolsBufferManager.Instance.TakeBuffer(enc.GetByteCount(Body));
							var byteCount = enc.GetBytes(Body, 0, Body.Length, bytes, 0);

							using (var memoryStream = new MemoryStream(bytes, 0, byteCount))
							{
								_CsQuery = global::CsQuery.CQ.Create(memoryStream, enc);
							}
						}
						finally
						{
							SeoToolsBufferManager.Instance.ReturnBuffer(bytes);
							bytes = null;
						}

						return _CsQuery;
					}
				}
			}

			[BsonIgnore]
			public HtmlAgilityPack.HtmlDocument HtmlDocument
			{
				get
				{
					lock (this)
					{
						if (Body == null) { return null; }
						if (_HtmlDocument != null) { return _HtmlDocument; }

						byte[] bytes = null;
						var byteCount = 0;
						var enc = Encoding ?? System.Text.Encoding.UTF8;
						//perf tests faster to use a Stream, but it needs some memory filled first 
						try
						{
							// The body is re-encoded with the response encoding, or UTF-8 when
							// none is known, so the parser reads the same bytes the text came
							// from.
							bytes = SeoToolsBufferManager.Instance.TakeBuffer(enc.GetByteCount(Body));
							byteCount = enc.GetBytes(Body, 0, Body.Length, bytes, 0);
							using (var memoryStream = new MemoryStream(bytes, 0, byteCount))
							{
								// The first try lets HtmlAgilityPack detect the encoding from the
								// document's own declaration.
								_HtmlDocument = new HtmlAgilityPack.HtmlDocument {OptionReadEncoding = true};
								_HtmlDocument.Load(memoryStream, enc, true);
							}
						}
						catch (ArgumentException) //happens if cant create a HTML Document with the given encoding
						{
							using (var memoryStream = new MemoryStream(bytes, 0, byteCount))
							{
								// The retry reuses the already filled buffer but forces the given
								// encoding, skipping the detection that raised the
								// ArgumentException.
								_HtmlDocument = new HtmlAgilityPack.HtmlDocument {OptionReadEncoding = false};
								_HtmlDocument.Load(memoryStream, enc, false);
							}
						}
						finally
						{
							SeoToolsBufferManager.Instance.ReturnBuffer(bytes);
							bytes = null;
						}

						return _HtmlDocument;
					}
				}
			}

			public DateTime Fetched { get; set; }

			public long ResponseTime { get; set; }

			public string ResponseStatus { get; set; }

			public MemoryStream ResponseStream { get; set; }
		}

		public static async Task<FetchResult> FetchAsync(string url, CancellationToken ct, bool includeResponseStream = false,bool hideStatusBar=false)
		{
			return await FetchAsync(url, cache: null, settings: null, contract: null, ct:ct, includeResponseStream:  includeResponseStream,hideStatusBar:hideStatusBar).ConfigureAwait(continueOnCapturedContext: false);
		}

		public static async Task<FetchResult> FetchAsync(string url, bool? cache, HttpSettings settings, SeoToolsNannyAsync.Contract contract, CancellationToken ct, bool includeResponseStream=false,bool hideStatusBar=false)
		{
			// A null settings object falls back to the global HTTP settings, and any request body
			// turns the request into a POST for the cache.
			settings = settings ?? SeoToolsSettings.Instance.GlobalHttpSettings;
			var usePost = !string.IsNullOrEmpty(settings.RequestBody);

			// An explicit cache argument overrides settings.Cache; passing null defers to the
			// settings.
			if (cache ?? settings.Cache)
			{
				var cacheKey = SeoToolsCacheKeyBuilder.Build(url,settings);
				
				return await SeoToolsCache.Instance.GetCachedUrl(
					key: cacheKey,
					hasRequestBody: usePost,
					valueFactory: () => { return _FetchAsync(url, settings, contract, ct, includeResponseStream); },
					cacheRecordPredicate: r => { return r.Result.ResponseStatus.StartsWith("200"); }, hideStatusBar: hideStatusBar, ct: ct
				).ConfigureAwait(continueOnCapturedContext: false);
			}

			// The status-bar switch is read from the global settings, not from the settings passed
			// in, so a per-call settings object cannot turn tracking on or off.
			if (hideStatusBar || !SeoToolsSettings.Instance.GlobalHttpSettings.ShowStatusbar)
			{
				return await _FetchAsync(url, settings, contract, ct, includeResponseStream);
			}
			else
			{
				return await UrlProcessingMonitorExtensions.RunTaskAndEnqueueKey<FetchResult>(() => { return _FetchAsync(url, settings, contract, ct, includeResponseStream); }, url, !string.IsNullOrEmpty(settings.RequestBody), ct, hideStatusBar);
			}
		}

		public static async Task<FetchResult> _FetchAsync(string url, HttpSettings settings, SeoToolsNannyAsync.Contract contract, CancellationToken ct, bool includeResponseStream=false)
		{
			FetchResult result = null;

				if (url.StartsWith("file:///", StringComparison.InvariantCultureIgnoreCase))
				{
					result = await _FetchFileAsync(url, settings, ct);
				}
				else
				{
					//if the caller hasnt chosen to batch up requests, then batch them all up here
					if (contract == null && settings.IntervalBetweenRequestsRandomFrom + settings.IntervalBetweenRequestsRandomTo > 0)
					{
						// Requests that share this key are paced together. With the Url option
						// each exact URL is its own key; any other option derives the key from the
						// URL by that option's name.
						var pacingKey = settings.IntervalBetweenRequestsIfSame == HttpSettings.IntervalBetweenRequestsIfSameOptions.Url ? url : url.UrlProperty(settings.IntervalBetweenRequestsIfSame.ToString(), null, null, "?");

						// Pacing applies only when the random interval range adds up to more than
						// zero and the caller passed no contract of its own.
						contract = SeoToolsNannyAsync.Instance.InitContract(pacingKey, settings.IntervalBetweenRequestsRandomFrom, settings.IntervalBetweenRequestsRandomTo);
					}

					if (contract != null)
					{
						// The contract receives its own token for the HTTP call, while ct is
						// passed to Babysit alongside it.
						result = await contract.Babysit((token) => { return _FetchHttpAsync(url, settings, token, includeResponseStream); }, ct).ConfigureAwait(false);
					}
					else
					{
						result = await _FetchHttpAsync(url, settings, ct, includeResponseStream).ConfigureAwait(false);
					}
				}

			return result;
		}

		/// <summary>
		/// Asynchronously download a file from a url - returning a file:/// uri to it
		/// </summary>
		/// <param name="url">The url of the file you wish to download</param>
		/// <param name="downloadDirectory">Directory in which to store the download</param>
		/// <param name="fileName">Filename to use to save the download, leave empy or blank to auto detect</param>
		/// <returns>a file:/// url with the correct relative path to the file</returns>
		public static async Task<string> DownloadFileAsync(string url,string downloadDirectory, string fileName,CancellationToken ct)
		{
			var throttleAcquired = false;
			try
			{
				var noFileNameSupplied = false;
				if (string.IsNullOrWhiteSpace(fileName))
				{
					// A random GUID name keeps parallel unnamed downloads from writing to the same
					// temporary file before they are renamed.
					fileName = $"{Guid.NewGuid():N}.tmp"; //To be renamed later when we get it's likely proper name
					noFileNameSupplied = true;
				}

				//Merely used to limit the number of concurrent downloads
				await FileDownloadThrottle.WaitAsync(ct);
				// The flag makes sure the finally block releases a slot only if WaitAsync actually
				// took one, for example not when ct is cancelled while waiting.
				throttleAcquired = true;

				// Trimming trailing backslashes lets downloadDirectory end with or without a
				// backslash: "C:\d\" plus "x.csv" gives "C:\d\x.csv".
				var localPath = downloadDirectory.TrimEnd('\\') + "\\" + fileName;

				// An existing file is deleted only when the caller chose the name; temporary GUID
				// names are treated as new.
				if (!noFileNameSupplied && File.Exists(localPath))
				{
					File.Delete(localPath);
				}

				var settings = SeoToolsSettings.Instance.GlobalHttpSettings;
				using var wc = HttpUtils.GetWebClient(settings);
				// Cancelling ct aborts the WebClient transfer.
				using var cancelRegistration = ct.Register(wc.CancelAsync);

				var downloadTask = wc.DownloadFileTaskAsync(url, localPath);
				await downloadTask;

				if (noFileNameSupplied)
				{
					string sensibleFileName = null;
					//Try to get the name from the "Content-Disposition" header
					var contentDisposition = wc.ResponseHeaders["Content-Disposition"];
					if (contentDisposition != null)
					{
						var matches = ContentDispositionFilenameRegex.Matches(contentDisposition);
						if (matches.Count > 0)
						{
							// Characters that are not allowed in file names become underscores:
							// filename="a:b.csv" gives "a_b.csv". A name made only of dots and
							// spaces is discarded.
							sensibleFileName = string.Join("_", matches[ 0 ].Groups[ 1 ].Value.Split(Path.GetInvalidFileNameChars()));
							if (sensibleFileName.Trim().Trim('.').Length == 0)
							{
								sensibleFileName = null;
							}
						}
					}

					//Try to get the name from the url
					if (string.IsNullOrEmpty(sensibleFileName))
					{
						sensibleFileName = ParseUrlForFileNameCleaned(url);
					}

					//Give up, we don't have any useful leads to its filename
					if (string.IsNullOrEmpty(sensibleFileName))
					{
						File.Delete(localPath);
						throw new ArgumentNullException(nameof(fileName), "Unable to derive a filename - you must supply one in the function arguments");
					}

					var sensibleLocalPath = downloadDirectory.TrimEnd('\\') + "\\" + sensibleFileName;

					//Remove the file with the correct name if it already exists
					if (File.Exists(sensibleLocalPath))
					{
						File.Delete(sensibleLocalPath);
					}

					//Rename our temporary file download to have the correct filename
					File.Move(localPath, sensibleLocalPath);
					localPath = sensibleLocalPath;
				}

				return (downloadTask.IsCanceled || downloadTask.IsFaulted)
					? null
					: ("file://" + "/" + localPath).Replace("\\", "/");
				//convert to an absolute uri from a physical file
			}
			finally
			{
				if (throttleAcquired)
				{
					FileDownloadThrottle.Release();
				}
			}
		}

		/// <summary>
		/// Returns an empty string when the last path segment has no dot, which DownloadFileAsync
		/// treats as no usable name.
		/// </summary>
		private static string ParseUrlForFileNameCleaned(string url)
		{
			var urlPart = url.Split('/').Last(); //Last part of the url
			urlPart = ParseGetUrlForFileTypeAndUpdate(urlPart);
			if (!urlPart.Contains(".")) { return ""; }//Has it got a file type? if not, then bail
			// Invalid characters, including "?" from a moved query string, become underscores.
			return string.Join("_", urlPart.Split(Path.GetInvalidFileNameChars())); //Only defense i know
		}

		/// <summary>
		/// Moves a trailing query string in front of the extension so the name still ends in its
		/// file type: "report.pdf?id=3" becomes "report?id=3.pdf". A segment with no "?" does not
		/// match and is returned unchanged.
		/// </summary>
		private static string ParseGetUrlForFileTypeAndUpdate(string urlLastPart)
		{
			//if there are url arguments then put them at the end of the part 
			return UrlGetFileTypeRegex.Replace(urlLastPart, "$1$3$2");
		}

		private static async Task<FetchResult> _FetchHttpAsync(string url, HttpSettings settings, CancellationToken ct, bool includeResponseStream = false)
		{
			var watch = new Stopwatch();
			watch.Start();

			var fetchResult = await HttpDownloader.GetPage(url, settings, ct, includeResponseStream).ConfigureAwait(continueOnCapturedContext: false);

			watch.Stop();

			// ResponseTime covers only the HttpDownloader call, in milliseconds, and Fetched is
			// local time.
			return new FetchResult
			{
				Body = fetchResult.Content,
				Url = url,
				Fetched = DateTime.Now,
				ResponseTime = watch.ElapsedMilliseconds,
				ResponseStatus = fetchResult.ResponseStatus,
				Encoding = fetchResult.ResponseEncoding,
				Headers = fetchResult.ResponseHeaders,
				ResponseStream = fetchResult.ResponseStream
			};
		}

		private static async Task<FetchResult> _FetchFileAsync(string path, HttpSettings settings, CancellationToken ct)
		{
			var watch = new Stopwatch();
			watch.Start();

			Encoding encoding = null;
			if (!string.IsNullOrEmpty(settings.ResponseEncoding))
			{
				// A configured response encoding that cannot be resolved falls back to UTF-8, as
				// does no setting at all.
				encoding = EncodingUtils.TryGetEncoding(settings.ResponseEncoding, Encoding.UTF8);
			}

			encoding = encoding ?? Encoding.UTF8;

			path = path.Substring(8).Replace("+", " ").Replace("%20", " ");

			string content;
			using (var fileStream = File.OpenRead(ExcelUtils.ResolvePath(path)))
			using (var streamReader = new StreamReader(fileStream, encoding))
			{
				content = await streamReader.ReadToEndAsync();
			}

			watch.Stop();

			// Successfully read files always report "200 OK" with empty headers, so they look like
			// HTTP successes to callers and to the cache check.
			return new FetchResult
			{
				Body = content,
				Url = path,
				Fetched = DateTime.Now,
				ResponseTime = watch.ElapsedMilliseconds,
				Encoding = encoding,
				Headers = new WebHeaderCollection(),
				ResponseStatus = "200 OK"
			};
		}
	}
}
