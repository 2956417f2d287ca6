/*
 * Builds a SOAP envelope from a method name, a namespace and a parameter list, sends it over an
 * HTTP transport, and collects the reply through callback methods that the transport calls. A
 * caller sets the client up with the setters and the settings dispatcher; ExecutePost then builds
 * and sends the body before Send issues the request, while Execute runs the same flow against a
 * transport and request that the caller supplies. While a request runs, OnChunk feeds response
 * bytes into a decoder and into ResponseBuffer, and the callbacks store failures in PendingError,
 * which Send and Execute rethrow once the transport returns. HandleFault turns fault replies into
 * exceptions, and Send resets ParseResponse and readerOption after each request, so those settings
 * last for one call only.
 */
namespace DataProviderCore
{
    using System;

    internal class SoapClient : ContextBase, ISoapSink, IParentHandler, IResponseHandler
    {
        /// <summary>
        /// Shared empty body that SendBody uses in place of a null array, so the transport always
        /// receives an array.
        /// </summary>
        public static byte[] EmptyBytes = new byte[0];

        protected internal HttpRequest Request;

        /// <summary>
        /// 1 (the default) escapes parameter attributes and writes parameter content in raw chunks;
        /// 0 escapes the content as text and leaves attributes as given; any other value takes the
        /// chunked path without escaping attributes.
        /// </summary>
        private int encodingMode = 1;

        private string encodingStyleUri = "http://schemas.xmlsoap.org/soap/encoding/";

        private string headerXml = "";

        private string methodName = "";

        private string methodNamespace = "";

        private string soapAction = "";

        protected internal ConverterContext Context;

        /// <summary>
        /// Read by GetParamCount, which picks the SOAP 1.2 envelope namespace and content type when
        /// it returns 1; SetParamCount passes its count to the parameter list and leaves this field
        /// unchanged.
        /// </summary>
        private int paramCount = 0;

        private string methodNamespacePrefix = "m";

        private string encodingStyleName = "encodingStyle";

        private string methodAttributes = "";

        private ValueList parameters = new ValueList();

        protected internal HeaderSource Transport;

        /// <summary>
        /// When false, CreateReader replaces Paths with the root path alone and OnChunk buffers
        /// every chunk without decoding; Send and Execute set it back to true after each request.
        /// </summary>
        protected internal bool ParseResponse = true;

        /// <summary>
        /// Passed to each reader that CreateReader builds; Send sets it back to false after each
        /// request.
        /// </summary>
        private bool readerOption = false;

        protected internal NameMap RequestHeaders = new NameMap();

        protected internal NameMap ResponseHeaders = new NameMap();

        public NodeNameArgs<XmlNodeBuilder> Attachments = new NodeNameArgs<XmlNodeBuilder>();

        protected internal ResultReader ResponseBuffer = new ResultReader();

        protected internal XmlNodeBuilder DefaultAttachment;

        protected internal IParentHandler ParentHandler;

        protected internal ITextSink ResponseReader;

        private bool attachmentsEnabled = false;

        /// <summary>
        /// Set by callbacks such as OnChunk and OnDownloadStatus while the transport runs, and by a
        /// failed follow-up call; Send and Execute turn a non-null value into a MetadataException
        /// with code "400".
        /// </summary>
        protected internal System.Exception PendingError = null;

        private ContentDecoder contentDecoder;

        protected internal StreamValue Cookies;

        protected internal object SyncRoot;

        protected internal ContextBase Owner;
        /// <summary>
        /// True only while the context's operationName is one of the two download operations, which
        /// lets OnDownloadStatus record a download failure.
        /// </summary>
        private bool isDownload = false;

        private string followUpOperation;

        protected internal NodeNameArgs<string> Paths;

        /// <summary>
        /// A null syncRoot is replaced by a new private object, so SyncRoot is never null after
        /// construction.
        /// </summary>
        public SoapClient(object syncRoot)
        {
            Paths = new NodeNameArgs<string>();
            this.Attachments = new NodeNameArgs<XmlNodeBuilder>();
            this.SyncRoot = syncRoot != null ? syncRoot : new object();
        }

