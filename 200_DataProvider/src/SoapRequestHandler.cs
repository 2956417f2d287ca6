/*
 * Builds a SOAP request envelope from a method name, a method namespace and a parameter list,
 * sends it through an HttpRequest built from shared HttpRequest2 settings, and collects the reply.
 * Before each send, SendRequest and ProcessResponse replace the results list, the chunk decoder,
 * the response buffer and the byte buffer. While the request runs, OnData fills these,
 * OnResponseReceived stores or forwards records, and OnData or OnStatusUpdate may record a
 * pendingError. After the request, a pending error is raised as a DetailedException, and
 * RethrowOrRecover parses the buffered reply for fault text. The settings and context fields must
 * be set first, because most methods forward to them without null checks.
 */
using System;

namespace DataProvider
{
	internal class SoapRequestHandler : IOutputSink, ICharWriter, IResponseListener, IEventWriter
	{
		
		
		
		/// <summary>
		/// Shared transport settings. Many getters and setters below forward here, sometimes to a
		/// differently named member; go by the forwarded call, not by the wrapper's name.
		/// </summary>
		protected internal HttpRequest2 settings = null;
		
		protected internal RequestContext context;
		
		/// <summary>
		/// The request object that is executed. SendPostRequest and ResetRequest create it from
		/// settings; SetHttpMethod expects it to exist already.
		/// </summary>
		protected internal HttpRequest writer;
		
		protected internal IResponseListener outerSink = null;
		
		protected internal IJsonWriter responseBuffer = null;
		
		protected internal IOutputSink parentClient = null;
		
		protected internal RecordList2<string> allowedPaths;
		
		/// <summary>
		/// Reset to true after every send, so SetParseResponse(false) lasts for one request only.
		/// When false, CreateTransport also replaces the allowed paths with the single path "/".
		/// </summary>
		protected internal bool parseResponse = true;
		
		protected internal CookieJar requestHeaders;
		
		protected internal CookieJar transportHeaders;
		
		protected internal AttributeCollection2 pendingResult;
		
		public RecordList2<AttributeCollection2> results;
		
		/// <summary>
		/// Raw response bytes. RethrowOrRecover parses them for error text, and SaveResponseToFile
		/// writes them out.
		/// </summary>
		protected internal ByteBuilder responseData;
		
		protected internal DataStream requestBody;
		
		protected internal DataStream responseBody;

		protected internal object syncRoot;

		private ChunkDecoder chunkDecoder = null;
		
		/// <summary>
		/// Set by SetEndpointUrl. When it holds a path, SendRequest saves the response bytes there
		/// after a request without errors.
		/// </summary>
		private string outputPath = null;
		
		/// <summary>
		/// With 1, attribute text is escaped with quotes included. With any nonzero value,
		/// parameter values are written as raw bytes. With 0, they are written as escaped text.
		/// </summary>
		private int encodingMode = 1;
		
		private string encodingStyle = "http://schemas.xmlsoap.org/soap/encoding/";
		
		private string soapHeader = "";
		
		private string methodName = "";
		
		private string methodUri = "";
		
		private string soapAction = "";
		
		private int soapVersion = 0;
		
		private string methodNamespacePrefix = "m";
		
		private string encodingStyleAttribute = "encodingStyle";
		
		private string methodAttributes = "";
		
		private TypeMappingList parameters;
		
		/// <summary>
		/// When true, OnResponseReceived keeps each record in results instead of passing it back
		/// through the context.
		/// </summary>
		private bool deferred = false;
		
		private bool transportFlag = false;
		
		public static byte[] emptyBytes = new byte[0];
		
		/// <summary>
		/// Errors raised inside the OnData and OnStatusUpdate callbacks are stored here rather than
		/// thrown, then rethrown as "400" after the request finishes.
		/// </summary>
		protected internal Exception pendingError = null;
		
