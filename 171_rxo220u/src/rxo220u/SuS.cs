/*
 * Builds a SOAP envelope from a method name, a namespace URI, prefixes, attributes and a list of
 * stored parameters, and passes the encoded bytes and the request settings to a shared HTTP object
 * and a response reader. A request normally runs as PrepareRequest, which recreates the reader and
 * clears the parameters, then the parameter and method setters, then PostSoap. PostSoap calls
 * BuildSoapPacket and then setRequestType, which creates the response parser, registers this
 * object as the reader's callback, builds the headers and starts the reader. While the reader
 * runs, the callback methods feed received bytes to the parser and to SuccessfulBytesRead. Any
 * exception from the callbacks is stored in TheCallbackError and rethrown as an Af with code "400"
 * once the reader returns.
 */
namespace rxo220u {
    using System;
    using System.IO;

    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// Holds all state for one request, so its fields are shared between the setters, the packet
    /// builder and the callbacks the reader invokes. Most setters dereference TheHttp, which starts
    /// as null and is assigned only by mR, so mR must be called before them or they throw
    /// NullReferenceException.
    /// </summary>
    internal class SuS : St, Bh, cl, cd {
        /// <summary>
        /// Creates a new SoapRequest object.
        /// </summary>
        /// <param name="Connection">An open connection to the client.</param>
        public SuS(Object Connection) {
            methodNames = new JQl<String>();
            dkj = new JQl<cOA>();

            // A null connection is replaced by a fresh Object, so Connection is never null after
            // construction.
            this.Connection = (Connection != null) ? Connection : new Object();
        }

        /// <summary>
        /// With postOrGet true the headers object is given this instance; with false it is given
        /// Top when mx has set one, and this instance otherwise.
        /// </summary>
        public AY R(bool postOrGet) {
            AY httpHeaders = new AY(SetttingsObject);
            if ( postOrGet ) {
                httpHeaders.m(this);
            } else {
                httpHeaders.m((Top == null) ? this : Top);
            }
            httpHeaders.n(1);

            // When response parsing is off, any names added through mt are discarded and the list
            // becomes the single entry "/".
            if ( methodNames == null || !ResponseParseOnOff ) {
                methodNames = new JQl<String>();
                methodNames.Add("/");
            }

            // The header list is passed on only when its G() count is above zero, so an empty list
            // adds nothing to the headers.
            if ( soapHeaderArrayList.G() > 0 ) {
                httpHeaders.sk(soapHeaderArrayList);
            }

            httpHeaders.su(methodNames);

            return httpHeaders;
        }

        /// <summary>
        /// Gets the soap packet.
        /// </summary>
        public String T() {
            // Reads from ResponseDataReader, so it throws NullReferenceException until
            // PrepareRequest or PostSoap has created the reader.
            String soapPacketType = GetSoapPacketType();
            return soapPacketType;
        }

        protected internal virtual String BI(SGO HttpSettings) {
            // The result stays empty for every branch that stores a value instead of reading one.
            String HttpSettingsToURL = "";
            // HttpSettings.n is tested against each setting name in turn, and HttpSettings.w()
            // then decides whether the current value is returned or the value from G() (or h() for
            // ParseResponse) is stored. These four names share one branch, and each returns
            // SuccessfulBytesRead.T().
            if ( HttpSettings.n("IgnoreBadAttributePrefixes") || HttpSettings.n("IgnoreBadElementPrefixes") || HttpSettings.n("CacheContent") || HttpSettings.n("PreserveWhitespace") ) {
                HttpSettingsToURL = SuccessfulBytesRead.T();
            } else if ( HttpSettings.n("MethodNamespacePrefix") ) {
                if ( HttpSettings.w() ) {
                    HttpSettingsToURL = MethodNamespacePrefix;
                } else {
                    MethodNamespacePrefix = HttpSettings.G();
                }
            } else if ( HttpSettings.n("EncodingStyleNamespacePrefix") ) {
                if ( HttpSettings.w() ) {
                    HttpSettingsToURL = EncodingStyleNamespacePrefix;
                } else {
                    EncodingStyleNamespacePrefix = HttpSettings.G();
                }
            } else if ( HttpSettings.n("RequestPacket") && HttpSettings.w() ) {
                HttpSettingsToURL = T();
            } else if ( HttpSettings.n("MethodAttributes") ) {
                if ( HttpSettings.w() ) {
                    HttpSettingsToURL = MethodAttributes;
                } else {
                    MethodAttributes = HttpSettings.G();
                }
            } else if ( HttpSettings.n("ParseResponse") ) {
                if ( HttpSettings.w() ) {
                    // String.Concat of a bool yields "True" or "False".
                    HttpSettingsToURL = String.Concat(ResponseParseOnOff);
                } else {
                    ResponseParseOnOff = HttpSettings.h();
                }
            } else if ( HttpSettings.w() ) {
                throw new Af("ExecuteRequest", "Cannot obtain '" + HttpSettings.C() + "' from HttpSettings");
            } else {
                TheHttp.dn(HttpSettings.Y());
            }
            return HttpSettingsToURL;
        }