        /// <summary>
        /// With useSelf the reader is bound to this client, otherwise to Owner when one is set;
        /// Execute passes true and Send passes false. If Paths is null or ParseResponse is off,
        /// Paths is replaced by a fresh list holding only "/", so later AddPath calls extend that
        /// list instead of the earlier one.
        /// </summary>
        public SoapReader CreateReader(bool useSelf)
        {
            SoapReader reader = new SoapReader(this.Context);
            if (useSelf)
            {
                reader.U(this);
            }
            else
            {
                reader.U(this.Owner != null ? this.Owner : this);
            }

            reader.O(1);
            reader.wb(this.readerOption);
            if (this.Paths == null || !this.ParseResponse)
            {
                this.Paths = new NodeNameArgs<string>();
                this.Paths.Add("/");
            }

            reader.wI(this.RequestHeaders);
            reader.wJ(this.ResponseHeaders);
            reader.wF(this.Paths);
            return reader;
        }

        public string GetResponseString()
        {
            return this.ReadResponse();
        }

        /// <summary>
        /// Despite its name, this dispatches named settings: each branch is picked by a B check on
        /// a setting name, returns the stored value when q() holds, and otherwise stores the value
        /// from r() (or W() for ParseResponse) and returns "". A setting that matches no name and
        /// is being read throws MetadataException; one being written is passed on to Request.GJ.
        /// </summary>
        protected internal virtual string ResolveNamespacePrefix(RequestSettings setting)
        {
            // These four names are tested first, so they return ResponseBuffer.f() whether they
            // are being read or written.
            if (setting.B("IgnoreBadAttributePrefixes") || setting.B("IgnoreBadElementPrefixes") || setting.B("CacheContent") || setting.B("PreserveWhitespace"))
            {
                return this.ResponseBuffer.f();
            }

            if (setting.B("MethodNamespacePrefix"))
            {
                if (setting.q())
                {
                    return this.methodNamespacePrefix;
                }

                this.methodNamespacePrefix = setting.r();
            }
            else if (setting.B("EncodingStyleNamespacePrefix"))
            {
                if (setting.q())
                {
                    return this.encodingStyleName;
                }

                this.encodingStyleName = setting.r();
            }
            else if (setting.B("RequestPacket") && setting.q())
            {
                return this.GetResponseString();
            }
            else if (setting.B("MethodAttributes"))
            {
                if (setting.q())
                {
                    return this.methodAttributes;
                }

                this.methodAttributes = setting.r();
            }
            else if (setting.B("ParseResponse"))
            {
                if (setting.q())
                {
                    return this.ParseResponse.ToString();
                }

                this.ParseResponse = setting.W();
            }
            else
            {
                if (setting.q())
                {
                    throw new MetadataException("ExecuteRequest", "Cannot obtain '" + setting.f() + "' from HttpSettings");
                }

                this.Request.GJ(setting.V());
            }

            return "";
        }

        /// <summary>
        /// Null becomes "". Besides storing the field, this passes the value under the SOAPAction
        /// name to Request.r, which SetMethodName and SetMethodNamespace do not do.
        /// </summary>
        public void SetSoapAction(string action)
        {
            this.soapAction = action != null ? action : "";
            this.Request.r("SOAPAction", this.soapAction);
        }

        /// <summary>
        /// soapAction is recomputed as namespace + "#" + name whenever either part is non-empty;
        /// for example namespace "urn:lists" and name "GetList" give "urn:lists#GetList". Setting
        /// both to "" leaves the previous soapAction in place.
        /// </summary>
        public void SetMethodName(string name)
        {
            this.methodName = name != null ? name : "";
            if (this.methodNamespace.Length > 0 || this.methodName.Length > 0)
            {
                this.soapAction = this.methodNamespace + "#" + this.methodName;
            }
        }

        public void SetMethodNamespace(string uri)
        {
            this.methodNamespace = uri != null ? uri : "";
            if (this.methodNamespace.Length > 0 || this.methodName.Length > 0)
            {
                this.soapAction = this.methodNamespace + "#" + this.methodName;
            }
        }

        public int GetParamCount()
        {
            return this.paramCount;
        }

        /// <summary>
        /// Negative counts are rejected with error 202 before the parameter list is touched; Reset
        /// calls this with 0.
        /// </summary>
        private void SetParamCount(int count)
        {
            if (count < 0)
            {
                throw new SoapClientException(202, "SOAPParamCount must be greater than or equal to 0.");
            }

            this.parameters.D(count);
        }

        /// <summary>
        /// Prefers the buffered response text and falls back to reading from the transport only
        /// when that text is null or empty.
        /// </summary>
        public string GetResultText()
        {
            string text = this.GetResponseText();
            return text != null && text.Length != 0 ? text : this.ReadResponse();
        }