		/// <summary>
		/// Recomputed at each SendRequest from the context's operation name. OnStatusUpdate checks
		/// it.
		/// </summary>
		private bool isDownload = false;


		
		/// <summary>
		/// A null a gives the handler its own lock object. All collections are created here, so the
		/// Add methods work before any send.
		/// </summary>
		public SoapRequestHandler(object a)
		{
			this.allowedPaths = new RecordList2<string>();
			this.results = new RecordList2<AttributeCollection2>();
			requestHeaders = new CookieJar();
			transportHeaders = new CookieJar();
			responseData = new ByteBuilder();
			parameters = new TypeMappingList();
			
			syncRoot = a ?? new object();
		}
		/// <summary>
		/// Hands the builder a sink: this handler when a is true, otherwise the parent client,
		/// falling back to this handler. It then passes the transport flag, both header jars and
		/// the allowed paths. A null path list, or parseResponse being false, replaces the list
		/// with just "/" and drops any paths added earlier.
		/// </summary>
		public RequestBuilder CreateTransport(bool a)
		{
			RequestBuilder ut = new RequestBuilder(context);
			if (a)
			{
				ut.H(this);
			}
			else
			{
				ut.H(this.parentClient ?? this);
			}
			ut.C(1);
			ut.eX(this.transportFlag);
			if (this.allowedPaths == null || !parseResponse)
			{
				this.allowedPaths = new RecordList2<string>();
				this.allowedPaths.Add("/");
			}
			ut.eh(this.requestHeaders);
			ut.ea(this.transportHeaders);
			ut.eQ(this.allowedPaths);
			return ut;
		}