        /// <summary>
        /// Stores the Soap Parameters which will be passed to the remote method at the end of the HTTP Request.
        /// </summary>
        public void l(String Name, String Attributes) {
            // Parameters are kept in the order they are added, and BuildSoapPacket writes them as
            // child elements in that same order.
            soapParameters.Add(new Sud(Name, Attributes));
        }

        /// <summary>
        /// Stores the Soap Parameters which will be passed to the remote method at the end of the HTTP Request.
        /// </summary>
        /// <param name="Name">The Name to be used in the XML Request packet e.g. "Name".</param>
        /// <param name="Value">A byte[] containing the data to be passed to the remote method.</param>
        /// <param name="ValueByteLength">The number of bytes in the byte[] to be passed to the remote method.</param>
        public void w(String Name, byte[] Value, int ValueByteLength) {
            soapParameters.Add(new Sud(Name, Value, ValueByteLength));
        }

        /// <summary>
        /// Sets the "SOAPAction" HTTP Header.
        /// </summary>
        public void m(String MethodSoapAction) {
            // Only this setter passes the action to TheHttp.q. U and i update the field but do not
            // call it. The field is also embedded in the SOAP 1.2 content type built by Ta.
            this.MethodSoapAction = (MethodSoapAction != null) ? MethodSoapAction : "";
            TheHttp.q("SOAPAction", this.MethodSoapAction);
        }

        /// <summary>
        /// Sets the Soap Method to be called.
        /// </summary>
        public void U(String SoapMethodName) {
            this.SoapMethodName = (SoapMethodName != null) ? SoapMethodName : "";
            // The action is URI, "#" and method name. For example, URI "urn:x" and method "Add"
            // give "urn:x#Add", and method alone gives "#Add". When both are empty, the previous
            // action is kept.
            if ( this.MethodNamespaceURI.Length > 0 || this.SoapMethodName.Length > 0 ) {
                MethodSoapAction = MethodNamespaceURI + "#" + this.SoapMethodName;
            }
        }

        /// <summary>
        /// Sets the Soap Method Namespace.
        /// </summary>
        public void i(String MethodNamespaceURI) {
            this.MethodNamespaceURI = (MethodNamespaceURI != null) ? MethodNamespaceURI : "";
            // Same rule as U, so the two setters may be called in either order and the last call
            // sees both values.
            if ( this.MethodNamespaceURI.Length > 0 || this.SoapMethodName.Length > 0 ) {
                MethodSoapAction = this.MethodNamespaceURI + "#" + SoapMethodName;
            }
        }

        public int O() {
            // A version of 1 selects the SOAP 1.2 namespace and content type in TS and Ta, and any
            // other value selects SOAP 1.1.
            int version = SoapVersion;
            return version;
        }

        private void SetSOAPParamCount(int SOAPParamCount) {
            // Rejects a negative count with error 202 before it reaches soapParameters.V.
            // PrepareRequest passes 0 here.
            if ( SOAPParamCount < 0 ) {
                throw new SGu(202, "SOAPParamCount must be greater than or equal to 0.");
            }
            soapParameters.V(SOAPParamCount);
        }

        /// <summary>
        /// Adds a Parameter structure to soapParameters.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        internal void AddSoapParameter(Sud parameter) {
            soapParameters.Add(parameter);
        }

        public String S() {
            String MethodURI = GetStoredMethodURI();
            // Falls back to GetSoapPacketType when the stored URI is null or empty.
            String MethodURIValue = (MethodURI != null && MethodURI.Length != 0) ? MethodURI : GetSoapPacketType();
            return MethodURIValue;
        }

        internal int GetLength(String String1) {
            int Length = String1.Length;
            return Length;
        }