        internal int MeasureLength(string text)
        {
            return text.Length;
        }

        /// <summary>
        /// Case-sensitive ordinal comparison: negative, zero or positive as first sorts before,
        /// equal to or after second.
        /// </summary>
        internal int CompareOrdinal(string first, string second)
        {
            return string.Compare(first, second, System.StringComparison.Ordinal);
        }

        public string GetResponseText()
        {
            return this.ResponseBuffer.k();
        }

        internal int GetPacketCount()
        {
            return this.Request.Mw();
        }

        public void SetMaxRetries(int count)
        {
            this.Request.ye(count);
        }

        internal void SetAuthScheme(int scheme)
        {
            string name = this.GetAuthSchemeName(scheme);
            this.Request.r(name);
        }

        /// <summary>
        /// Maps the numeric scheme to the name passed to the request, for example 4 gives "NTLM";
        /// any value outside 0 to 7 throws SoapClientException.
        /// </summary>
        internal string GetAuthSchemeName(int scheme)
        {
            switch (scheme)
            {
                case 0:
                    return "BASIC";
                case 1:
                    return "DIGEST";
                case 2:
                    return "PROPRIETARY";
                case 3:
                    return "NONE";
                case 4:
                    return "NTLM";
                case 5:
                    return "NEGOTIATE";
                case 6:
                    return "FORM_BASED";
                case 7:
                    return "SPONLINE";
                default:
                    throw new SoapClientException("The AuthScheme value '" + scheme + "' is invalid.");
            }
        }

        internal void SetUserAgent(string userAgent)
        {
            this.Request.yb(userAgent);
        }

        internal void SetProxyUrl(string url)
        {
            this.Request.Nb(url);
        }

        internal void SetCookieHeader(string cookie)
        {
            this.Request.yK(cookie);
        }

        internal string GetContentType()
        {
            return this.Request.g();
        }

        internal void SetContentType(string contentType)
        {
            this.Request.GT(contentType);
        }

        /// <summary>
        /// A MetadataException thrown by the transport while taking the body is discarded here, so
        /// BuildEnvelope and ExecutePost go on to Send.
        /// </summary>
        protected internal void SendBody(byte[] body)
        {
            if (body == null)
            {
                body = EmptyBytes;
            }

            try
            {
                this.Transport.g(body);
            }
            catch (MetadataException)
            {
            }
        }

        protected internal string ReadResponse()
        {
            return this.Transport.e();
        }

        /// <summary>
        /// Falls back to this client when no parent handler has been set, so Send and Execute
        /// always register a non-null handler with the transport.
        /// </summary>
        protected internal IParentHandler GetParentHandler()
        {
            return this.ParentHandler == null ? this : this.ParentHandler;
        }

        /// <summary>
        /// Sends immediately: 1 issues a GET and 2 a POST through Send, and any other value does
        /// nothing.
        /// </summary>
        public void SetHttpMethod(int method)
        {
            if (method == 1)
            {
                this.Send("get");
            }
            else if (method == 2)
            {
                this.Send("post");
            }
        }

        public string GetRawResponse()
        {
            return this.Transport.y();
        }

        /// <summary>
        /// The transport is created on first use from the current Request. BuildEnvelope must run
        /// before Send because it hands the body to the transport; a MetadataException from the
        /// send goes to HandleFault with the transport's o() status.
        /// </summary>
        protected internal void ExecutePost()
        {
            if (this.Transport == null)
            {
                this.Transport = new HeaderSource(this.Request);
            }

            this.BuildEnvelope();
            try
            {
                this.Send("post");
            }
            catch (MetadataException ex)
            {
                this.HandleFault(ex, this.Transport.o());
            }
        }

        /// <summary>
        /// The first test rethrows the original error unless xf holds for its iH text or ov pairs
        /// that text with "SuccessWithError". Otherwise a FaultHandler built from the request reads
        /// the buffered response, and a non-empty fault message becomes a new MetadataException
        /// coded by the handler. With no fault message, only a "SuccessWithError" error is
        /// swallowed; anything else is rethrown.
        /// </summary>
        public void HandleFault(MetadataException error, int statusCode)
        {
            if (!StringUtil.xf(StringUtil.iH(error)) && !StringUtil.ov("SuccessWithError", StringUtil.iH(error)))
            {
                throw error;
            }

            FaultHandler handler = new FaultHandler(this.Request.g(), this.Request);
            handler.U(statusCode);
            handler.B(true);
            handler.D(StringUtil.id(this.ResponseBuffer.f()));
            string faultMessage = handler.D();
            if (!StringUtil.xf(faultMessage))
            {
                throw new MetadataException(handler.e(), StringUtil.dG(faultMessage, "\n", ""));
            }

            if (!StringUtil.ov("SuccessWithError", StringUtil.iH(error)))
            {
                throw error;
            }
        }