		public string ReadResponseString()
		{
			return this.ReadResponseBody();
		}

		
		/// <summary>
		/// Reads or writes a named setting. When IsBare is true, the current value is returned;
		/// otherwise the raw value replaces it and "" is returned. The four cache and prefix keys
		/// return the buffered response text in either case. A non-bare RequestPacket reaches the
		/// last branch and throws. Any other bare key is passed to settings as an internal config
		/// line.
		/// </summary>
		protected internal virtual string ReadConfigValue(KeyValueSetting a)
		{
			if (a.KeyEquals("IgnoreBadAttributePrefixes") || a.KeyEquals("IgnoreBadElementPrefixes") || a.KeyEquals("CacheContent") || a.KeyEquals("PreserveWhitespace"))
			{
				return responseData.GetDefaultString();
			}
			if (a.KeyEquals("MethodNamespacePrefix"))
			{
				if (a.IsBare())
				{
					return methodNamespacePrefix;
				}
				methodNamespacePrefix = a.GetRawValue();
			}
			else if (a.KeyEquals("EncodingStyleNamespacePrefix"))
			{
				if (a.IsBare())
				{
					return encodingStyleAttribute;
				}
				encodingStyleAttribute = a.GetRawValue();
			}
			else if (a.KeyEquals("RequestPacket") && a.IsBare())
			{
				return this.ReadResponseString();
			}
			else if (a.KeyEquals("MethodAttributes"))
			{
				if (a.IsBare())
				{
					return methodAttributes;
				}
				methodAttributes = a.GetRawValue();
			}
			else if (a.KeyEquals("ParseResponse"))
			{
				if (a.IsBare())
				{
					return parseResponse.ToString();
				}
				parseResponse = a.ValueAsBool();
			}
			else
			{
				if (!a.IsBare())
				{
					throw new DetailedException("ExecuteRequest", "Cannot obtain '" + a.GetKey() + "' from HttpSettings");
				}
				this.settings.AddInternalConfigLine(a.GetSource());
			}
			return "";
		}

		
		public void AddHeader(string a, string f)
		{
			parameters.Add(new SoapParameter2(a, f));
		}

		
		public void AddAttachment(string a, byte[] f, int i)
		{
			parameters.Add(new SoapParameter2(a, f, i));
		}

		
		/// <summary>
		/// Unlike SetMethodName and SetMethodNamespace, this also writes the SOAPAction header at
		/// once. A null action becomes "".
		/// </summary>
		public void SetSoapAction(string a)
		{
			this.soapAction = a ?? "";
			this.settings.SetHeader("SOAPAction", this.soapAction);
		}

		
		/// <summary>
		/// Rebuilds soapAction as uri + "#" + name whenever either part is non-empty. For example,
		/// namespace "urn:x" and name "Get" give "urn:x#Get"; a name alone gives "#Get". The header
		/// itself is not updated here.
		/// </summary>
		public void SetMethodName(string a)
		{
			this.methodName = (a ?? "");
			if (this.methodUri.Length > 0 || this.methodName.Length > 0)
			{
				this.soapAction = this.methodUri + "#" + this.methodName;
			}
		}

		
		public void SetMethodNamespace(string a)
		{
			this.methodUri = (a ?? "");
			if (this.methodUri.Length > 0 || this.methodName.Length > 0)
			{
				this.soapAction = this.methodUri + "#" + this.methodName;
			}
		}

		
		public int GetSoapVersion()
		{
			return this.soapVersion;
		}

		
		/// <summary>
		/// Negative counts throw error 202 before the parameter list is touched. ResetRequest calls
		/// this with 0.
		/// </summary>
		private void SetParameterCount(int a)
		{
			if (a < 0)
			{
				throw new CodedException(202, "SOAPParamCount must be greater than or equal to 0.");
			}
			this.parameters.j(a);
		}

		
		internal void AddParameter(SoapParameter2 a)
		{
			parameters.Add(a);
		}

		
		/// <summary>
		/// Prefers the UTF-8 text taken from responseData. It falls back to the writer's built body
		/// when that text is null or empty.
		/// </summary>
		public string GetResultText()
		{
			string a = this.ReadBufferedText();
			return (a != null && a.Length != 0) ? a : this.ReadResponseBody();
		}

		
		internal int StringLength(string a)
		{
			return a.Length;
		}

		
		internal int CompareOrdinal(string a, string f)
		{
			return string.CompareOrdinal(a, f);
		}

		
		/// <summary>
		/// ToLower uses the current culture before the ordinal compare, so results can vary with
		/// locale.
		/// </summary>
		internal int CompareIgnoreCase(string a, string f)
		{
			return this.CompareOrdinal(a.ToLower(), f.ToLower());
		}

		
		internal int GetFirstCharCode(string a)
		{
			return StringUtil.tk(a, 0);
		}

		
		public string ReadBufferedText()
		{
			return responseData.TakeCompleteUtf8Tail();
		}

		
		internal int GetStatusCode()
		{
			return this.settings.GetTransferDataLimit();
		}

		
		public void SetTimeout(int a)
		{
			this.settings.SetTransferDataLimit(a);
		}

		
		internal void SetAuthScheme(int a)
		{
			string value = GetAuthSchemeName(a);
			this.settings.SetAuthScheme(value);
		}

		
		/// <summary>
		/// Maps 0 to 7 onto scheme names; for example, 4 gives "NTLM". Any other value throws.
		/// ParseAuthScheme applies the reverse mapping, so the two tables must stay in the same
		/// order.
		/// </summary>
		internal string GetAuthSchemeName(int a)
		{
			int num = a;
			string result;
			switch (num)
			{
			case 0:
				result = "BASIC";
				break;
			case 1:
				result = "DIGEST";
				break;
			case 2:
				result = "PROPRIETARY";
				break;
			case 3:
				result = "NONE";
				break;
			case 4:
				result = "NTLM";
				break;
			case 5:
				result = "NEGOTIATE";
				break;
			case 6:
				result = "FORM_BASED";
				break;
			case 7:
				result = "SPONLINE";
				break;
			default:
				throw new CodedException("The AuthScheme value '" + a + "' is invalid.");
			}
			return result;
		}

		
		/// <summary>
		/// Tests the stored scheme name against each name in the GetAuthSchemeName order and
		/// returns the first match's index. If nothing matches, it throws.
		/// </summary>
		internal int ParseAuthScheme()
		{
			string text = this.settings.GetAuthScheme();
			if (StringUtil.tA(text, "BASIC"))
			{
				return 0;
			}
			if (StringUtil.tA(text, "DIGEST"))
			{
				return 1;
			}
			if (StringUtil.tA(text, "PROPRIETARY"))
			{
				return 2;
			}
			if (StringUtil.tA(text, "NONE"))
			{
				return 3;
			}
			if (StringUtil.tA(text, "NTLM"))
			{
				return 4;
			}
			if (StringUtil.tA(text, "NEGOTIATE"))
			{
				return 5;
			}
			if (StringUtil.tA(text, "FORM_BASED"))
			{
				return 6;
			}
			if (StringUtil.tA(text, "SPONLINE"))
			{
				return 7;
			}
			throw new CodedException("The AuthScheme value '" + text + "' is invalid.");
		}

		
		internal void SetUsername(string a)
		{
			this.settings.SetUser(a);
		}

		
		internal void SetPassword(string a)
		{
			this.settings.SetPassword(a);
		}

		
		internal void SetDomainName(string a)
		{
			this.settings.SetUrl(a);
		}

		
		internal string GetSettingsUrl()
		{
			return this.settings.GetContentType();
		}

		
		internal void SetContentType(string a)
		{
			this.settings.SetContentType(a);
		}

		
		/// <summary>
		/// A null body is sent as an empty array. A DetailedException from SetBodyBytes is caught
		/// here and does not reach the caller.
		/// </summary>
		protected internal void WriteRequestBytes(byte[] a)
		{
			if (a == null)
			{
				a = SoapRequestHandler.emptyBytes;
			}
			try
			{
				writer.SetBodyBytes(a);
			}
			catch (DetailedException)
			{
			}
		}

		
		protected internal string ReadResponseBody()
		{
			return this.writer.BuildBody();
		}

		
		/// <summary>
		/// Objects that are not IResponseListener are ignored, and the previous sink stays in
		/// place. GetOuterSink falls back to this handler.
		/// </summary>
		protected internal void SetOuterSink(object a)
		{
			if (a is IResponseListener)
			{
				this.outerSink = (IResponseListener)a;
			}
		}

		
		protected internal IResponseListener GetOuterSink()
		{
			return (this.outerSink != null) ? this.outerSink : this;
		}

		
		/// <summary>
		/// 1 sends a GET and 2 sends a POST. Other values do nothing. No envelope is built here, so
		/// the body must already be set.
		/// </summary>
		public void SetHttpMethod(int a)
		{
			if (a == 1)
			{
				this.SendRequest("get");
				return;
			}
			if (a != 2)
			{
				return;
			}
			this.SendRequest("post");
		}

		
		public string GetRawResponse()
		{
			return this.writer.GetContentType();
		}

		
		/// <summary>
		/// Builds the envelope before sending, so a missing method name or URI throws 171 or 172
		/// before any network call. A DetailedException from the send is passed to RethrowOrRecover
		/// along with the writer's status code.
		/// </summary>
		protected internal void SendPostRequest()
		{
			if (this.writer == null)
			{
				this.writer = new HttpRequest(this.settings);
			}
			this.BuildEnvelope();
			try
			{
				this.SendRequest("post");
			}
			catch (DetailedException ex)
			{
				this.RethrowOrRecover(ex, this.writer.GetStatusCode());
			}
		}

		
		public void HandleSoapFault(DetailedException a)
		{
			this.RethrowOrRecover(a, 0);
		}

		
		/// <summary>
		/// Only an exception whose message passes the StringUtil.vO check or matches
		/// "SuccessWithError" is examined further; every other exception is rethrown as is. The
		/// buffered response is parsed with the settings' content type and status f. If no error
		/// text results, a "SuccessWithError" exception is dropped quietly and any other is
		/// rethrown. If error text is found, it is raised as a new DetailedException carrying the
		/// parser's last error.
		/// </summary>
		public void RethrowOrRecover(DetailedException a, int f)
		{
			if (StringUtil.vO(StringUtil.xB(a)) || StringUtil.tA("SuccessWithError", StringUtil.xB(a)))
			{
				ResponseBuilder sr = new ResponseBuilder(this.settings.GetContentType(), this.settings);
				sr.SetStatusCode(f);
				sr.SetAlternateNames(true);
				sr.ParseBytes(StringUtil.xI(responseData.GetDefaultString()));
				string text = sr.GetErrorText();
				if (StringUtil.vO(text))
				{
					if (!StringUtil.tA("SuccessWithError", StringUtil.xB(a)))
					{
						throw a;
					}
					return;
				}
				else
				{
					throw new DetailedException(sr.GetLastError(), StringUtil.ty(text, "\n", ""));
				}
			}
			else
			{
				throw a;
			}
		}

		
		/// <summary>
		/// Failures in both steps are wrapped as ExecuteRequest errors and passed to
		/// RequestDispatcher.W instead of propagating. After that, the parameter list is reset to
		/// count 0.
		/// </summary>
		protected internal void ResetRequest()
		{
			try
			{
				RequestDispatcher.B(this.context, this);
			}
			catch (DetailedException ex)
			{
				RequestDispatcher.W(this.context, new DetailedException("ExecuteRequest", "Unexpected Http error: " + StringUtil.xB(ex)));
			}
			try
			{
				this.writer = new HttpRequest(this.settings);
			}
			catch (DetailedException ex2)
			{
				RequestDispatcher.W(this.context, new DetailedException("ExecuteRequest", "Unexpected Http error: " + StringUtil.xB(ex2)));
			}
			this.SetParameterCount(0);
		}

		
		/// <summary>
		/// The fresh decoder, buffer and results must be in place before Execute, because the
		/// OnData and OnResponseReceived callbacks fill them during the call. A failure while
		/// saving to the output path becomes the pending error. The parseResponse and transportFlag
		/// values go back to their defaults before any error is raised.
		/// </summary>
		private void SendRequest(string a)
		{
			isDownload = StringUtil.tA(this.context.La("operationName"), "spsDownloadDocument") || StringUtil.tA(this.context.La("operationName"), "spsDownloadAttachment");
			this.results = new RecordList2<AttributeCollection2>();
			this.chunkDecoder = new ChunkDecoder(this.settings.GetCharset(), this);
			this.writer.SetHandler(this.GetOuterSink());
			this.responseBuffer = this.CreateTransport(false);
			this.responseData = new ByteBuilder();
			this.writer.Execute(a);
			try
			{
                if (this.pendingError == null && !StringUtil.vO(this.outputPath))
				{
					this.SaveResponseToFile(this.outputPath);
				}
			}
			catch (DetailedException ex)
			{
				this.pendingError = ex;
			}
			this.parseResponse = true;
			this.transportFlag = false;
			if (this.pendingError != null)
			{
				throw new DetailedException("400", StringUtil.xB(this.pendingError));
			}
		}

		
		/// <summary>
		/// Works like SendRequest on an outside request and settings, with this handler as the
		/// transport sink. The &amp;&amp; test binds first: it takes a status of 200 together with
		/// the "invalid" test, or the "error" test at any status. Either case goes through
		/// RethrowOrRecover as SuccessWithError, which returns quietly when no error text is
		/// parsed.
		/// </summary>
		public void ProcessResponse(string a, HttpRequest f, HttpRequest2 i)
		{
			this.results = new RecordList2<AttributeCollection2>();
			this.chunkDecoder = new ChunkDecoder(i.GetCharset(), this);
			f.SetHandler(this.GetOuterSink());
			this.responseBuffer = this.CreateTransport(true);
			this.responseData = new ByteBuilder();
			f.Execute(a);
			this.parseResponse = true;
			if (this.pendingError != null)
			{
				throw new DetailedException("400", StringUtil.xB(this.pendingError));
			}
			if ((f.GetStatusCode() == 200 && StringUtil.tC(this.responseData.GetDefaultString(), "invalid", true)) || StringUtil.tC(this.responseData.GetDefaultString(), "error", true))
			{
				this.RethrowOrRecover(new DetailedException("200", "SuccessWithError"), f.GetStatusCode());
			}
		}

		
		/// <summary>
		/// The content type depends on the SOAP version, and the error paths from BuildErrorPaths
		/// become the retry settings. That is how RethrowOrRecover's parser can find faults.
		/// </summary>
		public HttpRequest2 CreateHttpSettings()
		{
			HttpRequest2 httpSettings = new HttpRequest2();
			httpSettings.r(this.context.OR(), ConnectionHelper.GetConnectionLogger(this.context));
			httpSettings.SetContentType(this.GetContentType());
			httpSettings.ApplyRetrySettingsFromMap(this.BuildErrorPaths());
			return httpSettings;
		}

		
		public void SetHttpContext(RequestContext a)
		{
			this.context = a;
		}

		
		public RequestContext GetHttpContext()
		{
			return this.context;
		}

		
		public void SetHttpSettings(HttpRequest2 a)
		{
			this.settings = a;
		}

		
		/// <summary>
		/// Both this method and Dispose allow a null writer. This one releases the writer and
		/// Dispose clears it.
		/// </summary>
		public void ResetListing()
		{
			if (this.writer != null)
			{
				this.writer.Release();
			}
		}

		
		public void Dispose()
		{
			if (this.writer != null)
			{
				this.writer.Clear();
			}
		}

		
		public void SetCertificateStore(int a)
		{
		}

		
		public void SetHttpHeader(string a, string f)
		{
			this.settings.SetHeader(a, f);
		}

		
		public int GetContentLength()
		{
			return this.settings.GetFollowRedirects();
		}

		
		internal void SetBufferSize(int a)
		{
			this.settings.SetFollowRedirects(a);
		}

		
		public virtual void SetMaxRedirects(int a)
		{
			this.settings.SetTimeout(a);
		}

		
		public int GetStatusFlags()
		{
			return this.settings.GetTimeout();
		}

		
		public void SetRequestBody(DataStream a)
		{
			this.requestBody = a;
		}

		
		public DataStream GetRequestBody()
		{
			return this.requestBody;
		}

		
		public void SetKeepAlive(bool a)
		{
			this.settings.SetHasFileBody(a);
		}

		
		public void SetBaseUrl(string a)
		{
			this.settings.AttachFile(a);
		}

		
		public void SetRequestStream(DataStream a)
		{
			this.settings.SetAttachedFile(a);
		}

		
		public void SetResponseBody(DataStream a)
		{
			this.responseBody = a;
		}

		
		public DataStream GetResponseBodyStream()
		{
			return this.responseBody;
		}

		
		public void SetParseResponse(bool a)
		{
			this.parseResponse = a;
		}
		
