/*
 * Builds a SOAP envelope from a method name, a method namespace and a list of parameters, posts it
 * through the inherited HTTP client, and parses the reply back into the same parameter list.
 * Execute, GetRequestUrl and GetSslIncludeCertChain all go through RunStep to PerformAction.
 * PerformAction claims a per-instance busy marker under a shared lock, dispatches the action and
 * clears the marker in a finally block. ParseResponseParameters loads the received bytes into the
 * XmlStreamParser, and the Get... readers then navigate that same parser state. Transport
 * callbacks are forwarded to a TraceWriter when the owner is one.
 */
using SapConnector;
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace SapConnector
{
    internal class SoapRequest : HttpClient
    {
        /// <summary>
        /// Non-zero while PerformAction is running an action. It is read and written only under the
        /// HttpClient.abd lock, and a second action that finds it non-zero fails with code 168.
        /// </summary>
        private int currentAction = 0;
        /// <summary>
        /// Chooses how values are written and read. Format 0 escapes text. Format 1 uses text as is
        /// but escapes request attributes. Format 2, the default, copies request values in raw
        /// chunks and returns results as an XML fragment.
        /// </summary>
        private int valueFormat = 2;
        /// <summary>
        /// BuildRequest writes this on the Envelope as an attribute named by
        /// encodingStyleNamespacePrefix, only when it is non-empty.
        /// </summary>
        private string encodingStyleUri = "http://schemas.xmlsoap.org/soap/encoding/";

        private string headerXml = "";
        private string methodName = "";
        private string methodNamespace = "";
        private string soapAction = "";
        /// <summary>
        /// Value 1 selects the SOAP 1.2 envelope namespace, content type and fault paths. Any other
        /// value selects the 1.1 forms, but only 0 also gets a SOAPAction header.
        /// </summary>
        private int soapVersion = 0;
        /// <summary>
        /// Holds the request parameters before a send; ParseResponseParameters empties it and
        /// refills it with the response parameters.
        /// </summary>
        private ObjectList parameters = new ObjectList();

        private string methodNamespacePrefix = "m";
        private string encodingStyleNamespacePrefix = "encodingStyle";

        private string methodAttributes = "";

        private XmlStreamParser parser = null;
        private TraceWriter traceWriter = null;
        /// <summary>
        /// When false, Execute sends but does not parse the reply, so the parameter list still
        /// holds the request's entries.
        /// </summary>
        protected internal bool parseResponse = true;

        public SoapRequest(object owner, object context) : base(owner, context)
        {

            // Only a TraceWriter owner turns on the event forwarding below. Any other owner leaves
            // traceWriter null, and the callbacks then do nothing beyond NotifyFailure's base
            // call.
            bool notTrace = !(owner is TraceWriter);
            if (!notTrace)
            {
                this.traceWriter = (TraceWriter)owner;
            }
            base.SetTransferLimit(0L);
            this.parser = new XmlStreamParser(null, context);
            // Any RfcException2 from parser setup is swallowed, so construction succeeds even if
            // these settings are rejected.
            try
            {
                this.parser.SetTrackElements(true);
                this.parser.SetBuildDom(true);
                this.SetParameterCount(0);
            }
            catch (RfcException2)
            {
            }
            base.SetNonBlocking(false);
        }

        public override void Dispose2(bool disposing)
        {
            // The parser is disposed before the base class releases its own resources.
            bool noParser = this.parser == null;
            if (!noParser)
            {
                this.parser.Dispose();
            }
            base.Dispose2(disposing);
        }

        public string ResetTransfer()
        {
            // Converts IsUseNtlmV2() to text with CertificateEncoder.vL. ReadSetting returns this
            // text for the RequestPacket setting.
            string packet = CertificateEncoder.vL(this.IsUseNtlmV2());
            return packet;
        }

        /// <summary>
        /// Handles named settings in order. The four parser options go to the parser.
        /// MethodNamespacePrefix, EncodingStyleNamespacePrefix and MethodAttributes return their
        /// field when setting.hG() holds, and otherwise replace it with setting.hr(). XSubTree and
        /// RequestPacket are answered only when hG() holds. ParseResponse reads or sets its flag.
        /// Anything else, including XSubTree or RequestPacket when hG() is false, goes to the base
        /// class. A write returns an empty string.
        /// </summary>
        protected internal override string ReadSetting(ColumnContext setting)
        {
            string result;
            bool notParserSetting = !setting.f("IgnoreBadAttributePrefixes") && !setting.f("IgnoreBadElementPrefixes") && !setting.f("CacheContent") && !setting.f("PreserveWhitespace");
            if (!notParserSetting)
            {
                result = this.parser.GetPropertyValue(setting);
            }
            else if (setting.f("MethodNamespacePrefix"))
            {
                if (setting.hG())
                {
                    result = this.methodNamespacePrefix;
                }
                else
                {
                    this.methodNamespacePrefix = setting.hr();
                    result = "";
                }
            }
            else if (setting.f("EncodingStyleNamespacePrefix"))
            {
                if (setting.hG())
                {
                    result = this.encodingStyleNamespacePrefix;
                }
                else
                {
                    this.encodingStyleNamespacePrefix = setting.hr();
                    result = "";
                }
            }
            else if (setting.f("XSubTree") && setting.hG())
            {
                result = this.GetRawResponse();
            }
            else if (setting.f("RequestPacket") && setting.hG())
            {
                result = this.ResetTransfer();
            }
            else if (setting.f("MethodAttributes"))
            {
                if (setting.hG())
                {
                    result = this.methodAttributes;
                }
                else
                {
                    this.methodAttributes = setting.hr();
                    result = "";
                }
            }
            else if (setting.f("ParseResponse"))
            {
                if (setting.hG())
                {
                    // Concatenating the bool with "" gives "True" or "False".
                    result = this.parseResponse + "";
                }
                else
                {
                    this.parseResponse = setting.hW();
                    result = "";
                }
            }
            else
            {
                result = base.ReadSetting(setting);
            }
            return result;
        }

        public void GetRequestUrl()
        {
            // Action 3 builds the envelope into the post data without sending it.
            this.RunStep(3);
        }

        public void GetSslIncludeCertChain()
        {
            // Action 2 empties the post data, resets the parser, clears the parameter list and
            // then calls StartAction(4).
            this.RunStep(2);
        }

        public void Execute()
        {
            // Action 1 builds, sends, and parses the reply when parseResponse is set.
            this.RunStep(1);
        }

        public void AddParameter(string name, string value)
        {
            // Adds to the same list that ParseResponseParameters later empties and refills, so
            // parameters added before Execute are gone after a parsed reply.
            this.parameters.Add(new SoapParameter(name, value));
        }

        public void SetSoapAction(string action)
        {
            // A null action is stored as an empty string. A later SetMethodName or
            // SetMethodNamespace call can overwrite it.
            this.soapAction = ((action == null) ? "" : action);
        }

        public string GetReuseSslSession()
        {
            string name = this.methodName;
            return name;
        }

        /// <summary>
        /// When either the method name or the namespace is non-empty, soapAction is rebuilt as
        /// namespace#name, replacing any value from SetSoapAction. For example, namespace "urn:x"
        /// and name "Get" give "urn:x#Get". A custom action survives only if SetSoapAction is
        /// called after both setters.
        /// </summary>
        public void SetMethodName(string name)
        {
            this.methodName = ((name == null) ? "" : name);
            bool noAction = this.methodNamespace.Length <= 0 && !(this.methodName.Length > 0);
            if (!noAction)
            {
                this.soapAction = string.Concat(new string[]
                {
                    this.methodNamespace,
                    "#",
                    this.methodName
                });
            }
        }

        public void SetMethodNamespace(string uri)
        {
            // Uses the same rebuild rule as SetMethodName, so once both are set the action is
            // namespace#name whatever order the two calls came in.
            this.methodNamespace = ((uri == null) ? "" : uri);
            bool noAction = this.methodNamespace.Length <= 0 && !(this.methodName.Length > 0);
            if (!noAction)
            {
                this.soapAction = string.Concat(new string[]
                {
                    this.methodNamespace,
                    "#",
                    this.methodName
                });
            }
        }

        public int GetCloseStreamAfterTransfer()
        {
            // Returns soapVersion; every version-dependent method reads the version through this
            // call.
            int version = this.soapVersion;
            return version;
        }

        public string GetRawResponse()
        {
            // Returns the parser's GetCurrentName(). ReadSetting returns it for the XSubTree
            // setting.
            string name = this.parser.GetCurrentName();
            return name;
        }

        public ObjectList GetResultParameters()
        {
            // Returns the parser's namespace list; GetEnvelopePrefix scans it for an existing
            // prefix bound to the envelope namespace.
            ObjectList namespaces = this.parser.GetNamespaces();
            return namespaces;
        }

        public ObjectList ReleaseAndNotify()
        {
            // Returns the live list rather than a copy, so changes made through it affect the next
            // BuildRequest.
            ObjectList list = this.parameters;
            return list;
        }

        public int ClearEventTarget()
        {
            int count = this.parameters.Y();
            return count;
        }

        private void SetParameterCount(int count)
        {
            // Rejects negative values with code 202 before calling the list's x(). Every call in
            // this class passes 0.
            bool valid = count >= 0;
            if (!valid)
            {
                throw new RfcException2(202, "SOAPParamCount must be greater than or equal to 0.");
            }
            this.parameters.x(count);
        }

        public string IsIPv6Enabled()
        {
            byte[] received = this.GetTransferredData();
            // Uses the received bytes when there are any and otherwise falls back to
            // IsUseNtlmV2(). LoadResponse parses this text.
            string text = CertificateEncoder.vL((received.Length != 0) ? received : this.IsUseNtlmV2());
            return text;
        }

        public void SetValueFormat(int format)
        {
            this.valueFormat = format;
        }

        public int GetContentType()
        {
            int count = this.parser.GetChildNodes().Y();
            return count;
        }

        public string GetResultName()
        {
            string name = this.parser.GetNodeName();
            return name;
        }

        public bool SetSourceFilePath(string path)
        {
            // Only tests whether the parser can select path. SelectResponsePath moves the parser
            // there, after which GetResultName and GetResultValue read that node.
            bool found = this.parser.CanSelectPath(path);
            return found;
        }

        public void SelectResponsePath(string path)
        {
            this.parser.ValidateXPath(path);
        }

        /// <summary>
        /// Reads the node the parser is on. Format 0 returns its GetNodeNamespace() text escaped
        /// without quote escaping, format 1 returns that text unchanged, and format 2 wraps it
        /// through GetResultXml. Any other format returns an empty string.
        /// </summary>
        public string GetResultValue()
        {
            string value = "";
            switch (this.valueFormat)
            {
                case 0:
                    value = SoapRequest.EscapeXml(this.parser.GetNodeNamespace(), false);
                    break;
                case 1:
                    value = this.parser.GetNodeNamespace();
                    break;
                case 2:
                    value = this.GetResultXml();
                    break;
            }
            string result = value;
            return result;
        }

        /// <summary>
        /// Gives &lt;name&gt;text&lt;/name&gt; when the node text is non-empty and &lt;name/&gt;
        /// otherwise; the text is inserted without escaping. For example, name Total with text 12
        /// gives &lt;Total&gt;12&lt;/Total&gt;.
        /// </summary>
        public string GetResultXml()
        {
            string xml;
            bool hasContent = this.parser.GetNodeNamespace().Length > 0;
            if (hasContent)
            {
                string[] parts = new string[7];
                parts[0] = "<";
                parts[1] = this.parser.GetNodeName();
                parts[2] = ">";
                parts[3] = this.parser.GetNodeNamespace();
                parts[4] = "</";
                parts[5] = this.parser.GetNodeName();
                parts[6] = ">";
                xml = string.Concat(parts);
            }
            else
            {
                xml = "<" + this.parser.GetNodeName() + "/>";
            }
            return xml;
        }

        public string GetEnvelopeNamespace()
        {
            string envelopeNamespace;
            int version = this.GetCloseStreamAfterTransfer();
            // GetEnvelopePrefix and BuildRequest use the same value to find and declare the
            // envelope namespace.
            if (version != 1)
            {
                envelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
            }
            else
            {
                envelopeNamespace = "http://www.w3.org/2003/05/soap-envelope";
            }
            return envelopeNamespace;
        }

        public string GetContentType2()
        {
            string contentType;
            int version = this.GetCloseStreamAfterTransfer();
            if (version != 1)
            {
                contentType = "text/xml;charset=UTF-8";
            }
            else
            {
                // For version 1 the action travels inside the content type. For example, action
                // urn:x#Get gives application/soap+xml; action="urn:x#Get";charset=UTF-8, and no
                // SOAPAction header is added.
                contentType = "application/soap+xml; action=\"" + this.soapAction + "\";charset=UTF-8";
            }
            return contentType;
        }

        public void RunStep(int action)
        {
            this.PerformAction(action);
        }

        /// <summary>
        /// Replaces &amp;, &lt; and &gt; with entities always, and the double quote only when
        /// escapeQuotes is set. Every other character, including the apostrophe, goes to the
        /// builder unchanged.
        /// </summary>
        private static string EscapeXml(string text, bool escapeQuotes)
        {
            TextBuilder builder = new TextBuilder();
            int index = 0;
            while (index < text.Length)
            {
                char current = text[index];
                switch (current)
                {
                    case '"':
                        if (escapeQuotes)
                        {
                            builder.mC("&quot;");
                        }
                        else
                        {
                            builder.mC(current);
                        }
                        break;
                    case '&':
                        builder.mC("&amp;");
                        break;
                    case '<':
                        builder.mC("&lt;");
                        break;
                    case '>':
                        builder.mC("&gt;");
                        break;
                    default:
                        builder.mC(current);
                        break;
                }
                index++;
            }
            string escaped = builder.H();
            return escaped;
        }

        private void PerformAction(int action)
        {
            RfcException2 failure;
            bool lockTaken, busyLockTaken;
            // Action 0 goes straight to k() without the busy check. Any other action must first
            // claim the busy marker under HttpClient.abd. That lock object is static, so it is
            // shared by all instances. The base transfer state is reset once the marker is
            // claimed.
            bool flag = action == 0;
            object lockObject = null;
            if (flag)
            {
                ((IMessagePump)this).k();
            }
            else
            {
                busyLockTaken = false;
                try
                {
                    Monitor.Enter(lockObject = HttpClient.abd, ref busyLockTaken);
                    flag = this.currentAction != 0;
                    if (flag)
                    {
                        // Thrown inside the first try, so the finally below still releases the
                        // lock. The outer finally that clears currentAction is never entered, so
                        // the running action keeps its marker.
                        throw new RfcException2(168, "Busy performing current operation.");
                    }
                    base.ResetTransfer();
                    this.currentAction = action;
                }
                finally
                {
                    flag = !busyLockTaken;
                    if (!flag)
                    {
                        Monitor.Exit(lockObject);
                    }
                }
                try
                {
                    try
                    {
                        switch (action)
                        {
                            case 1:
                                this.BuildRequest();
                                try
                                {
                                    // On a send failure with code 151 and a reply content type
                                    // containing "xml", the received data is parsed so that
                                    // GetFaultCode and GetFaultString have a parsed reply to read.
                                    // If that parse throws, for example code 173 for a Fault
                                    // element, that exception replaces the original one.
                                    this.StartAction(2);
                                }
                                catch (RfcException2 sendError)
                                {
                                    failure = sendError;
                                    flag = failure.N() == 151;
                                    if (flag)
                                    {
                                        flag = this.GetResponseContentType().IndexOf("xml") >= 0;
                                        if (flag)
                                        {
                                            this.SetPostData(this.GetTransferredData());
                                            this.ParseResponseParameters();
                                        }
                                    }
                                    throw failure;
                                }
                                flag = this.parseResponse;
                                if (flag)
                                {
                                    this.ParseResponseParameters();
                                }
                                break;
                            case 2:
                                this.SetPostData(EmptyBuffers.L);
                                this.parser.ResetParser();
                                this.SetParameterCount(0);
                                this.StartAction(4);
                                break;
                            case 3:
                                this.BuildRequest();
                                break;
                            case 4:
                                try
                                {
                                    this.StartAction(2);
                                }
                                catch (RfcException2 sendError)
                                {
                                    failure = sendError;
                                    flag = failure.N() == 151;
                                    if (flag)
                                    {
                                        flag = this.GetResponseContentType().IndexOf("xml") >= 0;
                                        if (flag)
                                        {
                                            this.SetPostData(this.GetTransferredData());
                                            this.ParseResponseParameters();
                                        }
                                    }
                                    throw failure;
                                }
                                // After a successful send the post data is emptied, unlike case 1,
                                // which leaves the built request in place.
                                this.SetPostData(EmptyBuffers.L);
                                break;
                            case 5:
                                this.ParseResponseParameters();
                                break;
                        }
                    }
                    catch (RfcException2 error)
                    {
                        // Any RfcException2 from the dispatched action ends here: the post data is
                        // emptied and the error is passed to l().
                        this.SetPostData(EmptyBuffers.L);
                        this.l(error);
                    }
                }
                finally
                {
                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(lockObject = HttpClient.abd, ref lockTaken);
                        // Cleared whether the action succeeded or failed, so the instance accepts
                        // the next action. If base.abb is set and its N() is 201, TryDisconnect
                        // runs before w() is called.
                        this.currentAction = 0;
                        flag = base.abb != null;
                        if (flag)
                        {
                            flag = base.abb.N() == 201;
                            if (flag)
                            {
                                this.TryDisconnect();
                            }
                            ((EmptyBuffers)this).w();
                        }
                    }
                    finally
                    {
                        flag = !lockTaken;
                        if (!flag)
                        {
                            Monitor.Exit(lockObject);
                        }
                    }
                }
            }
        }

        protected internal override void OnBuildHeaders(TextBuilder headers)
        {
            // Only version 0 adds a SOAPAction header, and it is sent even when soapAction is
            // empty.
            bool addAction = this.GetCloseStreamAfterTransfer() == 0;
            if (addAction)
            {
                headers.mC("SOAPAction: " + this.soapAction + "\r\n");
            }
        }

        /// <summary>
        /// Returns binding.j() of the first namespace binding for which
        /// CertificateEncoder.qr(envelopeNamespace, binding.o()) holds, and SOAP-ENV if none does.
        /// The list is fetched again on every pass of the loop.
        /// </summary>
        private string GetEnvelopePrefix()
        {
            string envelopeNamespace = this.GetEnvelopeNamespace();
            int index = 0;
            while (index < this.GetResultParameters().Y())
            {
                NamespaceBinding binding = (NamespaceBinding)this.GetResultParameters().d(index);
                bool matches = CertificateEncoder.qr(envelopeNamespace, binding.o());
                if (matches)
                {
                    return binding.j();
                }
                index++;
            }
            return "SOAP-ENV";
        }

        /// <summary>
        /// Throws 171 or 172 before writing anything when the method name or namespace is empty.
        /// The envelope is collected in a UTF-8 ByteBuffer and passed to SetPostData only at the
        /// end, so a failure part-way leaves the earlier post data in place.
        /// </summary>
        protected internal void BuildRequest()
        {
            bool flag = this.methodName.Length == 0;
            if (flag)
            {
                throw new RfcException2(171, "No method name. Please specify a valid MethodName.");
            }
            flag = this.methodNamespace.Length == 0;
            if (flag)
            {
                throw new RfcException2(172, "No method URI. Please specify a valid MethodURI.");
            }
            flag = CertificateEncoder.vO(base.GetContentType());
            if (flag)
            {
                this.SetContentType(this.GetContentType2());
            }
            string prefix = this.GetEnvelopePrefix();
            string envelopeNamespace = this.GetEnvelopeNamespace();
            ByteBuffer buffer = new ByteBuffer();
            buffer.SetEncoding("UTF-8");
            buffer.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            string[] array = new string[7];
            array[0] = "<";
            array[1] = prefix;
            array[2] = ":Envelope xmlns:";
            array[3] = prefix;
            array[4] = "=\"";
            array[5] = envelopeNamespace;
            array[6] = "\"";
            buffer.AppendText(string.Concat(array));
            flag = this.encodingStyleUri.Length > 0;
            if (flag)
            {
                array = new string[7];
                array[0] = " ";
                array[1] = prefix;
                array[2] = ":";
                array[3] = this.encodingStyleNamespacePrefix;
                array[4] = "=\"";
                array[5] = this.encodingStyleUri;
                array[6] = "\"";
                buffer.AppendText(string.Concat(array));
            }
            int index = 0;
            // Namespace declarations held by the parser are copied onto the Envelope, except
            // bindings for which binding.w(envelopeNamespace) is true.
            while (index < this.parser.GetNamespaceCount())
            {
                NamespaceBinding binding = this.parser.GetNamespaceAt(index);
                flag = binding.w(envelopeNamespace);
                if (!flag)
                {
                    array = new string[]
                    {
                        " xmlns:",
                        binding.j(),
                        "=\"",
                        binding.o(),
                        "\""
                    };
                    buffer.AppendText(string.Concat(array));
                }
                index++;
            }
            buffer.AppendText(">");
            flag = this.headerXml.Length > 0;
            if (flag)
            {
                array = new string[]
                {
                    "<",
                    prefix,
                    ":Header>",
                    this.headerXml,
                    "</",
                    prefix,
                    ":Header>"
                };
                buffer.AppendText(string.Concat(array));
            }
            buffer.AppendText("<" + prefix + ":Body><");
            flag = this.methodNamespacePrefix.Length > 0;
            if (flag)
            {
                buffer.AppendText(this.methodNamespacePrefix + ":");
            }
            buffer.AppendText(this.methodName);
            flag = this.methodNamespace.Length > 0;
            if (flag)
            {
                buffer.AppendText("");
                flag = this.methodNamespacePrefix.Length > 0;
                if (flag)
                {
                    buffer.AppendText(":" + this.methodNamespacePrefix);
                }
                buffer.AppendText(string.Concat(new string[]
                {
                    "=\"",
                    this.methodNamespace,
                    "\""
                }));
            }
            // Method attributes are appended as given, with one space added first when they do not
            // already start with one; for example, id="1" becomes id="1" preceded by a space. A
            // null or empty value adds nothing.
            flag = (this.methodAttributes == null || !(this.methodAttributes.Length > 0));
            if (!flag)
            {
                flag = this.methodAttributes.StartsWith(" ");
                if (!flag)
                {
                    buffer.AppendText(" ");
                }
                buffer.AppendText(this.methodAttributes);
            }
            buffer.AppendText(">");
            index = 0;
            while (index < this.parameters.Y())
            {
                SoapParameter parameter = (SoapParameter)this.parameters.M(index);
                flag = parameter != null;
                if (flag)
                {
                    // Null names and null attributes become empty strings. Non-empty attributes
                    // are escaped, quotes included, only in format 1, and always get one leading
                    // space.
                    string name = parameter.s();
                    flag = name == null;
                    if (flag)
                    {
                        name = "";
                    }
                    string attributes = parameter.I();
                    bool check = attributes == null;
                    if (check)
                    {
                        attributes = "";
                    }
                    else
                    {
                        check = (attributes.Length > 0);
                        if (check)
                        {
                            check = (this.valueFormat == 1);
                            if (check)
                            {
                                attributes = SoapRequest.EscapeXml(attributes, true);
                            }
                            attributes = " " + attributes;
                        }
                    }
                    buffer.AppendText(string.Concat(new string[]
                    {
                        "<",
                        name,
                        attributes,
                        ">"
                    }));
                    // When f() returns 0 no content is written, giving <name></name>. Format 0
                    // writes the escaped text of Y(). Other formats copy I(offset, chunk) in
                    // pieces of at most 65536 without escaping; for example, 150000 gives 65536,
                    // 65536 and 18928.
                    int valueLength = parameter.f();
                    check = (valueLength == 0);
                    if (check)
                    {
                        buffer.AppendText("");
                    }
                    else
                    {
                        check = (this.valueFormat == 0);
                        if (check)
                        {
                            string value = parameter.Y();
                            value = SoapRequest.EscapeXml(value, false);
                            buffer.AppendText(value);
                        }
                        else
                        {
                            int offset = 0;
                            int remaining = valueLength;
                            while (remaining > 0)
                            {
                                int chunk = (remaining > 65536) ? 65536 : remaining;
                                buffer.Append(parameter.I(offset, chunk));
                                remaining -= chunk;
                                offset += chunk;
                            }
                        }
                    }
                    buffer.AppendText(string.Concat(new string[]
                    {
                        "</",
                        name,
                        ">"
                    }));
                }
                index++;
            }
            // The closing tag uses the same prefix rule as the opening tag, so the method element
            // stays balanced.
            flag = (this.methodNamespacePrefix.Length > 0);
            if (flag)
            {
                buffer.AppendText("</" + this.methodNamespacePrefix + ":");
            }
            else
            {
                buffer.AppendText("</");
            }
            buffer.AppendText(string.Concat(new string[]
            {
                this.methodName,
                "></",
                prefix,
                ":Body>"
            }));
            buffer.AppendText(string.Concat(new string[]
            {
                "</",
                prefix,
                ":Envelope>"
            }));
            this.SetPostData(buffer.ToArray());
        }

        protected internal void LoadResponse()
        {
            // Parses whatever IsIPv6Enabled returns: the received bytes, or the IsUseNtlmV2()
            // bytes when nothing was received.
            this.parser.ParseFragment(this.IsIPv6Enabled(), false);
        }

        /// <summary>
        /// Checks for a Fault element first. If one is found, the parser is left on it and code 173
        /// is thrown, so the parameter list keeps its earlier contents. Otherwise the list is
        /// emptied and refilled with one SoapParameter per child of the Body's first element, in
        /// document order, using 1-based positions. The loop bound is GetChildNodes().Y(), read
        /// once after the first element is selected.
        /// </summary>
        protected internal void ParseResponseParameters()
        {
            this.LoadResponse();
            bool isFault = this.parser.CanSelectPath("/Envelope/Body/Fault");
            if (isFault)
            {
                this.parser.ValidateXPath("/Envelope/Body/Fault");
                throw new RfcException2(173, "SOAP Fault. See the FaultCode or FaultString property for details.");
            }
            this.SetParameterCount(0);
            this.parser.ValidateXPath("/Envelope/Body/[1]");
            int count = this.parser.GetChildNodes().Y();
            int position = 1;
            while (position <= count)
            {
                this.parser.ValidateXPath(string.Concat(new object[]
                {
                    "/Envelope/Body/[1]/[",
                    position,
                    "]"
                }));
                TextBuilder attributes = new TextBuilder();
                bool first = true;
                int index = 0;
                // Each entry in pendingAttributes is written as w()="M()", with single spaces
                // between entries; for example, two entries give a="1" b="2". Values are not
                // escaped.
                while (index < this.parser.pendingAttributes.Y())
                {
                    SecurityToken attribute = (SecurityToken)this.parser.pendingAttributes.M(index);
                    bool notFirst = !first;
                    if (notFirst)
                    {
                        attributes.mC(' ');
                    }
                    attributes.mC(attribute.w()).mC("=\"").mC(attribute.M()).mC("\"");
                    first = false;
                    index++;
                }
                this.parameters.Add(new SoapParameter(this.parser.GetNodeName(), this.parser.GetNodeNamespace(), attributes.H()));
                position++;
            }
        }

        /// <summary>
        /// Version 1 reads Code/Value and, if present, appends a space and the value found at
        /// ../Subcode/Value relative to it; for example, Sender with a subcode BadInput gives
        /// "Sender BadInput". Other versions read faultcode. An empty string means no code was
        /// found.
        /// </summary>
        public string GetFaultCode()
        {
            string code = "";
            int version = this.GetCloseStreamAfterTransfer();
            if (version != 1)
            {
                bool found = this.parser.CanSelectPath("/Envelope/Body/Fault/faultcode");
                if (found)
                {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/faultcode");
                    code = this.parser.GetNodeNamespace();
                }
            }
            else
            {
                bool found = this.parser.CanSelectPath("/Envelope/Body/Fault/Code/Value");
                if (found)
                {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/Code/Value");
                    code = this.parser.GetNodeNamespace();
                    found = this.parser.CanSelectPath("../Subcode/Value");
                    if (found)
                    {
                        this.parser.ValidateXPath("../Subcode/Value");
                        code = code + " " + this.parser.GetNodeNamespace();
                    }
                }
            }
            string text = code;
            return text;
        }

        /// <summary>
        /// Returns as soon as the text is found. With no fault element, or before any response, the
        /// result is an empty string.
        /// </summary>
        public string GetFaultString()
        {
            int version = this.GetCloseStreamAfterTransfer();
            string result;
            if (version != 1)
            {
                bool found = this.parser.CanSelectPath("/Envelope/Body/Fault/faultstring");
                if (found)
                {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/faultstring");
                    result = this.parser.GetNodeNamespace();
                    return result;
                }
            }
            else
            {
                bool found = this.parser.CanSelectPath("/Envelope/Body/Fault/Reason/Text");
                if (found)
                {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/Reason/Text");
                    result = this.parser.GetNodeNamespace();
                    return result;
                }
            }
            result = "";
            return result;
        }

        /// <summary>
        /// Completion, status, redirect, header, cookie and error notifications each go to one
        /// TraceWriter method when a trace writer is attached.
        /// </summary>
        public override void NotifyCompletion(int code, string description)
        {
            bool hasTrace = this.traceWriter != null;
            if (hasTrace)
            {
                this.traceWriter.I(code, description);
            }
        }

        public override void NotifyStatus(string host, int port, string status, string extra)
        {
            bool hasTrace = this.traceWriter != null;
            if (hasTrace)
            {
                // Only host, port and status are forwarded; extra is not passed on.
                this.traceWriter.Y(host, port, status);
            }
        }

        public override void FireRedirectEvent(string location, bool[] accept)
        {
            bool hasTrace = this.traceWriter != null;
            if (hasTrace)
            {
                this.traceWriter.u(location, accept);
            }
        }

        public override void NotifyFailure(int code, string description)
        {
            // Unlike the other callbacks, the base handler runs first whether or not a trace
            // writer is attached.
            base.NotifyFailure(code, description);
            bool hasTrace = this.traceWriter != null;
            if (hasTrace)
            {
                this.traceWriter.w(code, description);
            }
        }

        public override void FireHeaderEvent(string field, string value)
        {
            bool hasTrace = this.traceWriter != null;
            if (hasTrace)
            {
                this.traceWriter.E(field, value);
            }
        }

        public override void FireCookieEvent(string name, string value, string expires, string domain, string path, bool secure)
        {
            bool hasTrace = this.traceWriter != null;
            if (hasTrace)
            {
                this.traceWriter.i(name, value, expires, domain, path, secure);
            }
        }

        public override void OnProgress(int direction)
        {
            // Progress, block and end events are forwarded only for direction 1; other directions
            // are ignored.
            bool receiving = direction == 1;
            if (receiving)
            {
                receiving = (this.traceWriter != null);
                if (receiving)
                {
                    this.traceWriter.P(direction);
                }
            }
        }

        public override void OnBlockReceived(int direction, long position, byte[] data)
        {
            bool receiving = direction == 1;
            if (receiving)
            {
                receiving = (this.traceWriter != null);
                if (receiving)
                {
                    // The trace writer receives Chunks[direction].f(position) rather than the data
                    // argument.
                    this.traceWriter.h(direction, position, Chunks[direction].f(position));
                }
            }
        }

        public override void OnEnd(int direction)
        {
            bool receiving = direction == 1;
            if (receiving)
            {
                receiving = (this.traceWriter != null);
                if (receiving)
                {
                    this.traceWriter.H(direction);
                }
            }
        }

        public override void NotifyError(int code, string description)
        {
            bool hasTrace = this.traceWriter != null;
            if (hasTrace)
            {
                this.traceWriter.J(code, description);
            }
        }
    }
}