        internal int CompareString(String String1, String String2) {
            // Ordinal comparison: the result is negative, zero or positive by char code,
            // regardless of culture.
            int CompareOrdinalResult = string.Compare(String1, String2, System.StringComparison.Ordinal);
            return CompareOrdinalResult;
        }

        internal int CompareStringIgnoreCase(String String1, String String2) {
            // Both strings are lowercased with the current culture before the ordinal comparison.
            // A null argument throws NullReferenceException.
            int CompareStringResult = (CompareString(String1.ToLower(), String2.ToLower()));
            return CompareStringResult;
        }

        internal int StringToInt(String String1) {
            int StringToIntResult = pO.Qw(String1, 0);
            return StringToIntResult;
        } // StringToInt

        internal String GetStoredMethodURI() {
            String MethodURIResult = SuccessfulBytesRead.E();
            return MethodURIResult;
        }

        internal int GetHttpOption() {
            int HttpOption = TheHttp.ii();
            return HttpOption;
        }

        public void x(int HTTPProxyType) {
            TheHttp.ly(HTTPProxyType);
        }

        internal void SetHTTPAuthScheme(int HTTPAuthScheme) {
            // An invalid scheme throws inside HTTPAuthScheme before anything is passed to TheHttp.
            String HTTPAuthSchemeCondition = this.HTTPAuthScheme(HTTPAuthScheme);
            TheHttp.Z(HTTPAuthSchemeCondition);
        }

        internal String HTTPAuthScheme(int HTTPAuthScheme) {
            String HTTPAuthSchemeResult;
            // The numbering here must stay in step with GetHTTPAuthScheme, which maps the names
            // back. For example, 4 gives "NTLM" and "NTLM" gives 4. Any value outside 0 to 7
            // throws SGu.
            switch ( HTTPAuthScheme ) {
                case 0:
                HTTPAuthSchemeResult = "BASIC"; break;
                case 1:
                HTTPAuthSchemeResult = "DIGEST"; break;
                case 2:
                HTTPAuthSchemeResult = "PROPRIETARY"; break;
                case 3:
                HTTPAuthSchemeResult = "NONE"; break;
                case 4:
                HTTPAuthSchemeResult = "NTLM"; break;
                case 5:
                HTTPAuthSchemeResult = "NEGOTIATE"; break;
                case 6:
                HTTPAuthSchemeResult = "FORM_BASED"; break;
                case 7:
                HTTPAuthSchemeResult = "SPONLINE"; break;
                default:
                throw new SGu("The AuthScheme value '" + HTTPAuthScheme + "' is invalid.");
            } // select case
            return HTTPAuthSchemeResult;
        }

        internal int GetHTTPAuthScheme() {
            String HTTPAuthScheme = TheHttp.i();
            int HTTPAuthSchemeCondition;
            // Each name is tested with pO.QN in the same order as the switch in HTTPAuthScheme,
            // and a string that matches none throws SGu.
            if ( pO.QN(HTTPAuthScheme, "BASIC") == true ) HTTPAuthSchemeCondition = 0;
            else if ( pO.QN(HTTPAuthScheme, "DIGEST") == true ) HTTPAuthSchemeCondition = 1;
            else if ( pO.QN(HTTPAuthScheme, "PROPRIETARY") == true ) HTTPAuthSchemeCondition = 2;
            else if ( pO.QN(HTTPAuthScheme, "NONE") == true ) HTTPAuthSchemeCondition = 3;
            else if ( pO.QN(HTTPAuthScheme, "NTLM") == true ) HTTPAuthSchemeCondition = 4;
            else if ( pO.QN(HTTPAuthScheme, "NEGOTIATE") == true ) HTTPAuthSchemeCondition = 5;
            else if ( pO.QN(HTTPAuthScheme, "FORM_BASED") == true ) HTTPAuthSchemeCondition = 6;
            else if ( pO.QN(HTTPAuthScheme, "SPONLINE") == true ) HTTPAuthSchemeCondition = 7;
            else {
                throw new SGu("The AuthScheme value '" + HTTPAuthScheme + "' is invalid.");
            }
            return HTTPAuthSchemeCondition;
        }

        internal void SetHTTPUserAgent(String HTTPUserAgent) {
            TheHttp.lU(HTTPUserAgent);
        }

        internal void SetHTTPUser(String HTTPUser) {
            TheHttp.kA(HTTPUser);
        }

        internal void SetHTTPPassword(String HTTPPassword) {
            TheHttp.lx(HTTPPassword);
        }

