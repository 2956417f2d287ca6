/*
 * Builds SASL authorization messages and SOAP request envelopes, and reads SOAP responses.
 * SessionAuth and BearerAuth each build one message from their arguments in a single call.
 * DigestAuth keeps state between calls: ParseChallenge must see the server challenge before
 * ComputeAuthorization, and a second ParseChallenge stores the server's rspauth. DigestAuth's
 * static helpers share one DataTransform that is locked for each use. SoapRequest builds an
 * envelope from its method name, URI, namespaces and SoapParameter list, sends it through its base
 * class, and then loads the reply into parameters or throws on a Fault element. Its state field
 * lets only one operation run at a time.
 */
namespace Compression 
{
    /// <summary>
    /// Builds a single NUL-separated message from the authorization id, user and password, with no
    /// challenge round trip.
    /// </summary>
    internal sealed class SessionAuth : SaslMechanism
    {
        public override string ComputeAuthorization(string user, string password, string authorizationId)
        {
            string message, result;
            // The field order is authorization id, user, password. For example, an empty id, user
            // "user1" and password "pw" give "\0user1\0pw".
            message = authorizationId + '\0' + user + '\0' + password;
            // When g is -1 the plain joined string is returned. Any other value passes the message
            // through ArrayUtilities.o with g as the mode.
            if (this.g != -1)
            {
                message = ArrayUtilities.o(this.g, message);
                // CR and LF characters are stripped only in mode 1, after ArrayUtilities.o has
                // run.
                if (this.g == 1)
                {
                    message = message.Replace("\r", "").Replace("\n", "");
                }
            }
            result = message;
            return result;
        }
    }
    internal sealed class BearerAuth : SaslMechanism
    {
        public override string ComputeAuthorization(string user, string password, string token)
        {
            string message, result;
            // The ordinal check adds the "Bearer " prefix only when it is missing, so a token that
            // already has it is not prefixed twice. The comparison is case-sensitive, so "bearer
            // x" still gets the prefix.
            if (!token.StartsWith("Bearer ", System.StringComparison.Ordinal))
            {
                token = "Bearer " + token;
            }
            message = "user=" + user + '\u0001' + "auth=" + 
                token + '\u0001' + '\u0001';
            // Any g other than -1 sends the message through iQ, then T with false, then ip. The
            // value of g is not passed on, so every mode other than -1 gives the same result.
            if (this.g != -1)
            {
                message = ArrayUtilities.ip(ArrayUtilities.T(ArrayUtilities.iQ(message), false));
            }
            result = message;
            return result;
        }
    }
    /// <summary>
    /// Stateful digest mechanism. stage counts the non-empty challenges seen so far, cnonce and
    /// nonceCount feed each response, and responseAuth keeps the server's reply after the second
    /// challenge.
    /// </summary>
    internal sealed class DigestAuth : SaslMechanism
    {
        /// <summary>
        /// Starts at 1. ParseChallenge raises it once for each non-empty challenge, so only the
        /// first and second challenges are acted on.
        /// </summary>
        private int stage = 1;
        private string authMethod = "AUTHENTICATE";
        private string digestUri = "", realm = "", nonce = "", opaque = "";
        private string algorithm = "MD5", qop = "", cnonce = "", charset = "utf-8";
        /// <summary>
        /// Nonce count for the next response. ComputeAuthorization uses it and then increments it,
        /// and SetChallenge puts it back to 1.
        /// </summary>
        private int nonceCount = 1;
        /// <summary>
        /// Written into A2 only when qop is auth-int or auth-conf.
        /// </summary>
        private string entityHash = "00000000000000000000000000000000", responseAuth = "";
        /// <summary>
        /// Turns text into bytes with the given encoding, runs DecodeToText on them, and turns the
        /// result back into text.
        /// </summary>
        private static string DecodeText(int mode, string text, string encoding)
        {
            byte[] data = ArrayUtilities.di(text, encoding);
            string result = DecodeToText(mode, data, encoding);
            return result;
        }
        private static string DecodeToText(int mode, byte[] data, string encoding)
        {
            data = Decode(mode, data);
            string result = ArrayUtilities.Vc(data, encoding);
            return result;
        }
        /// <summary>
        /// Runs data through the shared transform with the given mode and step 1 while holding the
        /// monitor on transform.
        /// </summary>
        private static byte[] Decode(int mode, byte[] data)
        {
            bool lockTaken = false;
            byte[] result;
            try
            {
                // The lock covers the mode setting and the processing together. Without it,
                // another caller on the static transform could change the mode between the call to
                // w and the call to s.
                System.Threading.Monitor.Enter(transform, ref lockTaken);
                transform.w(mode);
                transform.h(data);
                transform.De(1);
                result = transform.s();
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(transform);
            }
            return result;
        }
        private static string EncodeToText(int mode, byte[] data, string encoding)
        {
            data = Encode(mode, data);
            string result = ArrayUtilities.Vc(data, encoding);
            return result;
        }
        /// <summary>
        /// Mirrors Decode, using step 2 and reading the result with h(). It is locked for the same
        /// reason.
        /// </summary>
        private static byte[] Encode(int mode, byte[] data)
        {
            bool lockTaken = false;
            byte[] result;
            try
            {
                System.Threading.Monitor.Enter(transform, ref lockTaken);
                transform.w(mode);
                transform.T(data);
                transform.De(2);
                result = transform.h();
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(transform);
            }
            return result;
        }
        /// <summary>
        /// Used wherever the digest needs the mode-8 form of bytes: the nonce count, H(A1), H(A2)
        /// and the final response.
        /// </summary>
        private static byte[] ToHex(byte[] data)
        {
            byte[] result = Encode(8, data);
            return result;
        }
        /// <summary>
        /// A thin wrapper over Encode, so each digest hash goes through the same locked transform.
        /// </summary>
        private static byte[] Hash(int mode, byte[] data)
        {
            byte[] result = Encode(mode, data);
            return result;
        }
        public string GetResponseAuth()
        {
            string result = this.responseAuth;
            return result;
        }
        /// <summary>
        /// Despite its name, this sets the client nonce. It also resets nonceCount to 1, so the
        /// first response after a new cnonce sends count 1.
        /// </summary>
        public void SetChallenge(string value)
        {
            cnonce = value;
            nonceCount = 1;
        }
        public void SetDigestUri(string value)
        {
            digestUri = value;
        }
        /// <summary>
        /// The first non-empty challenge reads the server parameters, and the second reads only
        /// rspauth. Later challenges change nothing except stage. An empty challenge returns early
        /// and leaves stage as it is.
        /// </summary>
        public void ParseChallenge(string challenge)
        {
            if (challenge.Length == 0)
            {
                return;
            }
            // Unless g is -1, the challenge is decoded with mode g and the current charset before
            // it is parsed. On the first call that charset is still the default utf-8.
            if (this.g != -1)
            {
                challenge = DecodeText(this.g, challenge, this.charset);
            }
            // The challenge is split into name/value pairs on commas. Each field below is read
            // from those pairs by name.
            HeaderCollection values = ContentTypeParameter.m(challenge, ',');
            if (stage == 1)
            {
                this.charset = ContentTypeParameter.G(values, "charset");
                qop = ContentTypeParameter.G(values, "qop");
                this.algorithm = ContentTypeParameter.G(values, "algorithm");
                // With no algorithm in the challenge, MD5 is used, which also turns on the default
                // qop below.
                if (this.algorithm.Length == 0)
                {
                    this.algorithm = "MD5";
                }
                this.realm = ContentTypeParameter.G(values, "realm");
                this.nonce = ContentTypeParameter.G(values, "nonce");
                this.opaque = ContentTypeParameter.G(values, "opaque");
                // From the server's qop list, the first option that is exactly auth or auth-int is
                // kept. If the options come back as auth-conf and auth-int, qop becomes auth-int.
                // If neither appears, qop becomes empty.
                if (qop.Length > 0)
                {
                    string[] options = ArrayUtilities.N(qop, ",", true);
                    qop = "";
                    for (int index = 0; index < options.Length; index++)
                    {
                        if (options[index].Equals("auth") || options[index].Equals("auth-int"))
                        {
                            qop = options[index];
                            break;
                        }
                    }
                }
                // When no usable qop was offered and the algorithm starts with md5, whatever its
                // case, qop falls back to auth.
                if (qop.Length == 0 && this.algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("md5", System.StringComparison.Ordinal))
                {
                    qop = "auth";
                }
                // A new client nonce is made only when qop is in use. A cnonce that starts with
                // "*" is left alone, so a caller can fix the nonce by setting it with that prefix
                // first.
                if (qop.Length > 0 && !cnonce.StartsWith("*", System.StringComparison.Ordinal))
                {
                    // The new nonce is a mode-6 hash of the challenge fields plus ArrayCopier.m(),
                    // made into text with mode 1. Storing it through SetChallenge resets the nonce
                    // count.
                    ResultBuffer buffer = new ResultBuffer();
                    buffer.e(this.charset);
                    buffer.l(qop);
                    buffer.l(this.algorithm);
                    buffer.l(this.realm);
                    buffer.l(this.nonce);
                    buffer.l(this.opaque);
                    buffer.c(ArrayCopier.m());
                    this.SetChallenge(EncodeToText(1, Hash(6, buffer.G()), this.charset));
                }
            }
            else
            {
                if (stage == 2)
                {
                    this.responseAuth = ContentTypeParameter.G(values, "rspauth");
                }
            }
            stage++;
        }
        /// <summary>
        /// Builds the digest response from the values ParseChallenge stored. The steps are: A1 from
        /// user, realm and password (extended for md5-sess), A2 from the method and digest URI,
        /// then a hash over the hex H(A1), nonce, count, cnonce, qop and hex H(A2). The result is
        /// returned as a quoted directive list.
        /// </summary>
        public override string ComputeAuthorization(string user, string password, string authorizationId)
        {
            string clientNonce = cnonce;
            // A leading "*" marks a cnonce that the caller fixed. The marker goes through Vk
            // before the nonce is used in the hash and the output.
            if (clientNonce.StartsWith("*", System.StringComparison.Ordinal))
            {
                clientNonce = ArrayUtilities.Vk(clientNonce, 1);
            }
            // The post-increment uses the current count and moves it up for the next call. The
            // first response after SetChallenge sends count 1 and the second sends 2.
            byte[] count = Encode(8, ArrayUtilities.dX(nonceCount++, 4));
            // hashMode stays -1 unless the algorithm starts with MD5, whatever its case. In that
            // case Hash runs the transform with -1.
            int hashMode = -1;
            if (algorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("MD5", System.StringComparison.Ordinal))
            {
                hashMode = 6;
            }
            ResultBuffer buffer = new ResultBuffer();
            buffer.e(this.charset);
            buffer.l(user);
            buffer.B(Separator);
            buffer.l(realm);
            buffer.B(Separator);
            buffer.l(password);
            // For md5-sess, A1 is rebuilt as the hash of user, realm and password, followed by the
            // nonce and cnonce. The authorization id is added only when it is non-empty.
            if (ArrayUtilities.VQ(this.algorithm, "md5-sess"))
            {
                buffer.h(Hash(hashMode, buffer.G()));
                buffer.B(Separator);
                buffer.l(nonce);
                buffer.B(Separator);
                buffer.l(clientNonce);
                if (authorizationId != null && authorizationId.Length > 0)
                {
                    buffer.B(Separator);
                    buffer.l(authorizationId);
                }
            }
            // A1 is copied out here. The A2 fields written next with v do not reach it.
            byte[] a1 = buffer.G();
            buffer.v(authMethod);
            buffer.B(Separator);
            buffer.l(digestUri);
            // The entity hash joins A2 only for auth-int or auth-conf. Plain auth leaves A2 as
            // just the method and URI.
            if (ArrayUtilities.VQ(qop, "auth-int") || ArrayUtilities.VQ(qop, "auth-conf"))
            {
                buffer.B(Separator);
                buffer.l(entityHash);
            }
            byte[] a2 = buffer.G();
            // H(A1) goes into the final hash in its hex form, not as raw bytes. H(A2) at the end
            // of the buffer is hex as well.
            buffer.h(ToHex(Hash(hashMode, a1)));
            buffer.B(Separator);
            buffer.l(nonce);
            buffer.B(Separator);
            buffer.B(count);
            buffer.B(Separator);
            buffer.l(clientNonce);
            buffer.B(Separator);
            buffer.l(qop);
            buffer.B(Separator);
            buffer.B(ToHex(Hash(hashMode, a2)));
            // The hex response is kept as bytes and added to the directive list below without
            // quotes.
            byte[] response = ToHex(Hash(hashMode, buffer.G()));
            buffer.v("username=\"" + user + "\"");
            buffer.l(",realm=\"" + realm + "\"");
            buffer.l(",nonce=\"" + nonce + "\"");
            buffer.l(",cnonce=\"" + clientNonce + "\"");
            buffer.l(",nc=").B(count);
            // qop and digest-uri appear only when they are non-empty, while nc and charset are
            // always written.
            if (qop.Length > 0)
            {
                buffer.l(",qop=" + qop);
            }
            if (digestUri.Length > 0)
            {
                buffer.l(",digest-uri=\"" + digestUri + "\"");
            }
            buffer.l(",response=").B(response);
            buffer.l(",charset=" + this.charset);
            // Unless g is -1, the whole directive list is encoded with mode g before it becomes
            // text.
            if (this.g != -1)
            {
                buffer.h(Encode(this.g, buffer.G()));
            }
            string text = buffer.P();
            string result = text;
            return result;
        }
        /// <summary>
        /// One instance shared by every DigestAuth. Decode and Encode lock on it, because each call
        /// sets its mode.
        /// </summary>
        private static DataTransform transform;
        static DigestAuth()
        {
            // Separator is the single byte placed between digest fields in A1, A2 and the final
            // hashed string.
            byte[] bytes = new byte[] { 58 };
            Separator = bytes;
            transform = new DataTransform(null, new object());
            transform.Dh(false);
        }
        public DigestAuth()
        {
        }
        private static byte[] Separator;
    }
    /// <summary>
    /// Client that builds a SOAP envelope, sends it through its base host and parses the reply.
    /// state is 0 when idle and holds the running action otherwise.
    /// </summary>
    internal sealed class SoapRequest : ClientHost
    {
        /// <summary>
        /// valueFormat 1 copies parameter bytes as they are, and 0 writes XML-escaped text. It also
        /// decides whether parameter attributes are escaped.
        /// </summary>
        private int state = 0, valueFormat = 1;
        private string encodingNamespace = "http://schemas.xmlsoap.org/soap/encoding/";
        private string header = "", methodName = "", methodUri = "", soapAction = "";
        /// <summary>
        /// Exposed through GetParamCount. A value of 1 picks the 2003 envelope namespace and the
        /// soap+xml content type, and 0 makes WriteHeaders send a SOAPAction header.
        /// </summary>
        private int soapVersion = 0;
        private HeaderCollection parameters = new HeaderCollection();
        private string methodPrefix = "m", encodingStylePrefix = "encodingStyle", methodAttributes = "";
        private EdiParser parser = null;
        private SoapComponent component = null;
        /// <summary>
        /// When true, a successful action-1 send is followed by ParseFault, which loads the reply
        /// and fills parameters.
        /// </summary>
        protected internal bool ParseResponse = true;
        /// <summary>
        /// Callbacks are forwarded only when host is a SoapComponent. Otherwise component stays
        /// null and every On* override does nothing.
        /// </summary>
        public SoapRequest(object host, object context) : base(host, context)
        {
            if (host is SoapComponent)
            {
                component = (SoapComponent)host;
            }
            jz(0);
            this.parser = new EdiParser(null, context);
            // The PgpException catch covers the parser setup calls. SetParamCount(0) cannot throw
            // its own error, because 0 passes its check.
            try
            {
                this.parser.le(true);
                this.parser.lp(true);
                SetParamCount(0);
            }
            catch (PgpException)
            {
            }
            i(true);
        }
        /// <summary>
        /// The parser is disposed before the base release runs.
        /// </summary>
        public override void ReleaseEngine(bool disposing)
        {
            if (this.parser != null)
            {
                this.parser.Dispose();
            }
            base.ReleaseEngine(disposing);
        }
        public string GetResponseText()
        {
            string result = ArrayUtilities.iH(tl());
            return result;
        }
        /// <summary>
        /// For each known attribute name, X() decides the branch: when it holds, the stored value
        /// is returned, and otherwise the field is set from reader.o() and an empty string is
        /// returned. The four parser options go straight to the parser, and any other name goes to
        /// the base class.
        /// </summary>
        protected internal override string ResolveAttribute(ConfigReader reader)
        {
            string result;
            if (reader.a("IgnoreBadAttributePrefixes") || reader.a("IgnoreBadElementPrefixes") || reader.a("CacheContent") || reader.a("PreserveWhitespace"))
            {
                result = this.parser.Sx(reader);
            }
            else
            {
                if (reader.a("MethodNamespacePrefix"))
                {
                    if (reader.X())
                    {
                        return methodPrefix;
                    }
                    else
                    {
                        methodPrefix = reader.o();
                    }
                }
                else
                {
                    if (reader.a("EncodingStyleNamespacePrefix"))
                    {
                        if (reader.X())
                        {
                            return encodingStylePrefix;
                        }
                        else
                        {
                            encodingStylePrefix = reader.o();
                        }
                    }
                    else
                    {
                        // XSubTree and RequestPacket can only be read. When X() fails for them,
                        // control falls through the remaining checks and finally reaches the base
                        // class.
                        if (reader.a("XSubTree") && reader.X())
                        {
                            return GetRequestBody();
                        }
                        else
                        {
                            if (reader.a("RequestPacket") && reader.X())
                            {
                                return this.GetResponseText();
                            }
                            else
                            {
                                if (reader.a("MethodAttributes"))
                                {
                                    if (reader.X())
                                    {
                                        return this.methodAttributes;
                                    }
                                    else
                                    {
                                        this.methodAttributes = reader.o();
                                    }
                                }
                                else
                                {
                                    if (reader.a("ParseResponse"))
                                    {
                                        if (reader.X())
                                        {
                                            return ParseResponse + "";
                                        }
                                        else
                                        {
                                            // ParseResponse is read back as the text form of the
                                            // bool.
                                            ParseResponse = reader.a();
                                        }
                                    }
                                    else
                                    {
                                        return base.ResolveAttribute(reader);
                                    }
                                }
                            }
                        }
                    }
                }
                result = "";
            }
            return result;
        }
        /// <summary>
        /// Action 0 does not take the busy check. It runs tK directly, even while another action is
        /// in progress.
        /// </summary>
        public override void ResetState()
        {
            RunStage(0);
        }
        /// <summary>
        /// Action 2 clears the request and response data and the parameters, then runs base stage
        /// 4.
        /// </summary>
        public override void ProcessRequest()
        {
            RunStage(2);
        }
        public override int GetState()
        {
            int result = state;
            return result;
        }
        public void SetSoapAction(string value)
        {
            soapAction = value == null ? "" : value;
        }
        /// <summary>
        /// Whenever the method name or URI is non-empty, soapAction is rebuilt as URI#name, which
        /// replaces any value from SetSoapAction. For example, URI "urn:x" with an empty name gives
        /// "urn:x#".
        /// </summary>
        public void SetMethodName(string value)
        {
            methodName = value == null ? "" : value;
            if (methodUri.Length > 0 || methodName.Length > 0)
            {
                soapAction = methodUri + "#" + methodName;
            }
        }
        public void SetMethodUri(string value)
        {
            methodUri = value == null ? "" : value;
            if (methodUri.Length > 0 || methodName.Length > 0)
            {
                soapAction = methodUri + "#" + methodName;
            }
        }
        public int GetParamCount()
        {
            int result = soapVersion;
            return result;
        }
        public string GetRequestBody()
        {
            string result = this.parser.oQ();
            return result;
        }
        public HeaderCollection GetParams()
        {
            HeaderCollection result = this.parser.op();
            return result;
        }
        /// <summary>
        /// Negative counts throw error 202. Any other count is passed to parameters.i.
        /// </summary>
        private void SetParamCount(int count)
        {
            if (count < 0)
            {
                throw new PgpException(202, "SOAPParamCount must be greater than or equal to 0.");
            }
            parameters.i(count);
        }
        public void SetEncodingNamespace(string value)
        {
            encodingNamespace = value == null ? "" : value;
        }
        /// <summary>
        /// Prefers md() when it has bytes and falls back to tl() when it is empty.
        /// </summary>
        public string GetResponseContent()
        {
            byte[] content = this.md();
            string result = ArrayUtilities.iH((content.Length > 0) ? content : tl());
            return result;
        }
        public void SetResponseRoot(string path)
        {
            this.parser.lt(path);
        }
        public string GetEnvelopeNamespace()
        {
            string result;
            if (GetParamCount() == 1)
            {
                result = "http://www.w3.org/2003/05/soap-envelope";
            }
            else
            {
                result = "http://schemas.xmlsoap.org/soap/envelope/";
            }
            return result;
        }
        public string GetContentType()
        {
            string result;
            if (GetParamCount() == 1)
            {
                result = "application/soap+xml; action=\"" + soapAction + "\";charset=UTF-8";
            }
            else
            {
                result = "text/xml;charset=UTF-8";
            }
            return result;
        }
        /// <summary>
        /// The public entry point for every action. The actions inside Execute call base.RunStage,
        /// because calling this method again would re-enter Execute and fail the busy check.
        /// </summary>
        public override void RunStage(int stage)
        {
            Execute(stage);
        }
        /// <summary>
        /// Replaces &lt;, &gt; and &amp; with entities, and replaces double quotes only when
        /// escapeQuotes is set. Tabs, newlines, carriage returns, spaces and all other characters
        /// are copied unchanged.
        /// </summary>
        private static string EscapeXml(string text, bool escapeQuotes)
        {
            ModeListBuilder builder = new ModeListBuilder();
            for (int index = 0; index < text.Length; index++)
            {
                char current = text[index];
                switch (current)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        {
                            builder.qpR(current);
                            break;
                        }
                    case '"':
                        {
                            if (escapeQuotes)
                            {
                                builder.qpR("&quot;");
                            }
                            else
                            {
                                builder.qpR(current);
                            }
                            break;
                        }
                    case '<':
                        {
                            builder.qpR("&lt;");
                            break;
                        }
                    case '>':
                        {
                            builder.qpR("&gt;");
                            break;
                        }
                    case '&':
                        {
                            builder.qpR("&amp;");
                            break;
                        }
                    default:
                        {
                            builder.qpR(current);
                            break;
                        }
                }
            }
            string result = builder.j();
            return result;
        }
        /// <summary>
        /// Runs one action while state marks the object busy. 1 builds, sends and optionally
        /// parses. 2 clears and runs base stage 4. 3 only builds. 4 sends the current request and
        /// then clears the request data. 5 only parses. A PgpException from any action calls jR and
        /// SE, and the finally block always puts state back to 0.
        /// </summary>
        private void Execute(int action)
        {
            PgpException error;
            if (action == 0)
            {
                this.tK();
            }
            else
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(this.ekt, ref lockTaken);
                    // Only one action may run at a time. A second call while state is non-zero
                    // throws error 168 and leaves the running action's state as it is.
                    if (state != 0)
                    {
                        throw new PgpException(168, "Busy performing current operation.");
                    }
                    this.tO();
                    // state is set inside the lock, so the busy check and the claim happen as one
                    // step.
                    state = action;
                }
                finally
                {
                    if (lockTaken) System.Threading.Monitor.Exit(this.ekt);
                }
                try
                {
                    switch (action)
                    {
                        case 1:
                            {
                                this.BuildRequest();
                                try
                                {
                                    base.RunStage(2);
                                }
                                catch (PgpException sendError)
                                {
                                    error = sendError;
                                    // On errors 151 or 163, when tB() contains "xml", the reply
                                    // body from md() is loaded and parsed before the error is
                                    // rethrown. If the body has a Fault, ParseFault's error 173
                                    // propagates instead of the original.
                                    if ((error.y() == 151 || error.y() == 163) && (this.tB().IndexOf("xml", System.StringComparison.Ordinal) >= 0))
                                    {
                                        this.jR(this.md());
                                        this.ParseFault();
                                    }
                                    throw error;
                                }
                                // An action-1 send with ParseResponse false leaves the reply
                                // unparsed and the parameters as they were.
                                if (ParseResponse)
                                {
                                    this.ParseFault();
                                }
                                break;
                            }
                        case 2:
                            {
                                this.jR(ByteDefaults.ekh);
                                this.parser.qKK();
                                SetParamCount(0);
                                base.RunStage(4);
                                break;
                            }
                        case 3:
                            {
                                this.BuildRequest();
                                break;
                            }
                        case 4:
                            {
                                try
                                {
                                    base.RunStage(2);
                                }
                                catch (PgpException sendError)
                                {
                                    error = sendError;
                                    if ((error.y() == 151 || error.y() == 163) && (this.tB().IndexOf("xml", System.StringComparison.Ordinal) >= 0))
                                    {
                                        this.jR(this.md());
                                        this.ParseFault();
                                    }
                                    throw error;
                                }
                                this.jR(ByteDefaults.ekh);
                                break;
                            }
                        case 5:
                            {
                                this.ParseFault();
                                break;
                            }
                    }
                }
                catch (PgpException failure)
                {
                    this.jR(ByteDefaults.ekh);
                    this.SE(failure);
                }
                finally
                {
                    // State is cleared under the same lock that claimed it, so a waiting caller
                    // sees the object idle only after the action has fully ended.
                    bool resetLockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(this.ekt, ref resetLockTaken);
                        state = 0;
                        if (this.b != null)
                        {
                            if (this.b.y() == 201)
                            {
                                this.pj();
                            }
                            this.l();
                        }
                    }
                    finally
                    {
                        if (resetLockTaken) System.Threading.Monitor.Exit(this.ekt);
                    }
                }
            }
        }
        /// <summary>
        /// The SOAPAction header is written only when GetParamCount() is 0. With a value of 1 the
        /// action travels in the Content-Type instead.
        /// </summary>
        protected internal override void WriteHeaders(ModeListBuilder builder)
        {
            if (GetParamCount() == 0)
            {
                builder.qpR("SOAPAction: " + soapAction + "\r\n");
            }
        }
        /// <summary>
        /// Uses the prefix of the first namespace entry whose URI matches the envelope namespace,
        /// and falls back to SOAP-ENV.
        /// </summary>
        private string GetEnvelopePrefix()
        {
            string envelopeNamespace = this.GetEnvelopeNamespace();
            for (int index = 0; index < GetParams().Count; index++)
            {
                XmlNamespace entry = (XmlNamespace)GetParams()[index];
                string prefix;
                if (ArrayUtilities.VQ(envelopeNamespace, entry.a()))
                {
                    prefix = entry.c();
                    return prefix;
                }
            }
            string defaultPrefix = "SOAP-ENV";
            return defaultPrefix;
        }
        /// <summary>
        /// Needs both a method name and a method URI, and throws 171 or 172 otherwise. It writes
        /// the XML declaration, the Envelope with its namespaces, an optional Header, and a Body
        /// holding the method element with one child per parameter, then hands the bytes to jR.
        /// </summary>
        protected internal void BuildRequest()
        {
            if (methodName.Length == 0)
            {
                throw new PgpException(171, "No method name. Please specify a valid MethodName.");
            }
            if (methodUri.Length == 0)
            {
                throw new PgpException(172, "No method URI. Please specify a valid MethodURI.");
            }
            // The content type from GetContentType is passed to tK only when iV holds for Lb().
            if (ArrayUtilities.iV(this.Lb()))
            {
                tK(GetContentType());
            }
            string prefix, envelopeNamespace;
            prefix = this.GetEnvelopePrefix();
            envelopeNamespace = this.GetEnvelopeNamespace();
            ResultBuffer buffer = new ResultBuffer();
            buffer.e("UTF-8");
            buffer.l("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            buffer.l("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + envelopeNamespace + "\"");
            if (encodingNamespace.Length > 0)
            {
                buffer.l(" " + prefix + ":" + encodingStylePrefix + "=\"" + encodingNamespace + "\"");
            }
            for (int index = 0; index < this.parser.oT(); index++)
            {
                XmlNamespace entry = this.parser.lJ(index);
                // Parser namespaces are added as xmlns declarations, except the entry for the
                // envelope namespace, which the Envelope tag already declares.
                if (!entry.y(envelopeNamespace))
                {
                    buffer.l(" xmlns:" + entry.c() + "=\"" + entry.a() + "\"");
                }
            }
            buffer.l(">");
            if (header.Length > 0)
            {
                buffer.l("<" + prefix + ":Header>" + header + "</" + prefix + ":Header>");
            }
            buffer.l("<" + prefix + ":Body><");
            if (methodPrefix.Length > 0)
            {
                buffer.l(methodPrefix + ":");
            }
            buffer.l(methodName);
            if (methodUri.Length > 0)
            {
                buffer.l("");
                if (methodPrefix.Length > 0)
                {
                    buffer.l(":" + methodPrefix);
                }
                buffer.l("=\"" + methodUri + "\"");
            }
            if (this.methodAttributes != null && this.methodAttributes.Length > 0)
            {
                // A space is added only when the attributes do not already start with one, so
                // exactly one separator is written.
                if (!this.methodAttributes.StartsWith(" ", System.StringComparison.Ordinal))
                {
                    buffer.l(" ");
                }
                buffer.l(this.methodAttributes);
            }
            buffer.l(">");
            int length;
            for (int index = 0; index < parameters.Count; index++)
            {
                SoapParameter parameter = (SoapParameter)parameters[index];
                // Null entries in the parameter list are skipped, so no element is written for
                // them.
                if (parameter == null)
                {
                    continue;
                }
                string name = parameter.GetName();
                if (name == null)
                {
                    name = "";
                }
                string attributes = parameter.GetRef();
                if (attributes == null)
                {
                    attributes = "";
                }
                else
                {
                    if (attributes.Length > 0)
                    {
                        if (valueFormat == 1)
                        {
                            attributes = EscapeXml(attributes, true);
                        }
                        attributes = " " + attributes;
                    }
                }
                buffer.l("<" + name + attributes + ">");
                length = parameter.GetLength();
                if (length == 0)
                {
                    buffer.l("");
                }
                else
                {
                    if (valueFormat == 0)
                    {
                        string text = parameter.GetValueText();
                        text = EscapeXml(text, false);
                        buffer.l(text);
                    }
                    else
                    {
                        // In raw mode the value is copied in pieces of at most 65536 bytes. For
                        // example, 150000 bytes are copied as 65536, 65536 and 18928.
                        int offset = 0;
                        int chunk;
                        while (length > 0)
                        {
                            chunk = (length > 65536) ? 65536 : length;
                            buffer.B(parameter.GetBytes(offset, chunk));
                            length -= chunk;
                            offset += chunk;
                        }
                    }
                }
                buffer.l("</" + name + ">");
            }
            // The closing tag repeats the method prefix only when one is set, matching the opening
            // tag.
            if (methodPrefix.Length > 0)
            {
                buffer.l("</" + methodPrefix + ":");
            }
            else
            {
                buffer.l("</");
            }
            buffer.l(methodName + "></" + prefix + ":Body>");
            buffer.l("</" + prefix + ":Envelope>");
            this.jR(buffer.G());
        }
        /// <summary>
        /// Loads the reply from GetResponseContent into the parser, so md() is used when it has
        /// bytes.
        /// </summary>
        protected internal void LoadResponse()
        {
            this.parser.v(this.GetResponseContent(), false);
        }
        /// <summary>
        /// Loads the reply and throws error 173 when a Fault element exists, after setting the
        /// parser root to the fault. Otherwise the parameters are reset and one SoapParameter is
        /// added for each child of the Body's first element.
        /// </summary>
        protected internal void ParseFault()
        {
            this.LoadResponse();
            if (this.parser.lm("/Envelope/Body/Fault"))
            {
                this.parser.lt("/Envelope/Body/Fault");
                throw new PgpException(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
            }
            SetParamCount(0);
            // A Body with no first element returns with the parameter list left reset.
            if (!this.parser.li("/Envelope/Body/[1]"))
            {
                return;
            }
            int count, position;
            count = this.parser.oF().Count;
            // Children are visited from position 1 up to the count from oF(). The loop stops at
            // the first position that li cannot reach.
            for (position = 1; position <= count; position++)
            {
                if (!this.parser.li("/Envelope/Body/[1]/[" + position + "]"))
                {
                    break;
                }
                // The child's attributes are joined with single spaces as name="value" pairs and
                // stored as the parameter's attribute string.
                ModeListBuilder attributes = new ModeListBuilder();
                bool first = true;
                for (int index = 0; index < this.parser.hhg.Count; index++)
                {
                    XmlAttributeInfo attribute = (XmlAttributeInfo)this.parser.hhg[index];
                    if (!first)
                    {
                        attributes.qpR(' ');
                    }
                    attributes.qpR(attribute.G()).qpR("=\"").qpR(attribute.o()).qpR("\"");
                    first = false;
                }
                parameters.Add(new SoapParameter(this.parser.ow(), this.parser.om(), attributes.j()));
            }
        }
        public override void OnPrimitiveString(int index, string value)
        {
            if (component != null)
            {
                component.JV(index, value);
            }
        }
        public override void OnStructStart(string name, int index, string value, string extra)
        {
            if (component != null)
            {
                component.Rx(name, index, value);
            }
        }
        public override void OnBooleanArray(string name, bool[] values)
        {
            if (component != null)
            {
                component.JC(name, values);
            }
        }
        public override void OnIntValue(int index, string value)
        {
            base.OnIntValue(index, value);
            if (component != null)
            {
                component.JI(index, value);
            }
        }
        public override void OnStringPair(string name, string value)
        {
            if (component != null)
            {
                component.JF(name, value);
            }
        }
        public override void OnElement(string name, string prefix, string uri, string value, string text, bool flag)
        {
            if (component != null)
            {
                component.qq(name, prefix, uri, value, text, flag);
            }
        }
        /// <summary>
        /// Only level 1 is forwarded to the component. All other levels are dropped.
        /// </summary>
        public override void OnLevel(int level)
        {
            if (level == 1)
            {
                if (component != null)
                {
                    component.qqF(level);
                }
            }
        }
        /// <summary>
        /// Only index 1 is forwarded. The component gets eos[1].e(position) instead of the data
        /// argument.
        /// </summary>
        public override void OnBinary(int index, long position, byte[] data)
        {
            if (index == 1)
            {
                if (component != null)
                {
                    component.RM(index, position, eos[index].e(position));
                }
            }
        }
        public override void OnCount(int index)
        {
            if (index == 1)
            {
                if (component != null)
                {
                    component.qqC(index);
                }
            }
        }
        public override void OnNamedString(int index, string value)
        {
            if (component != null)
            {
                component.JR(index, value);
            }
        }
        public override void OnTypedString(int index, string name, string value)
        {
            if (component != null)
            {
                component.RS(index, name, value);
            }
        }
    }
    /// <summary>
    /// One named SOAP value, kept as UTF-8 bytes in a ResultBuffer, with an optional attribute
    /// string.
    /// </summary>
    internal sealed class SoapParameter : AmqpEndpoint
    {
        private string name;
        private ResultBuffer value = new ResultBuffer();
        private string attributes;
        public SoapParameter() : this("", "", "")
        {
        }
        public SoapParameter(string name, string text, string attributes)
        {
            this.name = name;
            value.e("UTF-8");
            value.v(text);
            this.attributes = attributes;
        }
        public string GetName()
        {
            string result = name;
            return result;
        }
        public string GetValueText()
        {
            string result = value.l();
            return result;
        }
        /// <summary>
        /// length is a count, so the second argument to c is the end index offset + length.
        /// </summary>
        public byte[] GetBytes(int offset, int length)
        {
            byte[] result = value.c(offset, offset + length);
            return result;
        }
        public int GetLength()
        {
            int result = value.h();
            return result;
        }
        public string GetRef()
        {
            string result = this.attributes;
            return result;
        }
        /// <summary>
        /// MemberwiseClone is shallow, so a clone shares the same value buffer as the original.
        /// </summary>
        public override object Clone()
        {
            object result = MemberwiseClone();
            return result;
        }
    }
}
