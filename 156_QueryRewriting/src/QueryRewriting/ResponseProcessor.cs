/*
 * Reads an HTTP error response body as JSON or XML, chosen from the content type, and collects an
 * error code and message text from paths supplied by a TestContext. CreateResponseError parses the
 * body and builds a LogException, carrying the collected message and code, only when a configured
 * entry matches. MapHttpError handles a few status codes without reading any body. A builder set
 * through SetPendingError is used for the next exception and then dropped. The message, errorCode
 * and SeenMessages persist between parses, so repeated calls add to the same text.
 */
namespace QueryRewriting
{
    using System;
	using EvdeFen.Sql;

	internal class ResponseProcessor {
		/// <summary>
		/// Paths whose values become the bracketed error code; the last one that yields a code sets
		/// errorCode.
		/// </summary>
		protected internal ColumnList<string> UrlHosts;
		/// <summary>
		/// Paths whose values are appended to the message text.
		/// </summary>
		protected internal ColumnList<string> DomainNames;
		/// <summary>
		/// Entries tested in order; the first one whose A(value) is true becomes the match.
		/// </summary>
		protected internal ColumnList<ConnectionSpec> Entries;
		private string charset;
		private XmlNavigator xml;
		private JsonNavigator json;
		private string errorCode;
		private TextBuilder message;
		private ErrorRecord.ErrorRecordBuilder pendingError;
		/// <summary>
		/// Keeps the same text from being appended twice, across every parse done by this instance.
		/// </summary>
		internal ColumnList<string> SeenMessages;
		private bool joinAllText;
		public ResponseProcessor (string contentType, TestContext context) {
			this.charset = "utf-8";
			this.xml = null;
			this.json = null;
			this.errorCode = null;
			this.message = new TextBuilder();
			this.pendingError = null;
			this.SeenMessages = new ColumnList<string>();
			this.joinAllText = false;
			// The charset defaults to utf-8. A part starting with "charset" for which
			// StringUtil2.Ue with "=" returns two elements replaces it with the second element,
			// and the last such part wins.
			if (!StringUtil2.CZ(contentType))
			{
				string[] parts = StringUtil2.Ue(contentType, true, ";");
				string foundCharset = null;
				for (int index = 0; index < parts.Length; index = index + 1)
				{
					if (parts[index].StartsWith("charset"))
					{
						string[] pair = StringUtil2.Ue(parts[index], true, "=");
						if (pair.Length == 2)
						{
							foundCharset = pair[1];
						}
					}
				}
				if (!StringUtil2.CZ(foundCharset))
				{
					this.charset = foundCharset;
				}
				contentType = StringUtil2.Ct(contentType);
				// JSON is tested first, so a content type mentioning both json and xml is parsed
				// as JSON. One mentioning neither leaves both navigators null, and every parse
				// then returns null.
				if (contentType.IndexOf("json") > -1)
				{
					this.json = new JsonNavigator();
					this.json.b(true);
					this.json.bT("CacheContent=False");
					this.json.bT("Charset=" + this.charset);
				}
				else if (contentType.IndexOf("xml") > -1)
				{
					this.xml = new XmlNavigator();
					this.xml.D(true);
					this.xml.MI("CacheContent=False");
					this.xml.MI("Charset=" + this.charset);
				}
			}
			this.LoadErrorPaths(context);
		}
		
		public void SetPendingError(ErrorRecord.ErrorRecordBuilder builder) {
			this.pendingError = builder;
		}
		
		public string GetErrorMessage() {
			return this.message.ToString();
		}
		
		private ErrorRecord.ErrorRecordBuilder TakeErrorBuilder() {
			ErrorRecord.ErrorRecordBuilder builder;
			if (this.pendingError != null)
			{
				builder = this.pendingError;
				this.pendingError = null;
				return builder;
			}
			return new ErrorRecord.ErrorRecordBuilder().WithSource(ErrorCode.None);
		}
		
		/// <summary>
		/// Returns null when no configured entry matched, even if message text was collected. The
		/// errorCode is passed through StringUtil2.uX with "" before it becomes the exception.code
		/// property.
		/// </summary>
		public LogException CreateResponseError(byte[] buffer, int offset, int length) {
			ConnectionSpec match = this.ParseResponse(buffer, offset, length);
			if (match == null)
			{
				return null;
			}
			string code = StringUtil2.uX(this.errorCode, "");
			LogException error = ExceptionConverter.CreateDriverException(this.TakeErrorBuilder().WithMessage(this.message.ToString()).WithProperty("exception.code", code).BuildRecord());
			ExceptionConverter.AttachHandler(error, match);
			return error;
		}
		