		/// <summary>
		/// Clears the settings' local file and stores the path that SendRequest uses to save the
		/// response.
		/// </summary>
		public void SetEndpointUrl(string a)
		{
			this.settings.SetLocalFile("");
			this.outputPath = a;
		}
		
		public void SetOutputStream(DataStream a)
		{
			this.settings.SetRequestBody(a);
		}
		
		public void SetEncodingMode(int a)
		{
			this.encodingMode = a;
		}
		
		/// <summary>
		/// Version 1 selects the SOAP 1.2 envelope namespace; any other value selects SOAP 1.1.
		/// GetContentType follows the same rule, and only the 1.2 form carries the action.
		/// </summary>
		public string GetEnvelopeNamespace()
		{
			if (this.GetSoapVersion() == 1)
			{
				return "http://www.w3.org/2003/05/soap-envelope";
			}
			return "http://schemas.xmlsoap.org/soap/envelope/";
		}
		
		public string GetContentType()
		{
			if (this.GetSoapVersion() == 1)
			{
				return "application/soap+xml; action=\"" + this.soapAction + "\";charset=UTF-8";
			}
			return "text/xml;charset=UTF-8";
		}
		
		/// <summary>
		/// Escapes &lt;, &gt; and &amp;, and also " when f is true. Apostrophes pass through
		/// unchanged. For example, a&lt;"b&gt; with f true gives a&amp;lt;&amp;quot;b&amp;gt;.
		/// </summary>
		private static string EscapeXml(string a, bool f)
		{
			SqlBuilder snm = new SqlBuilder();
			for (int i = 0; i < a.Length; i++)
			{
				char c = a[i];
				switch (c)
				{
				case '<':
					snm.NM("&lt;");
					break;
				case '>':
					snm.NM("&gt;");
					break;
				case '&':
					snm.NM("&amp;");
					break;
				case '"':
					if (f)
					{
						snm.NM("&quot;");
					}
					else
					{
						snm.NM(c);
					}
					break;
				default:
					snm.NM(c);
					break;
				}
			}
			return snm.ToString();
		}
		