        /// <summary>
        /// Each failing step is rewrapped with an "Unexpected Http error" prefix and handed to
        /// AuthSetup.B rather than thrown, so the parameter list is still reset to zero at the end.
        /// </summary>
        protected internal void Reset()
        {
            try
            {
                AuthSetup.C(this.Context, (ISoapCallback)this);
            }
            catch (MetadataException ex)
            {
                AuthSetup.B(this.Context, new MetadataException("ExecuteRequest", "Unexpected Http error: " + StringUtil.iH(ex)));
            }

            try
            {
                this.Transport = new HeaderSource(this.Request);
            }
            catch (MetadataException ex)
            {
                AuthSetup.B(this.Context, new MetadataException("ExecuteRequest", "Unexpected Http error: " + StringUtil.iH(ex)));
            }

            this.SetParamCount(0);
        }

        /// <summary>
        /// Order matters: each piece of per-request state (download flag, attachment list, decoder,
        /// handler, reader, response buffer) must be fresh before Transport.D starts the exchange,
        /// because the callbacks fill them while it runs.
        /// </summary>
        private void Send(string method)
        {
            this.isDownload = StringUtil.ov(this.Context.KK("operationName"), "spsDownloadDocument") || StringUtil.ov(this.Context.KK("operationName"), "spsDownloadAttachment");
            this.Attachments = new NodeNameArgs<XmlNodeBuilder>();
            this.contentDecoder = new ContentDecoder(this.Request.r(), this);
            this.Transport.r(this.GetParentHandler());
            this.ResponseReader = this.CreateReader(false);
            this.ResponseBuffer = new ResultReader();
            this.Transport.D(method);
            try
            {
                // A follow-up operation runs only when the main request left no pending error; if
                // it fails, its error becomes the pending one.
                if (this.PendingError == null && !StringUtil.xf(this.followUpOperation))
                {
                    this.InvokeService(this.followUpOperation);
                }
            }
            catch (MetadataException ex)
            {
                this.PendingError = ex;
            }

            // Resetting here makes ParseResponse and readerOption one-shot settings. They are
            // reset before the pending-error check, so the reset also happens when the call
            // throws.
            this.ParseResponse = true;
            this.readerOption = false;
            if (this.PendingError != null)
            {
                throw new MetadataException("400", StringUtil.iH(this.PendingError));
            }
        }

        /// <summary>
        /// Mirrors Send for a caller-supplied transport and request, binding the reader to this
        /// client instead of Owner; it does not reset readerOption or run a follow-up operation.
        /// </summary>
        public void Execute(string method, HeaderSource transport, HttpRequest request)
        {
            this.Attachments = new NodeNameArgs<XmlNodeBuilder>();
            this.contentDecoder = new ContentDecoder(request.r(), this);
            transport.r(this.GetParentHandler());
            this.ResponseReader = this.CreateReader(true);
            this.ResponseBuffer = new ResultReader();
            transport.D(method);
            this.ParseResponse = true;
            if (this.PendingError != null)
            {
                throw new MetadataException("400", StringUtil.iH(this.PendingError));
            }

            // Because && binds tighter than ||, the "invalid" check applies only to status 200
            // while the "error" check applies to any status. A match passes a synthetic
            // "SuccessWithError" error to HandleFault, which then throws only when it finds a
            // fault message.
            if ((transport.o() == 200 && StringUtil.ET(this.ResponseBuffer.f(), "invalid", true)) || StringUtil.ET(this.ResponseBuffer.f(), "error", true))
            {
                this.HandleFault(new MetadataException("200", "SuccessWithError"), transport.o());
            }
        }