        internal String GetContentType() {
            String ContentType = TheHttp.G();
            return ContentType;
        }

        internal void SetContentType(String ContentType) {
            TheHttp.dW(ContentType);
        }

        protected internal void GetAttachment(byte[] b) {
            if ( b == null ) {
                // A null buffer is replaced by the shared empty array dko, so the reader never
                // receives null.
                b = SuS.dko;
            }
            try {
                // Af exceptions from the reader are discarded, so a failure here does not reach
                // BuildSoapPacket's caller.
                ResponseDataReader.w(b);
            } catch ( Af ) {
            }
        }

        protected internal String GetSoapPacketType() {
            String SoapPacketTypeResult = ResponseDataReader.g();
            return SoapPacketTypeResult;
        }

        /// <summary>
        /// Sets the request type.
        /// </summary>
        /// <param name="requestType">The request type - either POST or GET.</param>
        public void p(int requestType) {
            // Only 1 (GET) and 2 (POST) are acted on, and any other value is ignored.
            if ( requestType == 1) {
                setRequestType("get");
            } else if ( requestType == 2) {
                setRequestType("post");
            }
        }

        public String E() {
            String ResponseStr = ResponseDataReader.h();
            return ResponseStr;
        }

        protected internal void PostSoap() {
            cu wE;
            String EMessage;
            // The reader is created here only when PrepareRequest has not already done so. It must
            // exist before BuildSoapPacket, which hands the packet to it.
            if ( ResponseDataReader == null ) {
                ResponseDataReader = new ct(TheHttp);
            }
            BuildSoapPacket();
            try {
                setRequestType("post");
            } catch ( Af E1 ) {
                // When pO.YF holds for the exception's text, a cu built from the content type and
                // TheHttp is given the received bytes, and its message replaces the exception. If
                // pO.YF also holds for that message, the original exception is rethrown.
                if ( pO.YF(pO.Fh(E1)) ) {
                    wE = new cu(TheHttp.G(), TheHttp);
                    wE.S(true);
                    wE.m(pO.FE(SuccessfulBytesRead.T()));
                    EMessage = wE.h();
                    if ( pO.YF(EMessage) ) {
                        throw E1;
                    }
                    throw new Af(wE.A(), pO.fM(EMessage, "\n", ""));
                }
                throw E1;
            }
        }

        protected internal void PrepareRequest() {
            // A failure while applying the settings is wrapped as an ExecuteRequest Af and passed
            // to SuB.O instead of propagating directly.
            try {
                SuB.G(SetttingsObject, (SuA)(object)this);
            } catch ( Af E1 ) {
                SuB.O(SetttingsObject, new Af("ExecuteRequest", "Unexpected Http error: " + pO.Fh(E1)));
            }
            try {
                // A new reader is created for every request, so state from an earlier response is
                // not reused.
                ResponseDataReader = new ct(TheHttp);
            } catch ( Af E2 ) {
                SuB.O(SetttingsObject, new Af("ExecuteRequest", "Unexpected Http error: " + pO.Fh(E2)));
            }
            // Clears the stored parameters so that a new request starts with none.
            SetSOAPParamCount(0);
        }

        private void setRequestType(String requestType) {
            // Event data collected by sL is reset for each request.
            dkj = new JQl<cOA>();

            responseParser = new pI(TheHttp.F(), this);
            // The reader is given this object before G starts it, so the callbacks below can
            // receive data. RequestHeaders is built before G because Q writes into it during the
            // transfer.
            ResponseDataReader.d(this);

            RequestHeaders = R(false);
            ResponseDataReader.G(requestType);

            // Parsing is switched back on after each request, so a ParseResponse value of false
            // applies to one request only.
            ResponseParseOnOff = true;
            // Exceptions caught in the byte callback are raised here, after the reader returns, as
            // an Af with code "400".
            if ( TheCallbackError != null ) {
                throw new Af("400", pO.Fh(TheCallbackError));
            }
        }

        /// <summary>
        /// Works like setRequestType but uses the supplied reader and HTTP object rather than the
        /// fields, which stay unchanged. The headers are built with R(true), so this instance is
        /// used even when Top is set.
        /// </summary>
        public void C(String postType, ct responseDataReader, SB NewHttp) {
            dkj = new JQl<cOA>();

            responseParser = new pI(NewHttp.F(), this);
            responseDataReader.d(this);

            RequestHeaders = R(true);
            responseDataReader.G(postType);
            ResponseParseOnOff = true;
            if ( TheCallbackError != null ) {
                throw new Af("400", pO.Fh(TheCallbackError));
            }
        }