		private string GetEnvelopePrefix()
		{
			string result = "SOAP-ENV";
			return result;
		}
		
		protected internal void AddTypedParameter(string a, string f, string i)
		{
			this.AddParameter(new SoapParameter2(a, i, f));
		}
		
		/// <summary>
		/// Writes the UTF-8 envelope in this order: the declaration, the Envelope element with its
		/// encoding-style attribute, an optional raw Header, Body, the method element, each
		/// parameter, and then the closing tags. The content type is filled in from the SOAP
		/// version only when the settings' content type passes the StringUtil.vO check.
		/// </summary>
		protected internal void BuildEnvelope()
		{
			if (this.methodName.Length == 0)
			{
				throw new CodedException(171, "No method name. Please specify a valid MethodName.");
			}
			if (this.methodUri.Length == 0)
			{
				throw new CodedException(172, "No method URI. Please specify a valid MethodURI.");
			}
			if (StringUtil.vO(this.GetSettingsUrl()))
			{
				this.SetContentType(this.GetContentType());
			}
			string text = this.GetEnvelopePrefix();
			string text2 = this.GetEnvelopeNamespace();
			ByteBuffer2 pjl = new ByteBuffer2();
			pjl.WithEncoding("UTF-8");
			pjl.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			pjl.AppendText(string.Concat(new string[]
			{
				"<",
				text,
				":Envelope xmlns:",
				text,
				"=\"",
				text2,
				"\""
			}));
			if (this.encodingStyle.Length > 0)
			{
				pjl.AppendText(string.Concat(new string[]
				{
					" ",
					text,
					":",
					this.encodingStyleAttribute,
					"=\"",
					this.encodingStyle,
					"\""
				}));
			}
			pjl.AppendText(">");
			if (this.soapHeader.Length > 0)
			{
				pjl.AppendText(string.Concat(new string[]
				{
					"<",
					text,
					":Header>",
					this.soapHeader,
					"</",
					text,
					":Header>"
				}));
			}
			pjl.AppendText("<" + text + ":Body><");
			if (this.methodNamespacePrefix.Length > 0)
			{
				pjl.AppendText(this.methodNamespacePrefix + ":");
			}
			pjl.AppendText(this.methodName);
			if (this.methodUri.Length > 0)
			{
				pjl.AppendText("");
				if (this.methodNamespacePrefix.Length > 0)
				{
					pjl.AppendText(":" + this.methodNamespacePrefix);
				}
				pjl.AppendText("=\"" + this.methodUri + "\"");
			}
			if (this.methodAttributes != null && this.methodAttributes.Length > 0)
			{
				if (!this.methodAttributes.StartsWith(" "))
				{
					pjl.AppendText(" ");
				}
				pjl.AppendText(this.methodAttributes);
			}
			pjl.AppendText(">");
			// Null entries are skipped. The element tags are written only when the name from U()
			// passes the check, but the value is written either way.
			for (int i = 0; i < this.parameters.U(); i++)
			{
				SoapParameter2 parameter = (SoapParameter2)this.parameters.U(i);
				if (parameter == null)
				{
					continue;
				}
				string text3 = parameter.U();
				if (text3 == null)
				{
					text3 = "";
				}
				string text4 = parameter.g();
				if (text4 == null)
				{
					text4 = "";
				}
				else if (text4.Length > 0)
				{
					if (this.encodingMode == 1)
					{
						text4 = SoapRequestHandler.EscapeXml(text4, true);
					}
					text4 = " " + text4;
				}
				if (!StringUtil.vO(text3))
				{
					pjl.AppendText("<" + text3 + text4 + ">");
				}
				int num = parameter.C();
				if (num == 0)
				{
					pjl.AppendText("");
				}
				else if (this.encodingMode != 0)
				{
					// Copies the value in slices of at most 65536 bytes. For example, 150000 bytes
					// go out as 65536, 65536 and 18928.
					int num2 = 0;
					int num3 = num;
					while (num3 > 0)
					{
						int num4 = (num3 <= 65536) ? num3 : 65536;
						pjl.AppendBytes(parameter.U(num2, num4));
						num3 -= num4;
						num2 += num4;
					}
				}
				else
				{
					string value = parameter.r();
					value = SoapRequestHandler.EscapeXml(value, false);
					pjl.AppendText(value);
				}
				if (!StringUtil.vO(text3))
				{
					pjl.AppendText("</" + text3 + ">");
				}
			}
			if (this.methodNamespacePrefix.Length > 0)
			{
				pjl.AppendText("</" + this.methodNamespacePrefix + ":");
			}
			else
			{
				pjl.AppendText("</");
			}
			pjl.AppendText(this.methodName + "></" + text + ":Body>");
			pjl.AppendText("</" + text + ":Envelope>");
			this.WriteRequestBytes(pjl.ToArray());
		}
		