        /// <summary>
        /// The content type is taken from GetRequestContentType at the time of the call, so later
        /// changes to soapAction or the parameter count do not reach a request that already exists.
        /// </summary>
        public HttpRequest CreateRequest()
        {
            HttpRequest request = new HttpRequest();
            request.q(this.Context.dw(), DbTypeConverter.mp(this.Context));
            request.GT(this.GetRequestContentType());
            request.Gq(this.CreateErrorPaths());
            return request;
        }

        public void SetServiceContext(ConverterContext context)
        {
            this.Context = context;
        }

        public ConverterContext GetServiceContext()
        {
            return this.Context;
        }

        public void SetHttpRequest(HttpRequest request)
        {
            this.Request = request;
        }

        public void AddHeader(string name, string value)
        {
            this.Request.r(name, value);
        }

        public int GetStatusCode()
        {
            return this.Request.iY();
        }

        internal void SetTimeout(int timeout)
        {
            this.Request.Gb(timeout);
        }

        public virtual void SetBufferSize(int size)
        {
            this.Request.yp(size);
        }

        public int GetMaxBufferSize()
        {
            return this.Request.Mq();
        }

        public StreamValue GetCookies()
        {
            return this.Cookies;
        }

        public void SetKeepAlive(bool keepAlive)
        {
            this.Request.yr(keepAlive);
        }

        public void SetAuthToken(string token)
        {
            this.Request.e(token);
        }

        public void SetCookies(StreamValue cookies)
        {
            this.Request.V(cookies);
        }

        public void SetEncodingMode(int mode)
        {
            this.encodingMode = mode;
        }

        /// <summary>
        /// Returns the SOAP 1.2 envelope namespace when GetParamCount is 1, and the SOAP 1.1
        /// namespace otherwise; GetRequestContentType follows the same test so the two stay
        /// consistent.
        /// </summary>
        public string GetEnvelopeNamespace()
        {
            if (this.GetParamCount() == 1)
            {
                return "http://www.w3.org/2003/05/soap-envelope";
            }

            return "http://schemas.xmlsoap.org/soap/envelope/";
        }

        /// <summary>
        /// The SOAP 1.2 form carries soapAction inside the content type, for example
        /// action="urn:lists#GetList"; the SOAP 1.1 form carries no action.
        /// </summary>
        public string GetRequestContentType()
        {
            if (this.GetParamCount() == 1)
            {
                return "application/soap+xml; action=\"" + this.soapAction + "\";charset=UTF-8";
            }

            return "text/xml;charset=UTF-8";
        }

        /// <summary>
        /// Replaces &lt;, &gt; and &amp; with entities, and double quotes only when isAttribute is
        /// true; for example a&lt;"b" becomes a&amp;lt;"b" as text and
        /// a&amp;lt;&amp;quot;b&amp;quot; as an attribute. Other characters are copied unchanged.
        /// </summary>
        private static string EscapeXml(string text, bool isAttribute)
        {
            PathCursor builder = new PathCursor();
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                switch (ch)
                {
                    case '<':
                        builder.ch("&lt;");
                        break;
                    case '>':
                        builder.ch("&gt;");
                        break;
                    case '&':
                        builder.ch("&amp;");
                        break;
                    case '\"':
                        if (isAttribute)
                        {
                            builder.ch("&quot;");
                        }
                        else
                        {
                            builder.ch(ch);
                        }

                        break;
                    default:
                        builder.ch(ch);
                        break;
                }
            }

            return builder.ToString();
        }

        private string GetEnvelopePrefix()
        {
            return "SOAP-ENV";
        }