        public SB z() {
            // Returns a new HTTP object set up from the settings, the SOAP content type from Ta
            // and the fault paths from xpathExpressions. TheHttp is not changed.
            SB httpObject = new SB();
            httpObject.d(SetttingsObject.JQ());
            httpObject.dW(Ta());
            httpObject.dR(xpathExpressions());
            return httpObject;
        }

        public void z(cef Settings) {
            SetttingsObject = Settings;
        }

        public cef Tu() {
            cef Settings = SetttingsObject;
            return Settings;
        }

        public void mR(SB Http) {
            TheHttp = Http;
        }

        public void R(String Server, String Port) {
            TheHttp.q(Server, Port);
        }

        public bool TT() {
            bool HttpGetUseProxy = TheHttp.Lh();
            return HttpGetUseProxy;
        }

        internal void SetHttpOption(int HttpOption) {
            // Any positive option passes true, and zero or a negative value passes false.
            TheHttp.dA(HttpOption > 0);
        }

        public virtual void mU(int HTTPTimeout) {
            TheHttp.lG(HTTPTimeout);
        }

        public int TO() {
            int HttpGetTimeout = TheHttp.iN();
            return HttpGetTimeout;
        }

        public void mi(cIZ RequestStream) {
            RequestStreamToFile = RequestStream;
        }

        public cIZ TJ() {
            cIZ RequestStream = RequestStreamToFile;
            return RequestStream;
        }

        public void mE(String RequestStreamingFile) {
            TheHttp.U(RequestStreamingFile);
        }

        public void mj(cIZ ResponseStream) {
            TheHttp.A((Stream)ResponseStream);
        }

        public void mS(cIZ CacheContentStream) {
            ContentStreamToCache = CacheContentStream;
        }

        public cIZ TB() {
            cIZ CacheContentStream = ContentStreamToCache;
            return CacheContentStream;
        }

        public void mw(String ResponseStreamFilename) {
            TheHttp.ky(ResponseStreamFilename);
        }

        public void mk(cIZ CacheContentStream) {
            TheHttp.kV(CacheContentStream);
        }

        public void mL(int DetectionType) {
            detectionType = DetectionType;
        }

        public String TS() {
            String envelopeNamespace;
            // These are the standard SOAP 1.2 and SOAP 1.1 envelope namespaces.
            if ( O() == 1 ) {
                envelopeNamespace = "http://www.w3.org/2003/05/soap-envelope";
            } else {
                envelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
            }
            return envelopeNamespace;
        }

        public String Ta() {
            String contentType;
            if ( O() == 1 ) {
                // For example, with version 1 and action "urn:x#Add", the result is
                // application/soap+xml; action="urn:x#Add";charset=UTF-8. SOAP 1.1 carries the
                // action in the SOAPAction header instead.
                contentType = "application/soap+xml; action=\"" + MethodSoapAction + "\";charset=UTF-8";
            } else {
                contentType = "text/xml;charset=UTF-8";
            }
            return contentType;
        }

        /// <summary>
        /// Escapes &lt;, &gt; and &amp; and keeps tabs, newlines, carriage returns and spaces. A
        /// double quote becomes &amp;quot; only when noquotes is true. For example, a&lt;"b" gives
        /// a&amp;lt;&amp;quot;b&amp;quot; with true and a&amp;lt;"b" with false.
        /// </summary>
        private static String EscapeAttribute(String str, bool noquotes) {
            ckS sBuffer = new ckS();
            int i;
            for ( i = 0; i < str.Length; ++i ) {
                char c = str[i];
                switch ( c) {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                    sBuffer.Mg(c);
                    break;
                    case '"':
                    if ( noquotes ) {
                        sBuffer.Mg("&quot;");
                    } else {
                        sBuffer.Mg(c);
                    }
                    break;
                    case '<':
                    sBuffer.Mg("&lt;");
                    break;
                    case '>':
                    sBuffer.Mg("&gt;");
                    break;
                    case '&':
                    sBuffer.Mg("&amp;");
                    break;
                    default:
                    sBuffer.Mg(c);
                    break;
                }
            }
            return sBuffer.ToString();
        }

