/*
 * Turns an OData service listing, in ATOM XML or JSON, into rows with href, name and kind columns
 * sorted by title, and copies connection options into a reader's settings record. ParseDocument
 * picks a parser from the content type and hands it the payload; the parser then calls back into
 * OnStartElement, OnEndElement, OnJsonName and OnJsonValue. Those callbacks track a
 * slash-separated currentPath and fill ServiceEntry objects, reading character data that
 * AppendChunk has built up in Text. An exception raised inside any callback is stored in one error
 * field, later callbacks skip their work, and ParseDocument throws it once parsing or row output
 * ends. ConnectionSettings reads the _connection record from the context's language.service
 * object, maps its keys into settings and settles which OData version to use.
 */
using cno5369;
using cno950;
using System;
using cx95A;
using cx9BF;
using cx9FE;
using xA9F;
using xAAE;
using xA4C;
using x8BA;
using xB0A;
using xA7B;
using xB14;
namespace ODataConnector
{
    /// <summary>
    /// Plain holder whose string fields start empty and whose numeric fields start at -1; nothing
    /// in this class reads or changes them.
    /// </summary>
    internal sealed class ServiceQueryState
    {
        public string Label = "";
        public string Value = "";
        public bool IsActive = false;
        public int Position = -1;
        public int Index = -1;
        public int Depth = -1;
        public int Limit = -1;
        public ServiceQueryState()
        {
        }
    }
    internal sealed class EntityInfo
    {
        public string Identifier = "";
        public string Title = "";
        public string Location = "";
        public EntityInfo()
        {
        }
    }
    /// <summary>
    /// Properties and Keys each start as a new empty TrackedList, so a freshly built instance never
    /// has null lists.
    /// </summary>
    internal sealed class EntityTypeInfo
    {
        public string Identifier = "";
        public TrackedList<string> Properties = new TrackedList<string>();
        public string Namespace = "";
        public TrackedList<string> Keys = new TrackedList<string>();
        public string Schema = "";
        public string Description = "";
        public EntityTypeInfo()
        {
        }
    }
    internal class ServiceDocumentReader : PayloadReaderBase, IXmlEventSink, IJsonEventSink
    {
        /// <summary>
        /// Receives each output row: SetValue passes column values to it and CommitRow finishes the
        /// row.
        /// </summary>
        internal ReaderContext Host;
        internal XmlStreamParser AtomReader = new XmlStreamParser();
        internal JsonStreamParser JsonReader = new JsonStreamParser();
        /// <summary>
        /// Path of the currently open elements or JSON names, such as
        /// "/service/workspace/collection/title"; it is lowercased only for comparisons, so
        /// matching ignores case.
        /// </summary>
        private string currentPath = "";
        /// <summary>
        /// Holds an exception captured by a callback; once it is set, most handlers stop doing work
        /// and ParseDocument throws it.
        /// </summary>
        private System.Exception error = null;
        internal ObjectList Entries = new ObjectList();
        /// <summary>
        /// Character data gathered by AppendChunk for the current node; it is cleared after every
        /// end element and every JSON value, so each title or field sees only its own text.
        /// </summary>
        internal string Text = "";
        public ServiceDocumentReader(ReaderContext host)
        {
            Host = host;
        }
        public void ParseDocument(string payload, string contentType)
        {
            // Any content type that does not contain "json" in any letter case is parsed as ATOM,
            // so "application/atom+xml" gives ATOM and "application/json;odata=verbose" gives
            // JSON; the branch also goes to ATOM when yA is true for the content type.
            if (DelimitedListParser.yA(contentType) || !contentType.ToLower().Contains("json"))
            {
                this.G = "ATOM";
            }
            else
            {
                this.G = "JSON";
            }
            if (this.G.Equals("ATOM"))
            {
                AtomReader.L(this);
                AtomReader.P(false);
                AtomReader.E(false);
                AtomReader.sr(payload);
            }
            else
            {
                JsonReader.H(this);
                JsonReader.R(false);
                JsonReader.k(payload);
            }
            // Parse failures are raised here, before any row goes to Host; a PayloadException is
            // rethrown as it is and any other exception is wrapped with the "xml" label.
            if (this.error != null)
            {
                if (this.error is PayloadException)
                {
                    throw (PayloadException)this.error;
                }
                throw new PayloadException("xml", DelimitedListParser.dq(this.error));
            }
            // Rows are emitted in title order, not document order, with one href/name/kind row for
            // each collected entry.
            Entries = SortByTitle(Entries);
            for (int index = 0; index < Entries.I(); index++)
            {
                ServiceEntry entry = (ServiceEntry)Entries.G(index);
                SetValue("href", entry.Url);
                SetValue("name", entry.Title);
                SetValue("kind", entry.Kind);
                CommitRow();
            }
            // Catches failures from SetValue or CommitRow during the loop; once one fails, the
            // remaining calls do nothing, so the loop finishes quietly and the error is raised
            // here.
            if (this.error != null)
            {
                if (this.error is PayloadException)
                {
                    throw (PayloadException)this.error;
                }
                throw new PayloadException("xml", DelimitedListParser.dq(this.error));
            }
        }
        public void AppendChunk(byte[] chunk)
        {
            try
            {
                if (this.error == null)
                {
                    // When conversion fails, the partial Text is discarded and later chunks are
                    // ignored because error is set.
                    Text += DelimitedListParser.qA(chunk, c);
                }
            }
            catch (System.Exception ex)
            {
                Text = "";
                this.error = ex;
            }
        }
        public void OnText(string text)
        {
        }
        public void OnComment(string text)
        {
        }
        public void OnIndexedValue(int index, string value)
        {
        }
        public void OnStringArray(string name, string[] values)
        {
        }
        public void OnWhitespace(string text)
        {
        }
        public void OnEntityReference(string name)
        {
        }
        public void OnProcessingInstruction(string text)
        {
        }
        public void OnPrefixMapping(string prefix, string uri)
        {
        }
        public void OnAttributeValue(string name, string value)
        {
        }
        public void OnStartElement(string uri, string localName, string elementName, bool isEmpty)
        {
            try
            {
                if (this.error == null)
                {
                    // Stripping the prefix lets "app:collection" and "collection" produce the same
                    // path segment, so the path tests below do not depend on namespace prefixes.
                    elementName = StripPrefix(elementName);
                    currentPath = currentPath + "/" + elementName;
                    string path = currentPath.ToLower();
                    if (path.Equals("/service/workspace/collection") || path.Equals("/service/workspace/singleton") || path.Equals("/service/workspace/function-import"))
                    {
                        // An href that does not start with "http" (an "https" value also passes)
                        // gets cki in front, so "Customers" becomes cki + "Customers".
                        string href = AtomReader.sv("href");
                        if (!href.StartsWith("http"))
                        {
                            href = cki + href;
                        }
                        ServiceEntry entry = new ServiceEntry();
                        entry.Url = href;
                        // The element name chooses Kind; a collection keeps the same "EntitySet"
                        // value that ServiceEntry already defaults to.
                        if (elementName.ToLower().Equals("collection"))
                        {
                            entry.Kind = "EntitySet";
                        }
                        else if (elementName.ToLower().Equals("singleton"))
                        {
                            entry.Kind = "Singleton";
                        }
                        else if (elementName.ToLower().Equals("function-import"))
                        {
                            entry.Kind = "FunctionImport";
                        }
                        Entries.Add((object)entry);
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.error = ex;
            }
        }
        public void OnEndElement(string uri, string localName, string elementName, bool isEmpty)
        {
            try
            {
                // The test uses the path before its last segment is removed, so it matches when
                // the title element itself closes, and the Text gathered inside that title becomes
                // the title of the entry that Entries.C() returns.
                string path = currentPath.ToLower();
                if (path.Equals("/service/workspace/collection/title") || path.Equals("/service/workspace/singleton/title") || path.Equals("/service/workspace/function-import/title"))
                {
                    ServiceEntry entry = (ServiceEntry)Entries.C();
                    entry.Title = Text;
                }
                if (this.error == null)
                {
                    // Removes the last segment, so "/service/workspace/collection" goes back to
                    // "/service/workspace"; Text is cleared afterwards even when an exception was
                    // caught.
                    currentPath = StringHelper.n(currentPath, 0, currentPath.LastIndexOf('/'));
                }
            }
            catch (System.Exception ex)
            {
                this.error = ex;
            }
            Text = "";
        }
        public void OnJsonName(string name)
        {
            try
            {
                if (this.error == null)
                {
                    // An empty name does not extend the path; an empty name seen while the path is
                    // exactly /json/value or /json/d/entitysets creates a new ServiceEntry, which
                    // later values fill in.
                    if (!name.Equals(""))
                    {
                        currentPath = currentPath + "/" + name;
                    }
                    if ((currentPath.ToLower().Equals("/json/value") || currentPath.ToLower().Equals("/json/d/entitysets")) && name.Equals(""))
                    {
                        ServiceEntry entry = new ServiceEntry();
                        Entries.Add((object)entry);
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.error = ex;
            }
        }
        public void OnJsonValue(string value)
        {
            try
            {
                string path = currentPath.ToLower();
                // Under /json/value/ the fields are filled from the gathered Text, not from the
                // value argument, and each is set on the entry that Entries.C() returns.
                if (path.StartsWith("/json/value/"))
                {
                    ServiceEntry entry = (ServiceEntry)Entries.C();
                    if (path.Equals("/json/value/name"))
                    {
                        entry.Title = q(DelimitedListParser.yT(Text));
                    }
                    else if (path.Equals("/json/value/kind"))
                    {
                        entry.Kind = q(DelimitedListParser.yT(Text));
                    }
                    else if (path.Equals("/json/value/url"))
                    {
                        string url = q(DelimitedListParser.yT(Text));
                        // Same relative-address rule as the ATOM href: a url not starting with
                        // "http" gets cki in front.
                        if (!url.StartsWith("http"))
                        {
                            url = cki + url;
                        }
                        entry.Url = q(DelimitedListParser.yT(url));
                    }
                }
                else if (path.Equals("/json/d/entitysets") && value.Equals(""))
                {
                    ServiceEntry entry = (ServiceEntry)Entries.C();
                    entry.Title = q(DelimitedListParser.yT(Text));
                    entry.Url = cki + entry.Title;
                }
                // The path is shortened only after a non-empty value, so an empty value leaves the
                // current path unchanged for the next callback.
                if (this.error == null && !value.Equals(""))
                {
                    currentPath = StringHelper.n(currentPath, 0, currentPath.LastIndexOf('/'));
                }
            }
            catch (System.Exception ex)
            {
                this.error = ex;
            }
            Text = "";
        }
        public void OnIntegerValue(int index, string value)
        {
        }
        public void OnTypedValue(string name, int type, string value)
        {
        }
        public void OnIndexedName(int index, string name)
        {
        }
        public void OnNamedValue(string name, string value)
        {
        }
        public void OnBooleanArray(string name, bool[] values)
        {
        }
        public void OnElementDetails(string uri, string localName, string elementName, string prefix, string value, bool isEmpty)
        {
        }
        public void OnNumberedValue(string name, int number, string value)
        {
        }
        /// <summary>
        /// The value passes through yu before it reaches Host.uT; after an error has been stored,
        /// nothing is sent.
        /// </summary>
        private void SetValue(string name, string value)
        {
            try
            {
                if (this.error == null)
                {
                    value = DelimitedListParser.yu(value);
                    Host.uT(name, value);
                }
            }
            catch (System.Exception ex)
            {
                this.error = ex;
            }
        }
        /// <summary>
        /// Ends the current row on Host, unless an error has already been stored.
        /// </summary>
        private void CommitRow()
        {
            try
            {
                if (this.error == null)
                {
                    Host.Ve();
                }
            }
            catch (System.Exception ex)
            {
                this.error = ex;
            }
        }
        /// <summary>
        /// Insertion sort: each entry goes to the index of the first already-placed entry whose
        /// title compares greater, or is added at the end. With source titles C, A, B the list
        /// grows [C], then [A, C], then [A, B, C]. Because the test is strictly less-than, equal
        /// titles keep their input order. string.CompareTo uses the current culture, and the nested
        /// loops take quadratic time in the entry count.
        /// </summary>
        private ObjectList SortByTitle(ObjectList source)
        {
            ObjectList sorted = new ObjectList();
            for (int sourceIndex = 0; sourceIndex < source.I(); sourceIndex++)
            {
                ServiceEntry entry = (ServiceEntry)source.G(sourceIndex);
                string title = entry.Title;
                bool inserted = false;
                for (int sortedIndex = 0; sortedIndex < sorted.I(); sortedIndex++)
                {
                    ServiceEntry other = (ServiceEntry)sorted.G(sortedIndex);
                    if (title.CompareTo(other.Title) < 0)
                    {
                        sorted.H((object)entry, sortedIndex);
                        inserted = true;
                        break;
                    }
                }
                if (!inserted)
                {
                    sorted.Add((object)entry);
                }
            }
            return sorted;
        }
        /// <summary>
        /// A name with a colon is passed to StringHelper.k with the position just after its first
        /// colon, so "atom:title" yields the part after "atom:"; a name without a colon is returned
        /// unchanged.
        /// </summary>
        private string StripPrefix(string name)
        {
            if (name.IndexOf(':') != -1)
            {
                return StringHelper.k(name, name.IndexOf(':') + 1);
            }
            return name;
        }
    }
    /// <summary>
    /// Kind starts as "EntitySet", so a JSON entry with no kind field is reported as an entity set.
    /// </summary>
    internal sealed class ServiceEntry
    {
        public string Kind = "EntitySet";
        public string Url = "";
        public string Title = "";
        public ServiceEntry()
        {
        }
    }
    internal class ConnectionSettings
    {
        /// <summary>
        /// Copies values from the context's _connection record into settings, often under different
        /// keys: dataformat becomes format, queryoptions becomes customqueryoptions, useidurl
        /// becomes useprimarykeys, and the OAuth names become token, token_secret, client_id,
        /// client_secret, version and the three *_url keys. Each explicit assignment runs after qx,
        /// so the value it writes is the one left in settings for that key.
        /// </summary>
        public static void ApplyConnectionSettings(ReaderContext context, EntityRecord settings)
        {
            ServiceHost service = (ServiceHost)context.rh("language.service");
            EntityRecord connection = service.VN("_connection");
            DelimitedListParser.qx(settings, connection);
            // url and baseurl both receive the same BuildServiceUrl result built from the
            // connection's url and serverinstance; this runs only when yA is false for the
            // connection url and true for the url already in settings.
            if (!DelimitedListParser.yA(connection.re("url")) && DelimitedListParser.yA(settings.re("url")))
            {
                settings.Ao("url", ODataQueryBuilder.BuildServiceUrl(connection.re("url"), connection.re("serverinstance")));
                settings.Ao("baseurl", ODataQueryBuilder.BuildServiceUrl(connection.re("url"), connection.re("serverinstance")));
            }
            if (!DelimitedListParser.yA(connection.re("company")))
            {
                settings.Ao("company", connection.re("company"));
            }
            if (!DelimitedListParser.yA(connection.re("password")))
            {
                settings.Ao("password", connection.re("password"));
            }
            if (!DelimitedListParser.yA(connection.re("user")))
            {
                settings.Ao("user", connection.re("user"));
            }
            if (!DelimitedListParser.yA(connection.re("")))
            {
                settings.Ao("authscheme", connection.re(""));
            }
            if (!DelimitedListParser.yA(connection.re("useidurl")))
            {
                // useprimarykeys is stored as the text "True" or "False" of the negated flag that
                // z derives from useidurl, so it always holds the opposite of that flag.
                settings.Ao("useprimarykeys", (!DelimitedListParser.z(connection.re("useidurl"), false)).ToString());
            }
            if (!DelimitedListParser.yA(connection.re("tenant")))
            {
                settings.Ao("tenant", connection.re("tenant"));
            }
            if (!DelimitedListParser.yA(connection.re("queryoptions")))
            {
                settings.Ao("customqueryoptions", connection.re("queryoptions"));
            }
            if (!DelimitedListParser.yA(connection.re("kerberosspn")))
            {
                settings.Ao("kerberosspn", connection.re("kerberosspn"));
            }
            if (!DelimitedListParser.yA(connection.re("charset")))
            {
                settings.Ao("charset", connection.re("charset"));
            }
            if (!DelimitedListParser.yA(connection.re("dataformat")))
            {
                settings.Ao("format", connection.re("dataformat"));
            }
            // Version order: an explicit value other than AUTO (in any letter case) wins and is
            // also written to _persist_detectedodataversion in settings; otherwise the
            // connection's persisted version is used; otherwise "3.0". Each of the three paths
            // logs its choice at level 8.
            if (!DelimitedListParser.yA(connection.re("odataversion")) && !connection.re("odataversion").ToUpper().Equals("AUTO"))
            {
                Log(8, "ODataVersion read from the connection string: " + connection.re("odataversion"), context);
                settings.Ao("odataversion", connection.re("odataversion"));
                settings.Ao("_persist_detectedodataversion", connection.re("odataversion"));
            }
            else if (!DelimitedListParser.yA(connection.re("_persist_detectedodataversion")))
            {
                Log(8, "ODataVersion copied from the in memory persistent storage: " + connection.re("_persist_detectedodataversion"), context);
                settings.Ao("odataversion", connection.re("_persist_detectedodataversion"));
            }
            else
            {
                Log(8, "ODataVersion not detected, defauling to 3.0", context);
                settings.Ao("odataversion", "3.0");
            }
            if (!DelimitedListParser.yA(connection.re("OAuthAccessToken")))
            {
                settings.Ao("token", connection.re("OAuthAccessToken"));
            }
            if (!DelimitedListParser.yA(connection.re("OAuthAccessTokenSecret")))
            {
                settings.Ao("token_secret", connection.re("OAuthAccessTokenSecret"));
            }
            if (!DelimitedListParser.yA(connection.re("OAuthClientID")))
            {
                settings.Ao("client_id", connection.re("OAuthClientID"));
            }
            if (!DelimitedListParser.yA(connection.re("OAuthClientSecret")))
            {
                settings.Ao("client_secret", connection.re("OAuthClientSecret"));
            }
            if (!DelimitedListParser.yA(connection.re("OAuthVersion")))
            {
                settings.Ao("version", connection.re("OAuthVersion"));
            }
            if (!DelimitedListParser.yA(connection.re("OAuthAuthorizationUrl")))
            {
                settings.Ao("authorize_url", connection.re("OAuthAuthorizationUrl"));
            }
            if (!DelimitedListParser.yA(connection.re("OAuthAccessTokenUrl")))
            {
                settings.Ao("access_token_url", connection.re("OAuthAccessTokenUrl"));
            }
            if (!DelimitedListParser.yA(connection.re("OAuthRequestTokenUrl")))
            {
                settings.Ao("request_token_url", connection.re("OAuthRequestTokenUrl"));
            }
            // Each element must contain "=" and must not end with it; otherwise the connection
            // fails. The split happens at the first "=", so "scope=read" becomes param:scope =
            // "read", "a=b=c" becomes param:a = "b=c", and "scope=" or "scope" throws.
            if (!DelimitedListParser.yA(connection.re("OAuthParams")))
            {
                string[] parameters = DelimitedListParser.Wn(connection.re("OAuthParams"), ",");
                for (int index = 0; index < parameters.Length; index++)
                {
                    string parameter = parameters[index];
                    int separator = parameter.IndexOf("=");
                    if (separator == -1 || separator == parameter.Length - 1)
                    {
                        throw ErrorFactory.J("Connection", "Invalid parameter. Use the syntax paramname=value.", new object[0]);
                    }
                    string name = parameter.Substring(0, separator);
                    string value = parameter.Substring(separator + 1);
                    settings.Ao("param:" + name, value);
                }
            }
            if (!DelimitedListParser.yA(connection.re("recordtofile")))
            {
                settings.Ao("recordtofile", connection.re("recordtofile"));
            }
            if (!DelimitedListParser.yA(connection.re("UseEtags")))
            {
                settings.Ao("useetags", connection.re("useetags"));
            }
            if (!DelimitedListParser.yA(connection.re("CustomUrlParams")))
            {
                settings.Ao("customurlparams", connection.re("CustomUrlParams"));
            }
            if (!DelimitedListParser.yA(connection.re("CustomHeaders")))
            {
                settings.Ao("customheaders", connection.re("CustomHeaders"));
            }
            if (!DelimitedListParser.yA(connection.re("ContentType")))
            {
                settings.Ao("contenttype", connection.re("ContentType"));
            }
            // When this branch runs, customheaders is overwritten with a block joined by CRLF line
            // breaks that includes _sapcookie and ends with CustomHeaders when that is set. This
            // replaces the customheaders value copied just above.
            if (!DelimitedListParser.yA(connection.re("")) || !DelimitedListParser.yA(connection.re("_sapcookie")))
            {
                string headers = "";
                if (!DelimitedListParser.yA(connection.re("CustomHeaders")))
                {
                    headers = connection.re("") + "\r\n" + connection.re("_sapcookie") + "\r\n" + connection.re("CustomHeaders");
                }
                else
                {
                    headers = connection.re("") + "\r\n" + connection.re("_sapcookie");
                }
                settings.Ao("customheaders", headers);
            }
            if (!DelimitedListParser.yA(connection.re("collectionformat")))
            {
                settings.Ao("collectionformat", connection.re("collectionformat"));
            }
            if (!DelimitedListParser.yA(connection.re("")))
            {
                settings.Ao("__httptestfile", connection.re(""));
            }
        }
        /// <summary>
        /// Writes through xIL only when yA is false for both logfile and verbosity and the value C
        /// returns for verbosity, given 1 as its second argument, is at least level; so level 8
        /// messages appear only at verbosity 8 or higher.
        /// </summary>
        protected internal static void Log(int level, string message, ReaderContext context)
        {
            if (!DelimitedListParser.yA(context.Vi("logfile")) && !DelimitedListParser.yA(context.Vi("verbosity")) && DelimitedListParser.C(context.Vi("verbosity"), 1) >= level)
            {
                xIL.J(context.Vi("logfile")).S(DelimitedListParser.C(context.Vi("verbosity"), 1), message);
            }
        }
        /// <summary>
        /// Reads connectionobject from the same _connection record that ApplyConnectionSettings
        /// uses and returns it without changing it.
        /// </summary>
        public static string GetConnectionObject(ReaderContext context)
        {
            ServiceHost service = (ServiceHost)context.rh("language.service");
            EntityRecord connection = service.VN("_connection");
            string connectionObject = connection.re("connectionobject");
            return connectionObject;
        }
    }
}
