/*
 * Fetches XML data from a URI, a local file or literal text and feeds it to a result writer.
 * FetchAndParse picks the path by what the URI resolves to and builds a request carrying the
 * connection's settings and authentication. It then starts a relay whose filter depends on the
 * kind of URI: HeaderCaptureFilter for HTTP(S), EncodingDetector for local files.
 * ResponseLimitSink lets a probe stop after 4096 characters by calling Abort. Errors raised while
 * writing are parked in PendingError and rethrown only after the relay and writer are released.
 */
using System;
using System.IO;

namespace XmlDataProvider {
	internal class UriDataFetcher {
		internal HeaderCaptureFilter HeaderFilter;
		internal IResultWriter ResultWriter;
		/// <summary>
		/// The parsedata input defaults to true, and probeOnly is its negation, so a probe happens
		/// only when parsedata is given as false.
		/// </summary>
		protected internal void FetchAndParse(IExecutionContext context) {
			ProviderConnection connection = (ProviderConnection)context.GetObject("connection");
			string fileLocation = context.GetInput("filelocation");
			string uri = context.GetInput("uri");
			string text = context.GetInput("text");
			bool probeOnly = !StringHelper.ToBool(context.GetInput("parsedata"), true);
			if (StringHelper.IsEmpty(uri) && StringHelper.IsEmpty(text)) {
				throw new ConnectorException("The uri or text attribute must be specified.");
			}
			bool failed = false;
			Completed = false;
			// Literal text needs no request: it is written as is and the writer is closed.
			if (StringHelper.IsEmpty(uri)) {
				WriteData(text);
				CloseWriter();
				return;
			}
			try {
				try {
					ResolveResult kind = UriResolver.Resolve(uri, connection);
					if (kind == ResolveResult.Unresolved) {
						throw new ConnectorException("Could not resolve URI " + uri + ", check that a file exists there");
					}
					if (kind == ResolveResult.LocalFile) {
						uri = StringHelper.CombinePath(fileLocation, StringHelper.ToLocalPath(uri));
						// With parsing off, a local file is read whole and decoded here instead of
						// going through a relay.
						if (!ParseEnabled) {
							byte[] data = StringHelper.ReadAllBytes(context, uri);
							bool[] hasBom = new bool[1];
							int[] bomLength = new int[1];
							string encoding = EncodingDetector.DetectEncoding(data, "utf-8", hasBom, bomLength);
							// Without a BOM, decoding starts at byte 0. With a three-byte UTF-8
							// BOM in a 100-byte file, it decodes 97 bytes from offset 3.
							if (!hasBom[0]) {
								bomLength[0] = 0;
							}
							string content = StringHelper.DecodeBytes(data, bomLength[0], data.Length - bomLength[0], encoding);
							// Any TextFormat other than BASE64, HTML or XML, including the default
							// NONE, leaves the content unchanged. These comparisons are
							// case-sensitive.
							if (TextFormat.Equals("BASE64")) {
								content = StringHelper.EncodeBase64(content);
							} else if (TextFormat.Equals("HTML")) {
								content = StringHelper.EncodeHtml(content);
							} else if (TextFormat.Equals("XML")) {
								content = StringHelper.EncodeXml(content);
							}
							WriteData(content);
							CloseWriter();
							return;
						}
					}
					IRequestParameters parameters = context.CreateParameters();
					StringHelper.CopyParameters(context.GetParameters(), parameters, false);
					parameters.Set("URI", uri);
					ConnectionHelper.ApplyConnectionSettings(parameters, connection);
					DataSourceHelper.ApplyAuthentication(context, parameters, connection);
					ProviderRequest request = new ProviderRequest(context, parameters);
					// An existing ResultWriter takes precedence as the sink, and the limit sink is
					// used only for probes that have no writer.
					if (ResultWriter != null) {
						request.SetSink((ICharSink)ResultWriter);
					} else if (probeOnly) {
						request.SetSink(new ResponseLimitSink(this));
					}
					if (kind == ResolveResult.Http || kind == ResolveResult.Https) {
						HeaderFilter = new HeaderCaptureFilter(request, ResultWriter);
						Relay = ConnectionFactory.Instance().CreateFiltered(request, HeaderFilter);
					} else if (kind == ResolveResult.LocalFile) {
						Relay = ConnectionFactory.Instance().CreateFiltered(request, new EncodingDetector(request));
					} else {
						Relay = ConnectionFactory.Instance().Create(request);
					}
					ResponseSnapshot snapshot = new ResponseSnapshot(request.GetUri(), request.GetMethod());
					Relay.Start(snapshot);
				} catch (Exception ex) {
					failed = true;
					// An exception caused by Abort cancelling the relay is expected, so it is
					// swallowed and not counted as a failure.
					if (aborted) {
						failed = false;
					} else {
						// ProviderException is rethrown as is, and anything else is wrapped in
						// ConnectorException.
						if (ex is ProviderException) {
							throw;
						}
						throw new ConnectorException(ex);
					}
				}
			} finally {
				// Runs on every exit from the try, including the early return for unparsed local
				// files. A parked write error is thrown only if no other exception is already
				// propagating.
				ReleaseRelay();
				CloseWriter();
				if (!failed && PendingError != null) {
					throw PendingError;
				}
			}
		}
		/// <summary>
		/// Sets aborted before cancelling, so the exception the cancellation raises in
		/// FetchAndParse is treated as expected. The flag also makes repeat calls do nothing, and
		/// any error during the abort is dropped.
		/// </summary>
		public void Abort() {
			if (!aborted) {
				try {
					aborted = true;
					CloseWriter();
					if (Relay != null) {
						Relay.Cancel();
					}
				} catch (Exception) {
				}
			}
		}
		/// <summary>
		/// A ProviderException from the writer is stored rather than thrown, and a later one
		/// replaces an earlier one. Other exceptions propagate.
		/// </summary>
		public void WriteData(string data) {
			try {
				if (ResultWriter != null) {
					ResultWriter.Write(data);
				}
			} catch (ProviderException ex) {
				PendingError = ex;
			}
		}
		/// <summary>
		/// Keeps only the first parked error, and wraps non-provider exceptions before storing
		/// them.
		/// </summary>
		public void CloseWriter() {
			try {
				if (ResultWriter != null) {
					ResultWriter.Close();
				}
			} catch (ProviderException ex) {
				if (PendingError == null) {
					PendingError = ex;
				}
			} catch (Exception ex) {
				if (PendingError == null) {
					PendingError = new ConnectorException(ex);
				}
			}
		}
		private void ReleaseRelay() {
			if (Relay != null) {
				Relay.Release();
			}
		}
		protected internal ResponseRelay Relay = null;
		protected internal ProviderException PendingError = null;
		private bool aborted = false;
		protected internal bool ParseEnabled = true;
		protected internal bool Completed = false;
		protected internal string TextFormat = "NONE";
		public static string ProviderPrefix = "pxml";
		public static string PathDelimiter = "/";
	}
	internal sealed class EncodingDetector : ResponseFilterBase {
		public EncodingDetector(ProviderRequest request) : base(request) {
		}
		/// <summary>
		/// A BOM wins. Otherwise the encoding declared in the XML header is used, and a
		/// ProviderException from reading it falls back to defaultEncoding. hasBom and bomLength
		/// are one-element arrays filled in as extra results.
		/// </summary>
		public static string DetectEncoding(byte[] data, string defaultEncoding, bool[] hasBom, int[] bomLength) {
			string bomEncoding = StringHelper.DetectBom(data, hasBom, bomLength);
			string encoding;
			if (hasBom[0]) {
				encoding = bomEncoding;
			} else {
				try {
					encoding = ReadDeclaredEncoding(data, defaultEncoding);
				} catch (ProviderException) {
					encoding = defaultEncoding;
				}
			}
			return encoding;
		}
		/// <summary>
		/// Decodes at most the first 100 bytes as UTF-8 and reads the quoted value after encoding=
		/// when it lies before ?&gt;. For &lt;?xml version="1.0" encoding="utf-16"?&gt;, encoding=
		/// is at 20 and the quote at 29; the value starts at 30 and the closing quote is at 36,
		/// giving utf-16.
		/// </summary>
		private static string ReadDeclaredEncoding(byte[] data, string defaultEncoding) {
			string result;
			try {
				string encoding = defaultEncoding;
				int length = Math.Min(data.Length, 100);
				string header = StringHelper.DecodeBytes(data, 0, length, "utf-8");
				if (header.StartsWith("<?xml")) {
					int attribute = header.IndexOf("encoding=");
					int end = header.IndexOf("?>");
					// If encoding= is missing, attribute is -1 and still passes this test. The
					// character then read at index 8 is r in <?xml version=, so the quote check
					// keeps the default.
					if (attribute < end) {
						int start = attribute + 10;
						char quote = header[attribute + 9];
						int close = header.IndexOf(quote, start);
						if ((quote == '\'' || quote == '"') && close != -1 && close < end) {
							encoding = PathComparer.Slice(header, start, close);
						}
					}
				}
				result = encoding;
			} catch (Exception ex) {
				throw new ProviderException("getXMLData", ex.Message, ex);
			}
			return result;
		}
		/// <summary>
		/// Gives the base filter the same BOM and declaration logic for local-file responses.
		/// </summary>
		protected internal override string ParseEncoding(byte[] data, string defaultEncoding, bool[] hasBom, int[] bomLength) {
			string encoding = DetectEncoding(data, defaultEncoding, hasBom, bomLength);
			return encoding;
		}
	}
	internal sealed class HeaderCaptureFilter : ResponseFilterBase {
		public HeaderCaptureFilter(ProviderRequest request, IResultWriter writer) : base(request) {
			resultWriter = writer;
		}
		/// <summary>
		/// Every header still reaches the base filter. The local map stores names in lower case and
		/// joins repeats with commas, so X-Test a followed by X-Test b gives a,b. Set-Cookie values
		/// are not kept in the map.
		/// </summary>
		public override void SetHeader(string name, string value) {
			base.SetHeader(name, value);
			if (!StringHelper.EqualsIgnoreCase(name, "Set-Cookie")) {
				if (headers.ContainsKey(name.ToLower())) {
					value = headers.Get(name.ToLower()) + "," + value;
				}
				headers.Put(name.ToLower(), value);
			}
			// This name comparison ignores case, like the header map keys.
			if (resultWriter != null && !contentTypeHandled && name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) {
				resultWriter.SetContentType(value);
			}
		}
		/// <summary>
		/// Returns the live map, not a copy.
		/// </summary>
		public CountingMap<string, string> GetHeaders() {
			CountingMap<string, string> result = headers;
			return result;
		}
		private readonly IResultWriter resultWriter;
		private bool contentTypeHandled;
		private readonly CountingMap<string, string> headers = new CountingMap<string, string>();
	}
	/// <summary>
	/// Counts the characters written to it and calls Abort on the fetcher once the total reaches
	/// 4096. For writes of 3000 and then 1500 characters, the budget goes to 1096 and then to -404,
	/// so the second write aborts. Later writes call Abort again, which does nothing after the
	/// first time.
	/// </summary>
	internal sealed class ResponseLimitSink : ICharSink {
		private UriDataFetcher fetcher;
		private bool stopped = false;
		private int remaining = 4096;
		internal ResponseLimitSink(UriDataFetcher owner) {
			fetcher = owner;
		}
		public void WriteChars(char[] buffer) {
			if (!stopped) {
				remaining -= buffer.Length;
				if (remaining <= 0) {
					fetcher.Abort();
				}
			}
		}
		public void WriteCharRange(char[] buffer, int offset, int count) {
			if (!stopped) {
				remaining -= count;
				if (remaining <= 0) {
					fetcher.Abort();
				}
			}
		}
		/// <summary>
		/// Restores the full 4096-character budget.
		/// </summary>
		public void Reset() {
			stopped = false;
			remaining = 4096;
		}
		public void Flush() {
		}
	}
}