		/// <summary>
		/// When deferred, each record is marked, filled from a.OV() and appended to results, which
		/// starts empty at every send. Otherwise a.Oh() handles it.
		/// </summary>
		public void OnResponseReceived(RequestContext a)
		{
			if (!this.deferred)
			{
				a.Oh();
			}
			else
			{
				AttributeCollection2 record = a.OQ();
				record.Ne(true);
				StringUtil.Uk(a.OV(), record, false);
				results.Add(record);
			}
		}
		
		/// <summary>
		/// Chars arriving before the first send, when no response buffer exists yet, are dropped.
		/// </summary>
		public void ProcessBuffer(char[] a, int f, int i)
		{
			if (this.responseBuffer != null)
			{
				this.responseBuffer.be(a, f, i);
			}
		}

		public void WriteNumbered(int a, string f)
		{
		}

		public void WriteText(string a, int f, string i)
		{
		}

		public void SendHeader(int a, string f)
		{
		}

		public void OnStep(int a)
		{
		}

		public void RecordMessage(int a, string f)
		{
		}
		
		/// <summary>
		/// Applies only to the two download operations detected in SendRequest. f must be numeric,
		/// because int.Parse throws otherwise. A value of 0 leads to the "400" exception after the
		/// request.
		/// </summary>
		public void OnStatusUpdate(string a, string f)
		{
			if (this.isDownload && StringUtil.tA(a, "sharepointerror") && int.Parse(f) == 0)
			{
				pendingError = new CodedException("Unable to download the document.");
			}
		}

