/*
 * Runs HTTP calls and authorization setup from values in a request context, and defines plain data
 * holders for a schema model. AuthorizeRequest checks settings, fills defaults on a session and
 * passes both on. JsonRequestHandler posts a JSON body through a ContentKind client and receives
 * the response through its own callback methods, feeding status-200 data to an optional JsonFormat
 * recorder; LoginHandler and LogoutHandler build their URLs on top of it. ResponseContentReader is
 * another callback receiver that tracks status, charset and version headers, decodes body bytes
 * and forwards characters to its sink. Errors raised inside callbacks are stored in a field and
 * thrown or read once the transfer is over, not thrown from the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Compression
{
    /// <summary>
    /// Checks the authorization settings held in the context, fills defaults into the session built
    /// from it, and then hands session and context to AuthTokenHelper.e.
    /// </summary>
    class AuthorizeRequest : IRequestPart
    {
        /// <summary>
        /// Returns an empty label, as GetLabel does in every request part in this file.
        /// </summary>
        public string GetLabel()
        {
            string label = "";
            return label;
        }
        /// <summary>
        /// Every check runs before the session is built, so a rejected value throws BatchException
        /// before any default is written or AuthTokenHelper.e is reached.
        /// </summary>
        public void ValidateParameters(IRequestContext context)
        {
            AuthSession session;
            // authorize_url and client_id are rejected when Ts holds for their value; each
            // enumerated setting below works the other way and passes when Ts holds or HV matches
            // one listed choice.
            if (StringUtil.Ts(context.xx("authorize_url")))
            throw new BatchException("authorize_url is required");
            if (StringUtil.Ts(context.xx("client_id")))
            throw new BatchException("client_id is required");
            // For example, a version of 2.0 passes, while 3.0 fails both HV tests and throws with
            // the list of allowed values.
            if (!(StringUtil.Ts(context.xx("version"))||StringUtil.HV(context.xx("version"), "1.0")||StringUtil.HV(context.xx("version"), "2.0")))
            throw new BatchException("version should be set to one of these values: 1.0,2.0");
            if (!(StringUtil.Ts(context.xx("sign_method"))||StringUtil.HV(context.xx("sign_method"), "HMAC-SHA1")||StringUtil.HV(context.xx("sign_method"), "RSA-SHA1")||StringUtil.HV(context.xx("sign_method"), "PLAINTEXT")))
            throw new BatchException("sign_method should be set to one of these values: HMAC-SHA1,RSA-SHA1,PLAINTEXT");
            if (!(StringUtil.Ts(context.xx("grant_type"))||StringUtil.HV(context.xx("grant_type"), "Code")||StringUtil.HV(context.xx("grant_type"), "Implicit")))
            throw new BatchException("grant_type should be set to one of these values: Code,Implicit");
            if (!(StringUtil.Ts(context.xx("proxy_auto"))||StringUtil.HV(context.xx("proxy_auto"), "TRUE")||StringUtil.HV(context.xx("proxy_auto"), "FALSE")))
            throw new BatchException("proxy_auto should be set to one of these values: TRUE,FALSE");
            if (!(StringUtil.Ts(context.xx(""))||StringUtil.HV(context.xx(""), "BASIC")||StringUtil.HV(context.xx(""), "DIGEST")||StringUtil.HV(context.xx(""), "PROPRIETARY")||StringUtil.HV(context.xx(""), "NONE")||StringUtil.HV(context.xx(""), "NTLM")||StringUtil.HV(context.xx(""), "NEGOTIATE")))
            throw new BatchException("proxy_authscheme should be set to one of these values: BASIC,DIGEST,PROPRIETARY,NONE,NTLM,NEGOTIATE");
            if (!(StringUtil.Ts(context.xx("proxy_ssltype"))||StringUtil.HV(context.xx("proxy_ssltype"), "AUTO")||StringUtil.HV(context.xx("proxy_ssltype"), "ALWAYS")||StringUtil.HV(context.xx("proxy_ssltype"), "NEVER")||StringUtil.HV(context.xx("proxy_ssltype"), "TUNNEL")))
            throw new BatchException("proxy_ssltype should be set to one of these values: AUTO, ALWAYS, NEVER, TUNNEL");
            if (!(StringUtil.Ts(context.xx("firewall_type"))||StringUtil.HV(context.xx("firewall_type"), "NONE")||StringUtil.HV(context.xx("firewall_type"), "TUNNEL")||StringUtil.HV(context.xx("firewall_type"), "SOCKS4")||StringUtil.HV(context.xx("firewall_type"), "SOCKS5")))
            throw new BatchException("firewall_type should be set to one of these values: NONE,TUNNEL,SOCKS4,SOCKS5");
            // Defaults are written only where the session getter's value passes Ts, so any setting
            // the caller supplied is kept as it is.
            session = AuthSession.ri(context);
            if (StringUtil.Ts(session.HY()))
            session.a("1.0");
            if (StringUtil.Ts(session.HH()))
            session.a("");
            if (StringUtil.Ts(session.tV()))
            session.vG("CODE");
            if (StringUtil.Ts(session.Lx()))
            session.rW("FALSE");
            if (StringUtil.Ts(session.Ld()))
            session.rs("BASIC");
            if (StringUtil.Ts(session.LM()))
            session.ro("AUTO");
            if (StringUtil.Ts(session.LJ()))
            session.rP("NONE");
            // This call is reached only after every check above has passed; false is its last
            // argument.
            AuthTokenHelper.e(session, context, false);
        }
    }

    /// <summary>
    /// Sends one JSON HTTP request per Send call and receives the response by registering itself
    /// with the client; among the callbacks only OnData does any work.
    /// </summary>
    class JsonRequestHandler : IRequestPart, IResponseSink, Pf, PV
    {
        /// <summary>
        /// Replaced on every Send; subclasses read it after Send returns, for example to read the
        /// response headers.
        /// </summary>
        protected internal ContentKind client = null;
        /// <summary>
        /// Created once per handler; each accepted OnData chunk is added with i, and the result of
        /// c is passed to the recorder.
        /// </summary>
        protected internal uR responseBuffer = new uR();
        /// <summary>
        /// Stays null when Send is told to skip recording, and OnData then ignores all data.
        /// </summary>
        private JsonFormat recorder = null;
        /// <summary>
        /// Holds the CodedException caught in OnData; once it is set, later chunks are skipped, and
        /// Send rethrows it wrapped in BatchException.
        /// </summary>
        private System.Exception failure = null;
        public void Send(IRequestContext context, string postData, string method, string url, IAggregateSink sink, bool skipRecording, bool keepAlive)
        {
            HttpRequest request;
            // The request is built from context.MK() and the URI that UriFormatter.ji derives from
            // the context, then marked as JSON and pointed at url.
            request = new HttpRequest(context.MK(), UriFormatter.ji(context));
            request.VX(keepAlive);
            request.Vn("application/json");
            request.gk(url);
            // The handler is passed to client.i so that its callback methods can receive the
            // response that X produces.
            client = new ContentKind(request);
            client.P(postData);
            client.i(this);
            // The recorder must be ready before X runs, because OnData checks it while the
            // transfer is under way.
            if (!skipRecording)
            {
                recorder = new JsonFormat(context);
                recorder.h(true);
                recorder.j(JsonFormat.afn);
                recorder.o(false);
                recorder.Ke(false);
                if (sink != null)
                recorder.f(sink);
                recorder.a(new ColumnSchema(), "/json", true);
            }
            // The finally block makes client.k run even when X throws; in that case recorder.m and
            // the failure check below are never reached.
            try
            {
                client.X(method);
            }
            finally
            {
                client.k();
            }
            // Runs only after the transfer has ended, so the recorder has seen every accepted
            // chunk.
            if (recorder != null)
            recorder.m();
            // A failure caught inside a callback comes out here, after cleanup, not from the
            // callback itself.
            if (failure != null)
            throw new BatchException(failure);
        }
        /// <summary>
        /// Sends with no sink, recording skipped and keep-alive off, so OnData drops every chunk
        /// and nothing from the body is kept.
        /// </summary>
        public void Execute(IRequestContext context)
        {
            Send(context, context.xx("postdata"), context.xx("requesttype"), context.xx("url"), null, true, false);
        }
        /// <summary>
        /// These callbacks are left empty; headers, status and warnings are not acted on here.
        /// </summary>
        public void OnErrorText(int code, string text){}
        public void OnHeaderInfo(string name, int code, string text){}
        public void OnStatusText(int code, string text){}
        public void OnCompleted(int state){}
        public void OnWarning(int code, string text){}
        public void OnHeaderValue(string name, string value){}
        public void OnDetail(int code, string name, string text){}
        public void OnFlags(string name, bool[] flags){}
        public void OnRecord(string name, string value, string text, string kind, string extra, bool flag){}
        public void OnBuffer(byte[] data, string name, string value, string text, bool[] flags){}
        public void OnName(string name){}
        public void OnCode(int code){}
        public void OnItem(string name, int code, string text){}
        /// <summary>
        /// A chunk is used only when a recorder exists, no failure has been stored, state is 1 and
        /// the client reports status 200; for example, a 404 or 201 response is dropped without
        /// setting a failure.
        /// </summary>
        public void OnData(int state, long position, int length, byte[] data)
        {
            bool complete = (recorder != null && failure == null && state == 1 && client.f() == 200);
            if (complete)
            {
                try
                {
                    responseBuffer.i(data);
                    recorder.e(responseBuffer.c());
                }
                catch (CodedException ex)
                {
                    failure = ex;
                }
            }
        }
        public void OnEvent(BatchResponse response){}
        public string GetLabel()
        {
            string label = "";
            return label;
        }
    }

    /// <summary>
    /// Redeclaring IRequestPart makes this class's public Execute the interface method, since the
    /// base Execute is not virtual and is only hidden.
    /// </summary>
    class LoginHandler : JsonRequestHandler, IRequestPart
    {
        public void Execute(IRequestContext context)
        {
            string url = context.xx("url");
            if (url != null)
            {
                if (!url.EndsWith("/"))
                url += "/";
            }
            url += "Login";
            // The outer braces are added around kk's result rather than written into the format
            // text.
            string format = "\"CompanyDB\": \"{0}\", \"UserName\": \"{1}\", \"Password\": \"{2}\"";
            // JavaScriptStringEncode escapes quotes, backslashes and control characters, so a
            // password containing a double quote cannot break the JSON body.
            string[] values = {System.Web.HttpUtility.JavaScriptStringEncode(context.xx("companydb")), System.Web.HttpUtility.JavaScriptStringEncode(context.xx("user")), System.Web.HttpUtility.JavaScriptStringEncode(context.xx("password"))};
            // Recording is on with no sink and keep-alive on, so the login response body goes
            // through the recorder.
            Send(context, "{" + StringUtil.kk(format, values) + "}", "POST", url, null, false, true);
            // Joins each name=value pair from the client's collection i(); a CRLF goes before an
            // entry only when cookies.j() is above zero.
            DecimalBuilder cookies = new DecimalBuilder();
            ColumnSchema headers = client.i();
            KeyEnumerator keys = headers.e();
            while (keys.SO())
            {
                string name = (string)keys.MZ();
                cookies.dt(cookies.j() > 0 ? "\r\n" : "").dt(string.Concat(name, "=", headers.w(name)));
            }
            // The joined pairs are stored under cookies in the context before MC is called.
            context.pO("cookies", cookies.ToString());
            context.MC();
        }
        public string GetLabel()
        {
            string label = "";
            return label;
        }
    }

    /// <summary>
    /// Builds the URL the same way as LoginHandler, ending in Logout, and posts an empty body with
    /// recording on and keep-alive off.
    /// </summary>
    class LogoutHandler : JsonRequestHandler, IRequestPart
    {
        public void Execute(IRequestContext context)
        {
            string url = context.xx("url");
            if (url != null)
            {
                if (!url.EndsWith("/"))
                url += "/";
            }
            url += "Logout";
            Send(context, "", "POST", url, null, false, false);
        }
        public string GetLabel()
        {
            string label = "";
            return label;
        }
    }

    /// <summary>
    /// Shared translation table reached through the static Instance; Lookup falls back to the text
    /// it was given.
    /// </summary>
    class StringLookupCache : MessageBase
    {
        private LookupTable<string, string> entries = null;
        protected internal StringLookupCache()
        {
            entries = new LookupTable<string, string>();
        }
        /// <summary>
        /// Returns the stored entry only when culture equals Localization.v and the found value
        /// does not pass Ts; otherwise text comes back unchanged. A null culture throws
        /// NullReferenceException, because Equals is called on it.
        /// </summary>
        public string Lookup(string culture, string text)
        {
            string result = text;
            if (culture.Equals(Localization.v))
            {
                string found = entries.X(text);
                if (!StringUtil.Ts(found))
                {
                    result = found;
                }
            }
            return result;
        }
        /// <summary>
        /// Builds the error through Localization.T using the shared Instance.
        /// </summary>
        public static CodedException CreateError(string code, string message, params object[] args)
        {
            return Localization.T(Instance, code, message, args);
        }
        public static StringLookupCache Instance = new StringLookupCache();
    }

    /// <summary>
    /// Gathers the values of one term: String, Int and Bool values go into comma-joined strings,
    /// EnumMember values into a list, and any other kind into Text under its kind name.
    /// </summary>
    class ValueTermBuilder : ExpressionBase
    {
        public string Term = null;
        public string StringValue = null;
        public string EnumValues = null;
        public EntryList<AnnotationCollection> Annotations = null;
        public void AddValue(string kind, string value, string extra)
        {
            switch (kind)
            {
                case "Term":
                    Term = value;
                    break;
                // Values and their kinds are joined in step; for example, adding Int 5 and then
                // Bool true gives StringValue "5,true" and EnumValues "Int,Bool".
                case "String":
                case "Int":
                case "Bool":
                    if (StringValue == null)
                    {
                        StringValue = value;
                    }
                    else
                    {
                        StringValue = StringValue + "," + value;
                    }
                    if (EnumValues == null)
                    {
                        EnumValues = kind;
                    }
                    else
                    {
                        EnumValues = EnumValues + "," + kind;
                    }
                    break;
                case "EnumMember":
                    // The list is created only when the first EnumMember arrives, so EnumMembers
                    // stays null for terms that have none.
                    if (EnumMembers == null)
                    {
                        EnumMembers = new EntryList<string>();
                    }
                    EnumMembers.Add(value);
                    break;
                default:
                    Text.T(kind, value);
                    break;
            }
        }
        /// <summary>
        /// Created when the object is built, so the default branch of AddValue never finds it null.
        /// </summary>
        public LookupTable<string, string> Text = new LookupTable<string, string>();
        public EntryList<string> EnumMembers = null;
    }

    class ContainerNode2
    {
        public string Name = "";
        public EntryList<NamedItem> Items = new EntryList<NamedItem>(2);
        public RequestSettings Mapper = null;
        /// <summary>
        /// Mapper is built with this node passed in, so each node gets its own RequestSettings.
        /// </summary>
        public ContainerNode2()
        {
            Mapper = new RequestSettings(this);
        }
    }

    class NamedItem
    {
        public string Key = "";
        public string Value = "";
        public string Label = "";
        public NamedItem() { }
    }

    class StructuralDefinition
    {
        public string Namespace = "";
        public string TypeName = "";
        public string DefaultValue = "";
        public bool IsNullable = false;
        public EntryList<SortableEntry> Members = new EntryList<SortableEntry>();
        public StructuralDefinition() { }
    }

    /// <summary>
    /// Node of a schema tree with a Parent link; Children and Handlers start null, while every
    /// other collection is created with the object.
    /// </summary>
    class SchemaElement
    {
        public bool IsCollection = false;
        public string Alias = "";
        public string BaseType = "";
        public string Target = "";
        public SchemaElement Parent = null;
        public EntryList<SchemaElement> Children = null;
        public EntryList<ValueTermBuilder> Handlers = null;
        public EntryList<string> Names = new EntryList<string>();
        public ElementGroups Groups = new ElementGroups();
        public EntryList<SortableEntry> Properties = new EntryList<SortableEntry>();
        public LookupTable<string, SortableEntry> PropertyMap = new LookupTable<string, SortableEntry>();
        public LookupTable<string, string> Attributes = new LookupTable<string, string>();
        public EntryList<SortableEntry2> Bindings = new EntryList<SortableEntry2>();
        public LookupTable<string, EntryList<RequestSettings>> ActionMap = new LookupTable<string, EntryList<RequestSettings>>();
        public SchemaElement() { }

        /// <summary>
        /// Holds lists of names; FindGroupsContaining returns every group that has the name, in
        /// stored order.
        /// </summary>
        public sealed class ElementGroups
        {
            public void AddGroup(EntryList<string> group)
            {
                Groups.Add(group);
            }
            /// <summary>
            /// The break means a group is added once even if the name appears in it twice. Matching
            /// uses Equals, so case counts. When nothing matches, the result is an empty list, not
            /// null.
            /// </summary>
            public EntryList<EntryList<string>> FindGroupsContaining(string name)
            {
                EntryList<EntryList<string>> result = new EntryList<EntryList<string>>();
                foreach (EntryList<string> group in Groups)
                {
                    foreach (string item in group)
                    {
                        if (item.Equals(name))
                        {
                            result.Add(group);
                            break;
                        }
                    }
                }
                return result;
            }
            public EntryList<EntryList<string>> Groups = new EntryList<EntryList<string>>();
            public ElementGroups() { }
        }
    }

    /// <summary>
    /// Orders objects of this same class by Name ignoring case, so alpha and ALPHA compare as 0; an
    /// argument of any other type makes the cast throw InvalidCastException.
    /// </summary>
    class CaseInsensitiveNameComparer : IComparer
    {
        public int Compare(object a, object b)
        {
            int d = string.Compare(((CaseInsensitiveNameComparer)a).Name, ((CaseInsensitiveNameComparer)b).Name, StringComparison.OrdinalIgnoreCase);
            return d;
        }
        public string Namespace = "";
        public SchemaElement Parent = null;
        public string Name = "";
        public bool IsOpen = false;
        public LookupTable<string, string> Properties = new LookupTable<string, string>();
        public LookupTable<string, string> Annotations = new LookupTable<string, string>();
        public EntryList<ValueTermBuilder> Terms = null;
    }

    /// <summary>
    /// TypeName2 and IsNullable2 are separate fields; the inherited TypeName and IsNullable keep
    /// their own defaults of "" and false.
    /// </summary>
    class Int32PropertyInfo : StructuralDefinition
    {
        public string TypeName2 = "Edm.Int32";
        public bool IsNullable2 = false;
    }

    /// <summary>
    /// Sorts by TypeName ignoring case, not by Name; both arguments must be instances of this class
    /// or the cast throws.
    /// </summary>
    class TypeNameComparer : IComparer
    {
        public int Compare(object a, object b)
        {
            int d = string.Compare(((TypeNameComparer)a).TypeName, ((TypeNameComparer)b).TypeName, StringComparison.OrdinalIgnoreCase);
            return d;
        }
        public string TypeName = "";
        public string Name = "";
        public string Namespace = "";
        public string Documentation = "";
        public string Alias = "";
        public bool IsKey = false;
        public bool IsNullable = false;
        public bool IsFixed = false;
        public bool IsUnicode = false;
        public bool IsComputed = false;
        public EntryList<FacetInfo> Facets = new EntryList<FacetInfo>();
    }

    /// <summary>
    /// The numeric facets start at -1, which sets them apart from a real value of 0.
    /// </summary>
    class FacetInfo
    {
        public string Name = "";
        public string Value = "";
        public string Type = "";
        public bool IsDefault = false;
        public int MaxLength = -1;
        public int Precision = -1;
        public int Scale = -1;
        public int Order = -1;
        public FacetInfo() { }
    }

    /// <summary>
    /// Receives client callbacks for one response: it records the first error, passes content type,
    /// charset and version headers to the sink, can demand one exact header, and decodes body
    /// bytes, forwarding characters to the sink.
    /// </summary>
    class ResponseContentReader : Pf, PV, Yu
    {
        private IMetadataSink sink = null;
        private ContentKind client = null;
        private string encoding = "utf-8";
        /// <summary>
        /// Split from the constructor's "Name: value" argument at the first colon; for example,
        /// "X-Test: yes" gives the name X-Test and the value yes.
        /// </summary>
        private string requiredHeaderName = null;
        private string requiredHeaderValue = null;
        /// <summary>
        /// Starts true so that no check happens when no header is required; the constructor sets it
        /// false only when one is given.
        /// </summary>
        private bool headerFound = true;
        /// <summary>
        /// Public so callers can read, after the transfer, the first failure recorded by any
        /// callback.
        /// </summary>
        public CodedException error = null;
        private bD decoder = null;
        private bool isPlainText = false;
        internal ResponseContentReader(IMetadataSink sink, ContentKind client, string requiredHeader)
        {
            this.sink = sink;
            this.client = client;
            // The reader registers itself with the client, so the client's callbacks reach this
            // object.
            this.client.i(this);
            if (!StringUtil.Ts(requiredHeader))
            {
                requiredHeaderName = StringHelper2.G(requiredHeader, 0, requiredHeader.IndexOf(':'));
                requiredHeaderValue = StringHelper2.l(requiredHeader, requiredHeader.IndexOf(':') + 1).Trim();
                headerFound = false;
            }
        }
        /// <summary>
        /// Replaces the utf-8 default; a charset in a later Content-Type header overrides it again.
        /// </summary>
        public void SetEncoding(string value)
        {
            encoding = value;
        }
        public void OnErrorText(int code, string text){}
        public void OnHeaderInfo(string name, int code, string text){}
        public void OnStatusText(int code, string text)
        {
            // Only the first non-zero status code is kept; a code of 0 never counts as an error.
            if (error == null && code != 0)
            {
                error = new CodedException(code.ToString(), text);
            }
        }
        public void OnCompleted(int state)
        {
            if (error == null)
            {
                try
                {
                    // sink.HC is called only when state is 1 and no error came before; an error it
                    // raises is stored rather than thrown.
                    if (state == 1)
                    sink.HC();
                }
                catch (CodedException ex)
                {
                    error = ex;
                }
            }
        }
        public void OnWarning(int code, string text){}
        public void OnDetail(int code, string name, string text){}
        public void OnHeaderValue(string name, string value)
        {
            if (StringHelper2.y(name, "Content-Type"))
            {
                // The whole value is lower-cased before parsing, so the sink gets the lower-cased
                // content type.
                value = value.ToLower();
                // Example: "Application/JSON; charset=UTF-8; x" leaves "utf-8; x" after charset=,
                // which is cut at the space to "utf-8;" and then at the semicolon to "utf-8". A
                // charset at position 0 is not used, because the test is strictly above 0.
                if (value.IndexOf("charset=") > 0)
                {
                    encoding = StringHelper2.l(value, value.IndexOf("charset=") + 8);
                    if (encoding.IndexOf(' ') > 0)
                    encoding = StringHelper2.G(encoding, 0, encoding.IndexOf(' '));
                    if (encoding.IndexOf(';') > 0)
                    encoding = StringHelper2.G(encoding, 0, encoding.IndexOf(';'));
                }
                // isPlainText is set from StringUtil.z on the lower-cased value and is used in
                // OnData to turn non-success plain-text bodies into errors.
                isPlainText = StringUtil.z(value, "text/plain", true);
                sink.SO(encoding);
                sink.Sq(value);
            }
            else if (StringHelper2.y(name, "OData-Version") || StringHelper2.y(name, "DataServiceVersion"))
            {
                // An OData-Version or DataServiceVersion value goes to sink.SK; a CodedException
                // it raises becomes the stored error.
                try
                {
                    sink.SK(value);
                }
                catch (CodedException ex)
                {
                    error = ex;
                }
            }
            // Name and value must match exactly, with case. A Content-Type value has already been
            // lower-cased above, so a required Content-Type value must be given in lower case.
            if (!StringUtil.Ts(requiredHeaderName) && name.Equals(requiredHeaderName) && requiredHeaderValue.Equals(value))
            headerFound = true;
        }
        public void OnFlags(string name, bool[] flags){}
        public void OnBuffer(byte[] data, string name, string value, string text, bool[] flags){}
        public void OnName(string name){}
        public void OnRecord(string name, string value, string text, string kind, string extra, bool flag){}
        public void OnCode(int code){}
        public void OnItem(string name, int code, string text){}
        public void OnData(int state, long position, int length, byte[] data)
        {
            // The required-header check is made at the first data chunk, after the headers have
            // arrived; once it fails, no body is decoded.
            if (!headerFound && error == null)
            {
                error = new BatchException("Could not find the required [" + requiredHeaderName + ": " + requiredHeaderValue + "]");
            }
            if (error == null && state == 1)
            {
                try
                {
                    // Created on the first chunk, so it uses whatever encoding the headers had set
                    // by then.
                    if (decoder == null)
                    decoder = new bD(encoding, this);
                    decoder.m(data, 0, data.Length);
                    // The chunk is decoded first; then a plain-text response whose status is
                    // neither 2xx nor 101 becomes a 500 error whose message starts with the real
                    // status in brackets, for example "[404] ", followed by VL's text for the
                    // chunk.
                    if (isPlainText && client.f() / 100 != 2 && client.f() != 101)
                    {
                        DecimalBuilder message = new DecimalBuilder();
                        message.dt("[").dt(client.f()).dt("]");
                        message.dt(" ").dt(StringUtil.VL(data, 0, data.Length));
                        error = new CodedException("500", message.ToString());
                    }
                }
                catch (CodedException ex)
                {
                    error = ex;
                }
                catch (System.Exception ex)
                {
                    error = new BatchException(ex);
                }
            }
        }
        /// <summary>
        /// Passes the characters it receives straight to sink.FJ; the decoder was given this reader
        /// when it was created.
        /// </summary>
        public void OnChars(char[] buffer, int offset, int count)
        {
            sink.FJ(buffer, offset, count);
        }
    }

    class RecordEntry
    {
        public string Name = "";
        public EntryList<SchemaCatalog2> Entries = new EntryList<SchemaCatalog2>();
        /// <summary>
        /// Starts at -1, which sets an unset weight apart from 0.
        /// </summary>
        public double Weight = -1d;
        public RecordEntry() { }
    }

    /// <summary>
    /// Sorts by Key ignoring case; both arguments must be of this class. IsEnabled defaults to true
    /// and Actions stays null until assigned.
    /// </summary>
    class SortableEntry2 : IComparer
    {
        public int Compare(object a, object b)
        {
            int d = string.Compare(((SortableEntry2)a).Key, ((SortableEntry2)b).Key, StringComparison.OrdinalIgnoreCase);
            return d;
        }
        public string Key = "";
        public string Value = "";
        public string Kind = "";
        public string Tag = "";
        public string Label = "";
        public string Description = "";
        public string Category = "";
        public bool IsEnabled = true;
        public bool IsHidden = false;
        public bool IsReadOnly = false;
        public EntryList<RequestSettings> Actions = null;
    }
}