        /// <summary>
        /// A method name and a namespace are both required, with errors 171 and 172, before any
        /// output is written. The content type is filled in only when the request has none, so a
        /// caller-set value is kept.
        /// </summary>
        protected internal void BuildEnvelope()
        {
            if (this.methodName.Length == 0)
            {
                throw new SoapClientException(171, "No method name. Please specify a valid MethodName.");
            }

            if (this.methodNamespace.Length == 0)
            {
                throw new SoapClientException(172, "No method URI. Please specify a valid MethodURI.");
            }

            if (StringUtil.xf(this.GetContentType()))
            {
                this.SetContentType(this.GetRequestContentType());
            }

            string prefix = this.GetEnvelopePrefix();
            string envelopeNamespace = this.GetEnvelopeNamespace();
            EnvelopeWriter writer = new EnvelopeWriter();
            writer.m("UTF-8");
            writer.e("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            writer.e("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + envelopeNamespace + "\"");
            // The encodingStyle attribute goes on the Envelope element under the configurable
            // attribute name, and is left out when the style URI is empty.
            if (this.encodingStyleUri.Length > 0)
            {
                writer.e(" " + prefix + ":" + this.encodingStyleName + "=\"" + this.encodingStyleUri + "\"");
            }

            writer.e(">");
            if (this.headerXml.Length > 0)
            {
                writer.e("<" + prefix + ":Header>" + this.headerXml + "</" + prefix + ":Header>");
            }

            // The method element is opened here and closed after the parameters; with the default
            // prefix "m" and method GetList this gives <SOAP-ENV:Body><m:GetList ... and later
            // </m:GetList></SOAP-ENV:Body>.
            writer.e("<" + prefix + ":Body><");
            if (this.methodNamespacePrefix.Length > 0)
            {
                writer.e(this.methodNamespacePrefix + ":");
            }

            writer.e(this.methodName);
            if (this.methodNamespace.Length > 0)
            {
                writer.e("");
                if (this.methodNamespacePrefix.Length > 0)
                {
                    writer.e(":" + this.methodNamespacePrefix);
                }

                writer.e("=\"" + this.methodNamespace + "\"");
            }

            if (this.methodAttributes != null && this.methodAttributes.Length > 0)
            {
                // A leading space is added only when the caller's attribute text lacks one, so the
                // attributes never run into the preceding text.
                if (!this.methodAttributes.StartsWith(" "))
                {
                    writer.e(" ");
                }

                writer.e(this.methodAttributes);
            }

            writer.e(">");
            for (int index = 0; index < this.parameters.q(); index++)
            {
                // Null entries are skipped. A parameter with an empty name gets no wrapper
                // element, but its content is still written straight into the method element.
                SoapParameter parameter = (SoapParameter) this.parameters.O(index);
                if (parameter == null)
                {
                    continue;
                }

                string name = parameter.N();
                if (name == null)
                {
                    name = "";
                }

                string attributes = parameter.X();
                if (attributes == null)
                {
                    attributes = "";
                }
                else if (attributes.Length > 0)
                {
                    if (this.encodingMode == 1)
                    {
                        attributes = EscapeXml(attributes, true);
                    }

                    attributes = " " + attributes;
                }

                if (!StringUtil.xf(name))
                {
                    writer.e("<" + name + attributes + ">");
                }

                int length = parameter.O();
                if (length == 0)
                {
                    writer.e("");
                }
                else if (this.encodingMode == 0)
                {
                    writer.e(EscapeXml(parameter.y(), false));
                }
                else
                {
                    // Content is copied in chunks of at most 65536 characters; for example a
                    // length of 150000 is written as 65536, 65536 and 18928.
                    int offset = 0;
                    int remaining = length;
                    while (remaining > 0)
                    {
                        int chunk = remaining > 65536 ? 65536 : remaining;
                        writer.X(parameter.H(offset, chunk));
                        remaining -= chunk;
                        offset += chunk;
                    }
                }

                if (!StringUtil.xf(name))
                {
                    writer.e("</" + name + ">");
                }
            }

            if (this.methodNamespacePrefix.Length > 0)
            {
                writer.e("</" + this.methodNamespacePrefix + ":");
            }
            else
            {
                writer.e("</");
            }

            writer.e(this.methodName + "></" + prefix + ":Body>");
            writer.e("</" + prefix + ":Envelope>");
            // The envelope is only handed to the transport as the body here; the request itself is
            // sent later by Send.
            this.SendBody(writer.q());
        }

        /// <summary>
        /// When attachments are disabled the context's dF is called instead and nothing is stored.
        /// Send and Execute both start with a new empty Attachments list, so only attachments added
        /// during a request are kept.
        /// </summary>
        public void AddAttachment(ConverterContext context)
        {
            if (!this.attachmentsEnabled)
            {
                context.dF();
            }
            else
            {
                XmlNodeBuilder attachment = context.dv();
                attachment.cJ(true);
                StringUtil.dC(context.dn(), attachment, false);
                this.Attachments.Add(attachment);
            }
        }

        public void WriteChars(char[] buffer, int offset, int count)
        {
            if (this.ResponseReader != null)
            {
                this.ResponseReader.aw(buffer, offset, count);
            }
        }

        public void OnParseEvent(int eventType, string text)
        {
        }

        public void OnElementText(string name, int position, string text)
        {
        }

        public void OnComment(int position, string text)
        {
        }