        private String SoapDocumentEncoding() {
            // This prefix is used for the Envelope, Header and Body element names.
            String setDocumentEncoding = "SOAP-ENV";
            return setDocumentEncoding;
        }

        protected internal void SaveParameter(String Name, String Attr, String Value) {
            // Value is passed before Attr to the Sud constructor, unlike l, which passes only a
            // name and attributes.
            AddSoapParameter(new Sud(Name, Value, Attr));
        }

        /// <summary>
        /// Constructs the Soap Packet which will contain the method details passed to the remote server.
        /// </summary>
        protected internal void BuildSoapPacket() {
            String soapPacket, soapPacketType;
            SGk sbuffer;
            int l;
            Sud ThisParam;
            String paramName, paramAttributes;
            int paramLength;
            int o;
            int p;
            // Both the method name and the URI must be set before anything is written: an empty
            // name throws error 171 and an empty URI throws error 172.
            if ( this.SoapMethodName.Length == 0) {
                throw new SGu(171, "No method name. Please specify a valid MethodName.");
            }
            if ( MethodNamespaceURI.Length == 0 ) {
                throw new SGu(172, "No method URI. Please specify a valid MethodURI.");
            }
            // When the content type is unset according to pO.YF, the SOAP content type from Ta is
            // used.
            if ( pO.YF(GetContentType()) ) {
                SetContentType(Ta());
            }
            soapPacket = SoapDocumentEncoding();
            soapPacketType = TS();
            sbuffer = new SGk();
            sbuffer.i("UTF-8");
            sbuffer.w("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sbuffer.w("<" + soapPacket + ":Envelope xmlns:" + soapPacket + "=\"" + soapPacketType + "\"");
            if ( EncodingStyleDocumentSchema.Length > 0 ) {
                sbuffer.w(" " + soapPacket + ":" + EncodingStyleNamespacePrefix + "=\"" + EncodingStyleDocumentSchema + "\"");
            }
            sbuffer.w(">");
            // An empty header string leaves out the Header element entirely.
            if ( PacketHeader.Length > 0 ) {
                sbuffer.w("<" + soapPacket + ":Header>" + PacketHeader + "</" + soapPacket + ":Header>");
            }
            sbuffer.w("<" + soapPacket + ":Body><");
            // An empty prefix leaves the method element unqualified, and the closing tag below
            // follows the same rule.
            if ( MethodNamespacePrefix.Length > 0 ) {
                sbuffer.w(MethodNamespacePrefix + ":");
            }
            sbuffer.w(SoapMethodName);
            if ( MethodNamespaceURI.Length > 0 ) {
                sbuffer.w("");
                if ( MethodNamespacePrefix.Length > 0 ) {
                    sbuffer.w(":" + MethodNamespacePrefix);
                }
                sbuffer.w("=\"" + MethodNamespaceURI + "\"");
            }
            // A leading space is added to the method attributes when they lack one, so they never
            // run into the preceding text.
            if ( MethodAttributes != null && MethodAttributes.Length > 0 ) {
                if ( MethodAttributes.StartsWith(" ") == false ) {
                    sbuffer.w(" ");
                }
                sbuffer.w(MethodAttributes);
            }
            sbuffer.w(">");
            for ( l = 0; l < soapParameters.O(); l++ ) {
                ThisParam = (Sud)soapParameters.R(l);
                // Null entries in the parameter list are skipped, and a null name or null
                // attributes become empty strings.
                if ( ThisParam == null ) {
                    continue;
                }
                paramName = ThisParam.R();
                if ( paramName == null ) {
                    paramName = "";
                }
                paramAttributes = ThisParam.h();
                if ( paramAttributes == null ) {
                    paramAttributes = "";
                } else if ( paramAttributes.Length > 0 ) {
                    // Attributes are escaped only when detectionType is 1. Any other detection
                    // type writes them as given after the separating space.
                    if ( detectionType == 1) {
                        paramAttributes = EscapeAttribute(paramAttributes, true);
                    }
                    paramAttributes = " " + paramAttributes;
                }
                sbuffer.w("<" + paramName + paramAttributes + ">");
                paramLength = ThisParam.n();
                // A zero-length parameter produces an empty element such as <Name></Name>.
                if ( paramLength == 0 ) {
                    sbuffer.w("");
                } else if ( detectionType == 0) {
                    String paramString = ThisParam.m();
                    paramString = EscapeAttribute(paramString, false);
                    sbuffer.w(paramString);
                } else {
                    o = 0;
                    p = paramLength;
                    // Bytes are copied in slices of at most 65536. For example, 150000 bytes go
                    // out as 65536, 65536 and 18928, with the offset advancing by each slice.
                    while (p > 0) {
                        int tempSize = ((p > 65536) ? 65536 : p);
                        sbuffer.j(ThisParam.S(o, tempSize));
                        p -= tempSize;
                        o += tempSize;
                    }
                }
                sbuffer.w("</" + paramName + ">");
            }
            if ( MethodNamespacePrefix.Length > 0 ) {
                sbuffer.w("</" + MethodNamespacePrefix + ":");
            } else {
                sbuffer.w("</");
            }
            sbuffer.w(SoapMethodName + "></" + soapPacket + ":Body>");
            sbuffer.w("</" + soapPacket + ":Envelope>");
            // The finished bytes go to the reader through GetAttachment, which discards its Af
            // failures.
            GetAttachment(sbuffer.Y());
        } // BuildSoapPacket