		public void WriteTriple(int a, string f, string i)
		{
		}

		public void SetFlags(string a, bool[] f)
		{
		}

		public void WriteHeader(string a, string f, string i, string j, string n, bool s)
		{
		}
		
		/// <summary>
		/// n[0] is read as the current verdict and overwritten with the new one. Any exception from
		/// validation rejects the connection.
		/// </summary>
		public void HandleSslData(byte[] a, string f, string i, string j, bool[] n)
		{
			try
			{
				n[0] = CertificateValidator.ValidateFromConnection(context, a, n[0]);
			}
			catch (Exception)
			{
				n[0] = false;
			}
		}

		public void LogConnectionMessage(string a)
		{
		}

		public void OnProgress(int a)
		{
		}

		public void WriteEncoded(string a, int f, string i)
		{
		}

		/// <summary>
		/// Only type 1 data is handled. While parsing, every chunk goes to the decoder, but it is
		/// added to responseData only while the buffer holds at most 4096 bytes, so the buffer can
		/// pass that size by up to one chunk. Without parsing, every byte is kept for saving.
		/// Errors are stored, not thrown, so Execute can finish first.
		/// </summary>
		public void OnData(int a, long f, int i, byte[] j)
		{
			if (a != 1)
			{
				return;
			}
			try
			{
				if (this.parseResponse)
				{
					this.chunkDecoder.Decode(j, 0, j.Length);
					if (this.responseData.Length() <= 4096)
					{
						this.responseData.AppendBytes(j, 0, j.Length);
					}
				}
				else
				{
					this.responseData.AppendBytes(j, 0, j.Length);
				}
			}
			catch (Exception ex)
			{
				this.pendingError = ex;
			}
		}
		