        public void OnDocumentEnd(int position)
        {
        }

        public void OnProcessingInstruction(int position, string text)
        {
        }

        /// <summary>
        /// int.Parse runs only when a download is in progress and the name matches, because
        /// &amp;&amp; stops early; a value that is not numeric then throws FormatException to the
        /// caller.
        /// </summary>
        public void OnDownloadStatus(string name, string value)
        {
            if (this.isDownload && StringUtil.ov(name, "sharepointerror") && int.Parse(value) == 0)
            {
                this.PendingError = new SoapClientException("Unable to download the document.");
            }
        }

        public void OnWarning(int code, string message, string detail)
        {
        }

        public void OnFlagsArray(string name, bool[] flags)
        {
        }

        public void OnNamespaceDeclared(string prefix, string uri, string name, string qualifiedName, string value, bool isDefault)
        {
        }

        /// <summary>
        /// flags must hold at least one element; flags[0] takes the decoder's result, and any
        /// exception is swallowed so the flag keeps its earlier value.
        /// </summary>
        public void DecodeBinary(byte[] data, string name, string contentType, string encoding, bool[] flags)
        {
            try
            {
                flags[0] = BinaryDecoder.y(this.Context, data, flags[0]);
            }
            catch (System.Exception)
            {
            }
        }

        public void OnEntity(string name)
        {
        }

        public void OnEndOfStream(int position)
        {
        }

        public void OnAttribute(string name, int position, string value)
        {
        }

        /// <summary>
        /// Only chunk type 1 is handled. With parsing on, every chunk goes to the decoder but is
        /// copied into ResponseBuffer only while its s() is at most 4096; with parsing off every
        /// chunk is copied. Exceptions are kept in PendingError instead of being thrown, so the
        /// transport finishes its read.
        /// </summary>
        public void OnChunk(int chunkType, long position, int length, byte[] data)
        {
            if (chunkType != 1)
            {
                return;
            }

            try
            {
                if (this.ParseResponse)
                {
                    this.contentDecoder.i(data, 0, data.Length);
                    if (this.ResponseBuffer.s() <= 4096)
                    {
                        this.ResponseBuffer.L(data, 0, data.Length);
                    }
                }
                else
                {
                    this.ResponseBuffer.L(data, 0, data.Length);
                }
            }
            catch (System.Exception ex)
            {
                this.PendingError = ex;
            }
        }

        /// <summary>
        /// Paths for which xf holds are ignored. Because CreateReader may replace Paths at the
        /// start of a request, paths added before that are lost when ParseResponse is off.
        /// </summary>
        public void AddPath(string path)
        {
            if (!StringUtil.xf(path))
            {
                this.Paths.Add(path);
            }
        }

        public void SetAttachmentsEnabled(bool enabled)
        {
            this.attachmentsEnabled = enabled;
        }

        /// <summary>
        /// Supplies two keys with lists of candidate response paths, one for error codes and one
        /// for error messages, plus "xml" as the message encoding; CreateRequest attaches this map
        /// to each new request.
        /// </summary>
        private ContextVariableMap<string, string[]> CreateErrorPaths()
        {
            ContextVariableMap<string, string[]> errorPaths = new ContextVariableMap<string, string[]>();
            errorPaths.D("errorcodepath", new string[]
            {
                "/Envelope/Body/Fault/Detail/errorcode",
                "/Envelope/Body/Fault/detail/errorcode",
                "/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/Result/ErrorCode",
                "/Envelope/Body/UpdateListResponse/UpdateListResult/Results/NewFields/Method/ErrorCode",
                "/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields/Method/ErrorCode",
                "/Envelope/Body/UpdateListResponse/UpdateListResult/Results/DeleteFields/Method/ErrorCode",
                "/Envelope/Body/UpdateListItemsResponse/UpdateListItemsResult/Results/%/ErrorCode"
            });
            errorPaths.D("errormessagepath", new string[]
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
            errorPaths.D("errormessageencoding", new string[] { "xml" });
            return errorPaths;
        }

        /// <summary>
        /// Passes the context, the response buffer's y() value, the operation name and the constant
        /// 2 on to ServiceInvoker.s; Send calls this only after the main request has finished.
        /// </summary>
        private void InvokeService(string operation)
        {
            ServiceInvoker.s(this.Context, this.ResponseBuffer.y(), operation, 2);
        }
    }
}
