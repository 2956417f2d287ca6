/*
 * Receives the events of one HTTP transfer and routes the response body to one target. That target
 * is the raw output sink when one is set, and otherwise a JSON sink fed through a charset decoder
 * or, when the digest flag is set, through a chunk parser. Authentication challenges decide
 * whether a body is processed at all, so bodies of handshake responses are dropped. A state change
 * to 1, Finish or Abort then closes the decoder and JSON sink at most once. The first I/O or
 * decoding error is kept in error and stops further delivery, and cancellation closes the storage
 * that the factory registers through SetStorage.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
namespace AmazonS3Metadata
{
	internal class HttpResponseHandler : DataReceiver, IHttpEvents, ITransferEvents, IDirectoryEvents, IRequestEvents, IFileEvents, IResponseSink, IS3Listener, ISessionEvents, IStatusEvents, IChunkHandler
	{
		public HttpResponseHandler(ConnectionSettings settings) : base()
		{
			this.settings = settings;
			// Verbosity defaults to 0; buffer dumps need 3 or more.
			this.verbosity = ResponseDecoder.ToInt(settings.GetProperty("Verbosity"), 0);
			// Output sink and writer are copied now, so they must be set on the settings before
			// this constructor runs; SetOutputStream can replace the output sink later.
			this.outputStream = settings.GetOutput();
			this.charset = settings.GetCharset();
			this.overrideCharset = settings.IsOverrideCharset();
			this.logModes = BrowserSupport.GetLogModes(settings);
			this.authScheme = this.ParseAuthScheme(settings.GetProperty(""));
			// If reading these properties throws FlattenException both fall back to "", and an
			// empty log file turns LogEvent and LogFailure into no-ops.
			try
			{
				this.sslServerCert = ResponseDecoder.Coalesce(settings.GetProperty("SSLServerCert"), settings.GetProperty("SSLCert"));
				this.logFile = settings.GetProperty("Logfile");
			}
			catch (FlattenException)
			{
				this.sslServerCert = "";
				this.logFile = "";
			}
			this.jsonSink = settings.GetWriter();
			this.logger = settings.GetConnectionPool();
			this.cancellation = settings.GetCancellation();
		}
		public FileSink GetOutputStream()
		{
			FileSink result = this.outputStream;
			return result;
		}
		public void SetOutputStream(FileSink stream)
		{
			this.outputStream = stream;
		}
		public virtual void HandleStatus(int state)
		{
			// Only state 1 finishes the response, and only while the body is being processed.
			bool flag = !this.processBody || state != 1;
			if (!flag)
			{
				this.Finish();
			}
		}
		public void HandleChunk(int direction, long position, int length, byte[] data)
		{
			bool flag = !this.processBody;
			if (!flag)
			{
				// Forwards the whole array, from 0 to data.Length.
				this.ProcessData(direction, position, length, data, 0, data.Length);
			}
		}
		public virtual void ProcessData(int direction, long position, int length, byte[] data, int offset, int count)
		{
			// Bytes are ignored before body processing starts or after finishing, and on
			// cancellation the storage is closed and the bytes dropped. Only direction 1 is
			// delivered: it is logged, then written raw to the output sink, or else handed to the
			// decoder or chunk parser; once error is set, neither target receives more data.
			bool flag = !this.processBody || this.isFinished;
			if (!flag)
			{
				flag = (this.cancellation == null || !this.cancellation.IsCancellationRequested());
				if (!flag)
				{
					this.storage.Close();
				}
				else
				{
					flag = direction != 1;
					if (!flag)
					{
						this.LogBuffer(data, offset, count);
						flag = (this.outputStream == null || this.error != null);
						if (!flag)
						{
							this.WriteToOutput(data, offset, count);
						}
						else
						{
							flag = (this.jsonSink == null || this.error != null);
							if (!flag)
							{
								flag = this.useDigest;
								if (!flag)
								{
									this.DecodeBytes(data, offset, count);
								}
								else
								{
									this.ParseChunk(data, offset, count);
								}
							}
						}
					}
				}
			}
		}
		public void WriteChars(char[] buffer, int offset, int count)
		{
			bool flag = !this.processBody || this.isFinished;
			if (!flag)
			{
				// Characters go to the JSON sink unless the handler has finished or is not
				// processing the body.
				this.jsonSink.Write(buffer, offset, count);
			}
		}
		public virtual void Finish()
		{
			// Finish passes aborted=false to the decoder's End and Abort passes true; both share
			// the once-only guard in Complete.
			this.Complete(false);
		}
		public virtual void Abort()
		{
			this.Complete(true);
		}
		/// <summary>
		/// Left empty: this handler takes no action on this and the other empty events below.
		/// </summary>
		public void OnFileInfo(string name, bool isFolder, long size, string modified)
		{
		}
		public void OnMessage(int code, string message)
		{
		}
		public void DecryptPayload(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			// Validation runs only if accept[0] is still false; a FlattenException from the
			// validator leaves it false.
			bool flag = accept[0];
			if (!flag)
			{
				try
				{
					accept[0] = CertificateValidator.Validate(this.sslServerCert, this.logFile, certificate, false);
				}
				catch (FlattenException)
				{
				}
			}
		}
		public void OnHeader(string header)
		{
		}
		public void OnCode(int code)
		{
		}
		public void OnEntry(string name, string path, bool isFolder, long size, string modified)
		{
		}
		public void LogEvent(int level, string message)
		{
			// Logging is a no-op when no Logfile is configured.
			bool flag = ResponseDecoder.IsNullOrEmpty(this.logFile);
			if (!flag)
			{
				BrowserSupport.LogEvent(this.logFile, level, message);
			}
		}
		public void OnWarning(int code, string message)
		{
		}
		public void OnResource(string name, int code, string description)
		{
		}
		public void OnItem(string name, string path, bool isFolder, long size, string modified, bool isLast)
		{
		}
		public void OnProgress(int percent, string message)
		{
		}
		public void OnStateChanged(int state, string description, string reason)
		{
			// State changes count only while the body is processed.
			bool flag = !this.processBody;
			if (!flag)
			{
				this.HandleStatus(state);
			}
		}
		public void OnDetail(int code, string name, string value, string detail)
		{
		}
		public void OnList(string[] items)
		{
		}
		public void OnBatch(string id, string name, string status, string[] items, bool isLast)
		{
		}
		public void OnBlock(byte[] data, string name, string type, string encoding, string id, string status, bool[] accept)
		{
		}
		public void OnPath(string path)
		{
		}
		public void OnCodeDetail(int code, string name, string value)
		{
			bool flag = !this.processBody;
			if (!flag)
			{
				this.OnCode(code);
			}
		}
		public void OnChunk(int direction, string name, string type, long position, int length, byte[] data, bool[] cancel)
		{
			bool flag = !this.processBody;
			if (!flag)
			{
				this.HandleChunk(direction, position, length, data);
			}
		}
		public virtual void ParseCharset(string header, string value)
		{
			try
			{
				// The charset comes from a Content-Type value unless OverrideCharset is on. The
				// name ends at the first ';' or ' ' after "charset=", whichever is nearer, or at
				// the end of the value, so "text/html; charset=utf-8; q" gives "utf-8". Any
				// exception resets the decoder to null, so DecodeBytes later picks the charset
				// from the data.
				bool flag = ResponseDecoder.EqualsIgnoreCase(header, "Content-Type") && !this.overrideCharset;
				if (flag)
				{
					int num = value.IndexOf("charset=");
					flag = (num >= 0);
					if (flag)
					{
						// Adding 8, the length of "charset=", moves num to the first character of
						// the name.
						num += 8;
						int semicolon = value.IndexOf(';', num);
						int space = value.IndexOf(' ', num);
						string charsetName;
						flag = (semicolon > 0 && (space < 0 || semicolon < space));
						if (flag)
						{
							charsetName = PathMatch.SubstringRange(value, num, semicolon);
						}
						else
						{
							flag = (space > 0);
							if (flag)
							{
								charsetName = PathMatch.SubstringRange(value, num, space);
							}
							else
							{
								charsetName = PathMatch.SubstringFrom(value, num).Trim();
							}
						}
						this.decoder = new CharsetDecoder(charsetName, this);
					}
				}
			}
			catch (Exception)
			{
				this.decoder = null;
			}
		}
		public void OnSecurity(string message, bool[] accept)
		{
		}
		public virtual void OnSession(string id, string user, string host, string path, string status, bool isSecure)
		{
		}
		public void HandleAuthChallenge(string scheme, int statusCode, string challenge)
		{
			// Any status other than 401 turns body processing on. Each 401 counts an attempt:
			// Digest processes the body from the second 401, NTLM and Negotiate from the third,
			// and other schemes at once, so with NTLM the bodies of the first two 401 responses
			// are ignored.
			bool flag = statusCode != 401;
			if (flag)
			{
				this.processBody = true;
			}
			else
			{
				this.authAttempts++;
				flag = (this.authScheme == HttpResponseHandler.AuthScheme.Digest);
				if (flag)
				{
					this.processBody = (this.authAttempts > 1);
				}
				else
				{
					flag = (this.authScheme == HttpResponseHandler.AuthScheme.NTLM || this.authScheme == HttpResponseHandler.AuthScheme.Negotiate);
					if (flag)
					{
						this.processBody = (this.authAttempts > 2);
					}
					else
					{
						this.processBody = true;
					}
				}
			}
		}
		public void LogFailure(int code, string message, string detail)
		{
			bool flag = ResponseDecoder.IsNullOrEmpty(this.logFile);
			if (!flag)
			{
				BrowserSupport.LogFailure(this.settings, this.logModes, this.logFile, code, message, detail);
			}
		}
		public void OnProgressBytes(int direction, long transferred, long total, int percent)
		{
		}
		public void OnRecord(string name, string path, string type, int code, string owner, long size, string modified)
		{
		}
		public void OnAlias(string name, string target, string type, int flags)
		{
		}
		public void OnFileTransfer(string name, string path, string type, string owner, string created, string modified, string tag, bool isFolder)
		{
		}
		public void OnVolume(string name, string path, string type, long size, string created, string modified)
		{
		}
		public void OnNotice(string code, string message, string source, string detail)
		{
		}
		public void OnRange(int start, int end, bool[] cancel)
		{
		}
		public void OnPair(string name, string value)
		{
		}
		public void OnFileRecord(string name, string path, string type, long size, string created, string modified, string owner, string tag, string version, bool isFolder, bool isLatest)
		{
		}
		public void OnDirectory(int index, string name, string path, long size, string created, string modified, string owner)
		{
		}
		public void OnLink(string name, string url)
		{
		}
		public void OnFileTransferDetail(string name, string path, int code, string type, long size, string created, string modified, string owner, string tag, bool isFolder, bool isLatest, int index)
		{
		}
		public void OnCounter(string name, int current, int total)
		{
		}
		public void OnAccess(string user, string permission, string path, bool granted, int code)
		{
		}
		public void OnTag(string name, string value, string path, string type, string owner)
		{
		}
		public void OnDone(string message)
		{
		}
		public void OnBytes(byte[] data)
		{
		}
		public void WriteBytes(byte[] data)
		{
			// Sends the bytes through the charset decoder, which is created from the first bytes
			// if not yet present.
			this.DecodeBytes(data, 0, data.Length);
		}
		public void SetStorage(RequestExecution storage)
		{
			this.storage = storage;
		}
		public void SetUseDigest(bool useDigest)
		{
			// When set, bytes headed for the JSON sink go to ParseChunk instead of DecodeBytes.
			this.useDigest = useDigest;
		}
		protected internal virtual string DecodeText(byte[] data, string defaultCharset, bool[] detected, int[] bomLength)
		{
			// Returns the encoding ResponseDecoder detects from the data when it sets detected[0],
			// otherwise the default charset; bomLength is filled by the detector.
			string text = ResponseDecoder.DetectEncoding(data, detected, bomLength);
			bool flag = detected[0];
			string result;
			if (flag)
			{
				result = text;
			}
			else
			{
				result = defaultCharset;
			}
			return result;
		}
		private int[] DetectCharset(byte[] data, int offset, int count)
		{
			// Creates the decoder and returns {offset, count} for the bytes to decode. With
			// OverrideCharset the configured charset is used and the range is unchanged; otherwise
			// the detected or default charset is used and, when detection succeeded, count is
			// reduced by the detected length.
			bool flag = this.overrideCharset;
			if (flag)
			{
				this.decoder = new CharsetDecoder(this.charset, this);
			}
			else
			{
				bool[] array = new bool[1];
				int[] bomLength = new int[1];
				string text = this.DecodeText(data, this.charset, array, bomLength);
				flag = array[0];
				if (flag)
				{
					count -= bomLength[0];
					offset = bomLength[0];
				}
				this.decoder = new CharsetDecoder(text, this);
			}
			int[] range = new int[2];
			range[0] = offset;
			range[1] = count;
			return range;
		}
		private void WriteToOutput(byte[] data, int offset, int count)
		{
			try
			{
				// An IOException is stored in error instead of thrown, and that stops further
				// writes from ProcessData.
				this.outputStream.Write(data, offset, count);
			}
			catch (IOException exception)
			{
				this.error = exception;
			}
		}
		private void LogBuffer(byte[] data, int offset, int count)
		{
			// Buffers are dumped only at verbosity 3 or higher and only until 2,097,152 bytes (2
			// MiB) have been counted; the check comes before adding, so the last dump may pass
			// that total.
			bool flag = this.loggedBytes >= 2097152;
			if (!flag)
			{
				flag = (this.logger == null || this.verbosity < 3);
				if (!flag)
				{
					this.logger.Log(3, "", "Current buffer data:");
					this.logger.LogData(3, "", data, offset, count);
					this.loggedBytes += data.Length;
				}
			}
		}
		private void Complete(bool aborted)
		{
			// Does nothing once finished or whenever an output sink is set. isFinished is set
			// before closing so a second Finish or Abort returns at once, and each close has its
			// own try so a decoder failure still lets the JSON sink close.
			bool flag = this.isFinished || this.outputStream != null;
			if (!flag)
			{
				this.isFinished = true;
				try
				{
					flag = (this.decoder != null);
					if (flag)
					{
						this.decoder.End(aborted);
					}
				}
				catch (Exception ex)
				{
				}
				try
				{
					flag = (this.jsonSink != null);
					if (flag)
					{
						this.jsonSink.Close();
					}
				}
				catch (Exception ex)
				{
				}
			}
		}
		private void DecodeBytes(byte[] data, int offset, int count)
		{
			int num = count;
			// The decoder is created from the first bytes that arrive, so charset detection sees
			// the start of the body.
			bool flag = this.decoder == null;
			if (flag)
			{
				int[] array = this.DetectCharset(data, offset, num);
				offset = array[0];
				num = array[1];
			}
			try
			{
				this.decoder.Write(data, offset, num);
			}
			catch (Exception exception)
			{
				// Only the first decoding error is kept; later ones are dropped.
				flag = (this.error == null);
				if (flag)
				{
					this.error = exception;
				}
			}
		}
		private void ParseChunk(byte[] data, int offset, int count)
		{
			// The chunk parser is created once, in mode 2, and keeps its data across calls; each
			// call appends the new bytes and then parses.
			bool flag = this.chunkParser == null;
			if (flag)
			{
				this.chunkParser = new ChunkParser(this);
				this.chunkParser.SetMode(2);
			}
			this.chunkParser.Append(data, offset, count);
			this.chunkParser.Parse();
		}
		private HttpResponseHandler.AuthScheme ParseAuthScheme(string scheme)
		{
			// Matches the configured scheme case-insensitively; empty or unrecognized names map to
			// Unknown, which HandleAuthChallenge treats like Basic and None.
			bool flag = ResponseDecoder.IsNullOrEmpty(scheme);
			HttpResponseHandler.AuthScheme result;
			if (flag)
			{
				result = HttpResponseHandler.AuthScheme.Unknown;
			}
			else
			{
				flag = ResponseDecoder.EqualsIgnoreCase(scheme, "None");
				if (flag)
				{
					result = HttpResponseHandler.AuthScheme.None;
				}
				else
				{
					flag = ResponseDecoder.EqualsIgnoreCase(scheme, "Basic");
					if (flag)
					{
						result = HttpResponseHandler.AuthScheme.Basic;
					}
					else
					{
						flag = ResponseDecoder.EqualsIgnoreCase(scheme, "Digest");
						if (flag)
						{
							result = HttpResponseHandler.AuthScheme.Digest;
						}
						else
						{
							flag = ResponseDecoder.EqualsIgnoreCase(scheme, "NTLM");
							if (flag)
							{
								result = HttpResponseHandler.AuthScheme.NTLM;
							}
							else
							{
								flag = ResponseDecoder.EqualsIgnoreCase(scheme, "Negotiate");
								if (flag)
								{
									result = HttpResponseHandler.AuthScheme.Negotiate;
								}
								else
								{
									result = HttpResponseHandler.AuthScheme.Unknown;
								}
							}
						}
					}
				}
			}
			return result;
		}
		private readonly IJsonStreamSink jsonSink;
		private FileSink outputStream;
		private readonly CancellationFlag cancellation;
		private RequestExecution storage;
		private readonly ExecutionLogger logger;
		private readonly int verbosity;
		private string logFile;
		private readonly StringCollection<string> logModes;
		private readonly HttpResponseHandler.AuthScheme authScheme;
		private ChunkParser chunkParser;
		private bool useDigest;
		private readonly string charset;
		private readonly bool overrideCharset;
		private string sslServerCert;
		private CharsetDecoder decoder;
		private readonly ConnectionSettings settings;
		protected internal bool isFinished;
		/// <summary>
		/// First I/O or decoding failure; while it is set, ProcessData delivers nothing.
		/// </summary>
		public System.Exception error;
		private int loggedBytes = 0;
		/// <summary>
		/// Starts true, so responses that never meet an authentication challenge are processed.
		/// </summary>
		private bool processBody = true;
		private int authAttempts = 0;
		internal enum AuthScheme
		{
			None,
			Basic,
			Digest,
			NTLM,
			Negotiate,
			Unknown
		}
	}
}