        public void sL(cef currentElement) {
            // With storing off, the element is only passed to FL. With storing on, its JZ() event
            // data is flagged through Mo(true), passed to pO.KK and kept in dkj until the next
            // request resets it.
            if (!flagStoreData) {
                currentElement.FL();
            }
            else {
                cOA NewEventData;
                NewEventData = currentElement.JZ();
                NewEventData.Mo(true);
                pO.KK(currentElement.Jg(), NewEventData, false);
                dkj.Add(NewEventData);
            }
        }

        public void Q(char[] All_Data, int MyDataIndex, int MyDataLen) {
            // Characters that arrive before setRequestType or C has built RequestHeaders are
            // dropped.
            if (RequestHeaders != null) {
                RequestHeaders.B(All_Data, MyDataIndex, MyDataLen);
            }
        }

        /// <summary>
        /// These callbacks, and the other empty ones below, take no action, so events of these
        /// kinds are ignored.
        /// </summary>
        public void u(int NodeType, String data) {
        }

        public void e(String data, int MyDataIndex, String ppData) {
        }

        public void k(int NodeType, String data) {
        }

        public void v(int NodeType) {
        }

        public void M(int NodeType, String data) {
        }

        public void J(String data, String value) {
        }

        public void o(int NodeType, String data, String value) {
        }

        public void F(String data, bool[] numList) {
        }

        public void W(String col_name, String catalog, String schema, String data, String table, bool isAutoIncr) {
        }

        public void s(byte[] All_Data, String col_name, String catalog, String schema, bool[] currPos) {
            try {
                // The result of Sl.K replaces currPos[0]. If Sl.K throws, the exception is ignored
                // and currPos[0] keeps its old value.
                currPos[0] = Sl.K(SetttingsObject, All_Data, currPos[0]);
            } catch ( Exception ) {
                /* Ignore */
            }
        }

        public void u(String data) {
        }

        public void k(int NodeType) {
        }

        public void r(String data, int MyDataIndex, String ppData) {
        }

        public void s(int ByteType, long Data, int MyDataIndex, byte[] AllData) {
            // Only ByteType 1 is handled, and the whole of AllData is used, not MyDataIndex or
            // Data.
            if ( ByteType == 1) {
                try {
                    if (ResponseParseOnOff) {
                        responseParser.Y(AllData, 0, AllData.Length);
                        // While parsing, bytes are also copied into SuccessfulBytesRead only while
                        // its x() is at most 4096. With parsing off, every chunk is copied.
                        if ( SuccessfulBytesRead.x() <= 4096) {
                            SuccessfulBytesRead.S(AllData, 0, AllData.Length);
                        }
                    } else {
                        SuccessfulBytesRead.S(AllData, 0, AllData.Length);
                    }
                } catch ( Exception E1 ) {
                    // The exception is stored instead of thrown, so the reader can finish.
                    // setRequestType or C then raises it as an Af with code "400".
                    TheCallbackError = E1;
                }
            }
        }

        public void mt(String methodName) {
            // Names for which pO.YF holds are not added. R replaces the whole list with "/" when
            // parsing is off.
            if ( pO.YF(methodName) == false ) {
                methodNames.Add(methodName);
            }
        }

        public void mx(St TopMethodsClass) {
            // R(false), the path that PostSoap takes through setRequestType, passes this object to
            // the headers instead of the current instance.
            Top = TopMethodsClass;
        }