		/// <summary>
		/// Any failure while decoding or loading the body is caught and reported as null, the same
		/// result as no match.
		/// </summary>
		public ConnectionSpec ParseResponse(byte[] buffer, int offset, int length) {
			try
			{
				string content = StringUtil2.Yu(buffer, offset, length, this.charset);
				if (this.json != null)
				{
					this.json.c(content);
				}
				else
				{
					if (this.xml == null)
					{
						return null;
					}
					this.xml.Mb(content);
				}
				return this.ParseDocument();
			}
			catch (Exception)
			{
				return null;
			}
		}
		
		private LogException CreateHttpError(int statusCode, string text, Exception cause) {
			LogException error = ExceptionConverter.CreateDriverExceptionFrom(this.TakeErrorBuilder().WithCode(HttpErrorBuilder.MapStatusCode(statusCode, 0)).WithProperty("http.status_code", string.Concat(statusCode)).WithProperty("exception.code", string.Concat(statusCode)).WithMessage(text).BuildRecord(), cause);
			return error;
		}
		
		/// <summary>
		/// Only 429, 502, 503, 504 and 524 produce an error; every other status returns null. The
		/// codes come from HttpErrorBuilder.MapStatusCode, so 429 maps to 262148 and the 5xx
		/// statuses to 262149.
		/// </summary>
		public LogException MapHttpError(int statusCode, Exception cause) {
			LogException error = null;
			if (statusCode == 429)
			{
				error = this.CreateHttpError(statusCode, "HTTP 429: Too many requests", cause);
			}
			else if (statusCode == 502)
			{
				error = this.CreateHttpError(statusCode, "HTTP 502: Bad Gateway", cause);
			}
			else if (statusCode == 503)
			{
				error = this.CreateHttpError(statusCode, "HTTP 503: Service Unavailable", cause);
			}
			else if (statusCode == 504)
			{
				error = this.CreateHttpError(statusCode, "HTTP 504: Gateway Timeout", cause);
			}
			else if (statusCode == 524)
			{
				error = this.CreateHttpError(statusCode, "HTTP 524: A Timeout Occurred", cause);
			}
			return error;
		}
		
		private ConnectionSpec ParseDocument() {
			if (this.json != null)
			{
				return this.ParseJson();
			}
			if (this.xml != null)
			{
				return this.ParseXml();
			}
			return null;
		}
		
		/// <summary>
		/// Makes three passes over the same document: first to match entries, then to collect
		/// codes, then to collect message text.
		/// </summary>
		private ConnectionSpec ParseJson() {
			ConnectionSpec match = null;
			for (int index = 0; index < this.Entries.U(); index = index + 1)
			{
				ConnectionSpec entry = this.Entries.k(index);
				if (this.json.bY(entry.b()))
				{
					this.json.bW(entry.b());
					string value = StringUtil2.kl(this.json.B(), true);
					if (entry.A(value))
					{
						match = entry;
						// Stops at the first accepted entry; later entries are not tested.
						break;
					}
				}
			}
			for (int codeIndex = 0; codeIndex < this.UrlHosts.U(); codeIndex = codeIndex + 1)
			{
				string path = this.UrlHosts.k(codeIndex);
				if (this.json.bY(path))
				{
					this.json.bW(path);
					// When X() returns 5 the value is treated as having no code.
					string code = 5 == this.json.X() ? null : StringUtil2.kl(this.json.B(), true);
					if (!StringUtil2.CZ(code))
					{
						if (this.message.D() > 0)
						{
							this.message.sM(0, "[" + code + "] ");
						}
						else
						{
							this.message.Md("[" + code + "] ");
						}
						// Later paths overwrite earlier ones.
						this.errorCode = code;
					}
				}
			}
			for (int messageIndex = 0; messageIndex < this.DomainNames.U(); messageIndex = messageIndex + 1)
			{
				string path = this.DomainNames.k(messageIndex);
				if (this.json.bY(path))
				{
					this.json.bW(path);
					string text = StringUtil2.kl(this.json.B(), true);
					if (StringUtil2.CZ(text))
					{
						// An empty value at a message path falls back to text found among its
						// children.
						text = this.joinAllText ? CollectText(this.json) : FindFirstText(this.json);
					}
					if (!StringUtil2.CZ(text) && !this.SeenMessages.Contains(text))
					{
						// Each message ends with a period and a space; text already ending in "."
						// gets only the space. Example: "Bad token" is appended as "Bad token. ".
						this.message.Md(text + (text.EndsWith(".") ? " " : ". "));
						this.SeenMessages.Add(text);
					}
				}
			}
			return match;
		}
		