		public void AddAllowedPath(string a)
		{
			if (!StringUtil.vO(a))
			{
				this.allowedPaths.Add(a);
			}
		}

		public void ClearAllowedPaths()
		{
			this.allowedPaths.Clear();
		}


		public void SetParentClient(IOutputSink a)
		{
			this.parentClient = a;
		}
		
		public void AddRequestHeader(string a, string f)
		{
			this.requestHeaders.U(a, f);
		}
		
		public void AddResponseHeader(string a, string f)
		{
			this.transportHeaders.U(a, f);
		}
		
		public void SetDeferred(bool a)
		{
			this.deferred = a;
		}
		
		/// <summary>
		/// Maps three keys to lists of response paths that CreateHttpSettings passes to new
		/// settings. The message paths cover both SOAP 1.2 fault elements (Code, Reason, Role) and
		/// SOAP 1.1 ones (faultcode, faultstring, faultactor).
		/// </summary>
		private ConnectionProperties<string, string[]> BuildErrorPaths()
		{
			ConnectionProperties<string, string[]> errorPaths = new ConnectionProperties<string, string[]>();
			errorPaths.I("errorcodepath", new string[]
			{
				"/Envelope/Body/Fault/Detail/errorcode",
				"/Envelope/Body/Fault/detail/errorcode",
				"/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorCode",
				"/Envelope/Body/UpdateListResponse/UpdateListResult/Results/NewFields/Method/ErrorCode",
				"/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields/Method/ErrorCode",
				"/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields/Method/ErrorCode",
				"/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/%/ErrorCode"
			});
			errorPaths.I("errormessagepath", new string[]
			{
				"/Envelope/Body/Fault/Code/Value",
				"/Envelope/Body/Fault/faultcode",
				"/Envelope/Body/Fault/Reason/Text",
				"/Envelope/Body/Fault/faultstring",
				"/Envelope/Body/Fault/Role",
				"/Envelope/Body/Fault/faultactor",
				"/Envelope/Body/Fault/Detail/error/internalerror/text",
				"/Envelope/Body/Fault/Detail/errorstring",
				"/Envelope/Body/Fault/detail/errorstring",
				"/Envelope/Body/Fault/detail/[1]/errorstring",
				"/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorText",
				"/Envelope/Body/UpdateListResponse/UpdateListResult/Results/NewFields/Method/ErrorText",
				"/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields/Method/ErrorText",
				"/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields/Method/ErrorText",
				"/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/%/ErrorText"
			});
			errorPaths.I("errormessageencoding", new string[]
			{
				"xml"
			});
			return errorPaths;
		}
		
		/// <summary>
		/// Writes everything in responseData, so the full body is saved only when parseResponse was
		/// false during the request.
		/// </summary>
		private void SaveResponseToFile(string a)
		{
			SecureFile.WriteAllBytesDefault(this.context, this.responseData.ToArray(), a, 2);
		}

    }
}