        public void w(String headerName, String headerDataValue) {
            // Stored headers reach the request only through R, which is called when a request
            // starts.
            soapHeaderArrayList.E(headerName, headerDataValue);
        }

        public void mA(bool storeData) {
            // Decides in sL whether element events are kept in dkj or only passed to FL.
            flagStoreData = storeData;
        }

        /// <summary>
        /// A list of partial XML error message data element codes.
        /// </summary>
        /// <returns>List of partial XML error message data element codes.</returns>
        private clp<String, String[]> xpathExpressions() {
            // Each key maps to alternative paths. For example, Code/Value, Reason/Text, Role and
            // Detail follow SOAP 1.2 fault names, and faultcode, faultstring, faultactor and
            // detail follow SOAP 1.1 names.
            clp<String, String[]> xpathExpression = new clp<String, String[]>();
            xpathExpression.HJ("errorcodepath", new String[] {
                "/Envelope/Body/Fault/Detail/errorcode",
                "/Envelope/Body/Fault/detail/errorcode"
            });
            xpathExpression.HJ("errormessagepath", new String[] {
                "/Envelope/Body/Fault/Code/Value",
                "/Envelope/Body/Fault/faultcode",
                "/Envelope/Body/Fault/Reason/Text",
                "/Envelope/Body/Fault/faultstring",
                "/Envelope/Body/Fault/Role",
                "/Envelope/Body/Fault/faultactor",
                "/Envelope/Body/Fault/Detail/errorstring",
                "/Envelope/Body/Fault/detail/errorstring",
                "/Envelope/Body/Fault/detail/[1]/errorstring"
            });
            clp<String, String[]> DocumentNode = xpathExpression;
            return DocumentNode;
        }

        /// <summary>
        /// Set by mx and used only when R is called with false.
        /// </summary>
        protected internal St Top = null;

        protected internal SB TheHttp = null;
        protected internal cef SetttingsObject = null;
        /// <summary>
        /// Created by PrepareRequest or PostSoap. T, E, GetSoapPacketType and GetAttachment
        /// dereference it.
        /// </summary>
        protected internal ct ResponseDataReader = null;
        /// <summary>
        /// Built by setRequestType or C for each request, and filled by Q while data arrives.
        /// </summary>
        protected internal Sf RequestHeaders = null;
        protected internal JQl<String> methodNames = null;
        protected internal cOA EventData = null;
        protected internal cIZ RequestStreamToFile = null;
        protected internal cIZ ContentStreamToCache = null;
        protected internal Object Connection = null;
        private pI responseParser = null;

        // attributes
        private int detectionType = 1;

        /// <summary>
        /// A non-empty value causes BuildSoapPacket to write the encodingStyle attribute on the
        /// Envelope.
        /// </summary>
        private String EncodingStyleDocumentSchema = "http://schemas.xmlsoap.org/soap/encoding/";

        private String PacketHeader = "";
        private String SoapMethodName = "";
        private String MethodNamespaceURI = "";
        private String MethodSoapAction = "";
        private int SoapVersion = 0;
        /// <summary>
        /// The method element is written with this prefix, and an empty value leaves the prefix
        /// out.
        /// </summary>
        private String MethodNamespacePrefix = "m";
        private String EncodingStyleNamespacePrefix = "encodingStyle";
        private String MethodAttributes = "";

        /// <summary>
        /// Parameters to be written into the method element. PrepareRequest resets it to no entries
        /// through SetSOAPParamCount(0).
        /// </summary>
        private cup soapParameters = new cup();

        /// <summary>
        /// False keeps every received byte in SuccessfulBytesRead and makes R use "/" as the only
        /// method name. setRequestType and C set it back to true.
        /// </summary>
        protected internal bool ResponseParseOnOff = true;
        protected internal cut soapHeaderArrayList = new cut();
        public JQl<cOA> dkj = new JQl<cOA>();
        /// <summary>
        /// Holds received bytes. BI, S and the error path of PostSoap read from it.
        /// </summary>
        protected internal Bk SuccessfulBytesRead = new Bk();
        private bool flagStoreData = false;
        /// <summary>
        /// Set by the byte callback and checked after the reader returns in setRequestType and C.
        /// </summary>
        protected internal System.Exception TheCallbackError = null;

        /// <summary>
        /// A shared empty buffer that GetAttachment uses in place of null.
        /// </summary>
        public static byte[] dko = new Byte[] {};
    }
} // namespace rxo220u