		/// <summary>
		/// Depth-first walk over children addressed as path/[1], path/[2] and so on, counting from
		/// 1. It returns the first non-empty B() value found, or null. The saved path is passed
		/// back to bW before returning.
		/// </summary>
		private static string FindFirstText(JsonNavigator navigator) {
			string text = null;
			string path = navigator.D();
			for (int index = 0; index < navigator.w(); index = index + 1)
			{
				navigator.bW(string.Concat(new object[] { path, "/[", index + 1, "]" }));
				if (!StringUtil2.CZ(navigator.B()))
				{
					text = navigator.B();
				}
				else
				{
					text = FindFirstText(navigator);
				}
				if (!StringUtil2.CZ(text))
				{
					break;
				}
			}
			navigator.bW(path);
			return text;
		}
		
		/// <summary>
		/// Same walk as FindFirstText, but it visits every child and appends each non-empty value
		/// followed by a space.
		/// </summary>
		private static string CollectText(JsonNavigator navigator) {
			TextBuilder builder = new TextBuilder();
			string path = navigator.D();
			// The child count is read once, before any child is visited.
			int count = navigator.w();
			for (int index = 0; index < count; index = index + 1)
			{
				navigator.bW(string.Concat(new object[] { path, "/[", index + 1, "]" }));
				if (!StringUtil2.CZ(navigator.B()))
				{
					builder.Md(navigator.B()).Md(" ");
				}
				else
				{
					builder.Md(CollectText(navigator));
				}
			}
			navigator.bW(path);
			return builder.ToString();
		}
		
		private ConnectionSpec ParseXml() {
			ConnectionSpec match = null;
			for (int index = 0; index < this.Entries.U(); index = index + 1)
			{
				ConnectionSpec entry = this.Entries.k(index);
				if (this.xml.MA(entry.b()))
				{
					this.xml.Z(entry.b());
					string value = StringUtil2.kl(this.xml.ck(), true);
					if (entry.A(value))
					{
						match = entry;
						break;
					}
				}
			}
			for (int codeIndex = 0; codeIndex < this.UrlHosts.U(); codeIndex = codeIndex + 1)
			{
				string path = this.UrlHosts.k(codeIndex);
				string elementPath = path;
				string attribute = null;
				// When an '@' is present and is not the last character, StringHelper.Y and
				// StringHelper.N derive elementPath and attribute from the path. The code is then
				// read through MD(attribute) instead of ck().
				if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1)
				{
					elementPath = StringHelper.Y(path, 0, path.IndexOf('@'));
					attribute = StringHelper.N(path, path.IndexOf('@') + 1);
				}
				if (this.xml.MA(elementPath))
				{
					this.xml.Z(elementPath);
					string code = "";
					if (attribute != null)
					{
						code = StringUtil2.vm(this.xml.MD(attribute));
					}
					else
					{
						code = StringUtil2.vm(this.xml.ck());
					}
					if (!StringUtil2.CZ(code))
					{
						if (this.message.D() > 0)
						{
							this.message.sM(0, "[" + code + "] ");
						}
						else
						{
							this.message.Md("[" + code + "] ");
						}
						this.errorCode = code;
					}
				}
			}
			for (int messageIndex = 0; messageIndex < this.DomainNames.U(); messageIndex = messageIndex + 1)
			{
				string path = this.DomainNames.k(messageIndex);
				// The full path is tested before the '@' handling, and elementPath is tested again
				// afterward.
				if (this.xml.MA(path))
				{
					string elementPath = path;
					string attribute = null;
					if (path.IndexOf('@') > -1 && path.IndexOf('@') < path.Length - 1)
					{
						elementPath = StringHelper.Y(path, 0, path.IndexOf('@'));
						attribute = StringHelper.N(path, path.IndexOf('@') + 1);
					}
					if (this.xml.MA(elementPath))
					{
						this.xml.Z(elementPath);
						string text = "";
						if (attribute != null)
						{
							text = StringUtil2.vm(this.xml.MD(attribute));
						}
						else
						{
							text = StringUtil2.vm(this.xml.ck());
						}
						if (!StringUtil2.CZ(text) && !this.SeenMessages.Contains(text))
						{
							this.message.Md(text + (text.EndsWith(".") ? " " : ". "));
							this.SeenMessages.Add(text);
						}
					}
				}
			}
			return match;
		}
		
		/// <summary>
		/// Must run in the constructor, because the parse methods read all three lists.
		/// </summary>
		private void LoadErrorPaths(TestContext context) {
			this.UrlHosts = context.AV();
			this.DomainNames = context.AX();
			this.Entries = context.Ni();
		}
	}
}
