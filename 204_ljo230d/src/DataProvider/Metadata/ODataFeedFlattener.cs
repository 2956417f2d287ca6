/*
 * Routes an OData response body, JSON or XML, through aggregators configured with path maps. The
 * constructor reads context settings, picks an error parser, then builds the JSON side (a
 * JsonAggregator when PushOnNavigation is set, otherwise a JsonWriter) and the XML side. Callers
 * set the format with DetectFormat, stream text through WriteString or WriteChars, then call
 * FinishAndFlush or Finish, which rethrow any stored error before flushing. Write failures are
 * stored rather than thrown. Header rows depend on SetContextState, SetHeadersPushed and
 * CompleteWith.
 */
namespace DataProvider.Metadata {
    internal class ODataFeedFlattener : ParserBase, IPayloadListener, IMarkupReceiver, IContentSink, IFieldSink {
        /// <summary>
        /// Holds the first failure from a write call. Once it is set, later writes are skipped and
        /// FinishAndFlush rethrows it.
        /// </summary>
        private System.Exception parseError = null;
        private bool useIdUrl = false;
        private string fullUrl;
        private ColumnMap<string, string> parentIds = new ColumnMap<string, string>();
        private readonly ErrorParser errorParser;
        public bool EmitEmptyRows = true;
        public bool ReadAsRaw = false;
        public string CollectionFormat = "";
        public string PushOnNavigation = "";
        private string parentType = "EntitySet";
        private string navigationType = "Collection";
        /// <summary>
        /// PushHeaderRow acts only when headersPushed and pushOnlyHeaders are both true.
        /// CompleteWith clears headersPushed after emitting header values.
        /// </summary>
        private bool headersPushed = false;
        private bool pushOnlyHeaders = false;
        /// <summary>
        /// Set by CompleteWith. When true, FinishAndFlush skips the header push and paging for the
        /// JsonWriter path.
        /// </summary>
        private bool completed = false;
        /// <summary>
        /// Each ConfigureJson call creates one of jsonAggregator and jsonWriter, depending on
        /// PushOnNavigation. ConfigureXml always creates xmlAggregator.
        /// </summary>
        private JsonAggregator jsonAggregator = null;
        private JsonWriter jsonWriter = null;
        private XmlAggregator xmlAggregator = null;
        /// <summary>
        /// Must be set through SetContextState before any header values are added, because
        /// AddHeaderValues dereferences it.
        /// </summary>
        private ODataRequestContext requestContext = null;
        public ODataFeedFlattener(ExecutionContext context) {
            this.f = context;
            x(context.Rw("odataversion"));
            useIdUrl = StringUtil.My(this.f.Rw("useidurl"), useIdUrl);
            this.pushOnlyHeaders = StringUtil.My(context.Rw("pushOnlyHeaders"), false);
            // Each parentid:* key is stored under StringUtil2.A(key, 9). The 9 is the length of
            // the parentid: prefix.
            string[] parentIdKeys = context.Bd().wq("parentid:*");
            foreach (string parentIdKey in parentIdKeys) {
                parentIds.E(StringUtil2.A(parentIdKey, 9), context.Rw(parentIdKey));
            }
            // The format, collectionformat, pushOnNavigation, parentType and navigationType values
            // each replace their default only when StringUtil.Xp is false for them. Format is
            // upper-cased and collectionformat lower-cased.
            if (!StringUtil.Xp(this.f.Rw("format"))) {
                dvg = this.f.Rw("format").ToUpper();
            }
            if (!StringUtil.Xp(this.f.Rw("collectionformat"))) {
                CollectionFormat = this.f.Rw("collectionformat").ToLower();
            }
            if (!StringUtil.Xp(this.f.Rw("pushOnNavigation"))) {
                PushOnNavigation = this.f.Rw("pushOnNavigation");
            }
            if (!StringUtil.Xp(this.f.Rw("parentType"))) {
                parentType = this.f.Rw("parentType");
            }
            if (!StringUtil.Xp(this.f.Rw("navigationType"))) {
                navigationType = this.f.Rw("navigationType");
            }
            // A CustomErrorParser object in the context is used as is, and it must be an
            // ErrorParser or the cast throws InvalidCastException. Otherwise a new ErrorParser is
            // built from the context.
            errorParser = context.RG("CustomErrorParser") != null ? (ErrorParser)context.RG("CustomErrorParser") : new ErrorParser(context);
            // Order matters here. ConfigureJson reads the PushOnNavigation, CollectionFormat and
            // parentType values set above, and it rewrites parentType before ConfigureXml branches
            // on it.
            ConfigureJson(context);
            ConfigureXml(context);
        }
        public void SetFullUrl(string url) {
            fullUrl = url;
        }
        public void SetHeadersPushed(bool pushed) {
            headersPushed = pushed;
        }
        public void SetContextState(ODataRequestContext state) {
            requestContext = state;
        }
        /// <summary>
        /// Passes the version to x and rebuilds only the JSON side. The XML aggregator and its maps
        /// stay as configured.
        /// </summary>
        public void ReinitializeWith(string version) {
            x(version);
            ConfigureJson(this.f);
        }
        /// <summary>
        /// Passes the value to xmlAggregator, which the constructor always creates, and to
        /// whichever JSON component exists.
        /// </summary>
        public void ForwardValue(string value) {
            xmlAggregator.W(value);
            if (jsonAggregator != null) {
                jsonAggregator.o(value);
            }
            if (this.jsonWriter != null) {
                ((IKeyAggregator)this.jsonWriter).K(value);
            }
        }
        /// <summary>
        /// The json test lower-cases the content type, but the xml and atom tests are
        /// case-sensitive. For example, application/json gives JSON and, if CollectionFormat is
        /// still empty, sets it to json. application/atom+xml gives XML. text/plain is stored as
        /// the format itself, so the next write records the Invalid markup error.
        /// </summary>
        public void DetectFormat(string contentType) {
            if (!StringUtil.Xp(contentType) && contentType.ToLower().Contains("json")) {
                dvg = "JSON";
                if (CollectionFormat.Equals("")) {
                    CollectionFormat = "json";
                }
            } else if (!StringUtil.Xp(contentType) && (contentType.Contains("xml") || contentType.Contains("atom"))) {
                dvg = "XML";
                if (CollectionFormat.Equals("")) {
                    CollectionFormat = "xml";
                }
            } else {
                dvg = contentType;
            }
        }
        /// <summary>
        /// Routes text by the current format. JSON goes to the aggregator, or to the writer when
        /// there is no aggregator; XML goes to the XML aggregator. CollectionFormat is passed on
        /// every call, so a value set later by DetectFormat still takes effect. Any exception is
        /// kept in parseError instead of propagating.
        /// </summary>
        public void WriteString(string text) {
            if (parseError == null) {
                try {
                    if (dvg.Equals("JSON")) {
                        if (jsonAggregator != null) {
                            jsonAggregator.bU(CollectionFormat);
                            jsonAggregator.b(text);
                        } else {
                            this.jsonWriter.E(text);
                        }
                    } else if (dvg.Equals("XML")) {
                        xmlAggregator.u(CollectionFormat);
                        xmlAggregator.K(text);
                    } else {
                        parseError = ErrorFactory.K("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] { dvg });
                    }
                } catch (System.Exception ex) {
                    parseError = ex;
                }
            }
        }
        /// <summary>
        /// Same routing and error capture as WriteString, for count characters of buffer starting
        /// at offset.
        /// </summary>
        public void WriteChars(char[] buffer, int offset, int count) {
            if (parseError == null) {
                try {
                    if (dvg.Equals("JSON")) {
                        if (jsonAggregator != null) {
                            jsonAggregator.bU(CollectionFormat);
                            jsonAggregator.N(buffer, offset, count);
                        } else {
                            this.jsonWriter.r(buffer, offset, count);
                        }
                    } else if (dvg.Equals("XML")) {
                        xmlAggregator.u(CollectionFormat);
                        xmlAggregator.K(buffer, offset, count);
                    } else {
                        parseError = ErrorFactory.K("500", "Invalid markup. Expected xml or json, but instead found [{0}].", new object[] { dvg });
                    }
                } catch (System.Exception ex) {
                    parseError = ex;
                }
            }
        }
        /// <summary>
        /// An error held by errorParser is thrown first, then parseError; only after that are the
        /// components finished. The header push and paging follow for the aggregator when its X is
        /// 0, and for the writer when CompleteWith has not run. The XML side is finished only when
        /// the format is XML, with the same follow-up when its J is 0.
        /// </summary>
        public void FinishAndFlush() {
            if (errorParser != null && errorParser.b() != null) {
                throw errorParser.b();
            }
            if (parseError != null) {
                throw parseError;
            }
            if (jsonAggregator != null) {
                jsonAggregator.K();
                if (jsonAggregator.X == 0) {
                    PushHeaderRow();
                    if (!StringUtil.Xp(jsonAggregator.u)) {
                        this.KeepPaging(jsonAggregator.u);
                    } else if (jsonAggregator.P() && !StringUtil.Xp(this.f.Rw("top"))) {
                        this.KeepPaging("cdataoffset");
                    }
                }
            }
            if (this.jsonWriter != null) {
                ((AggregateDefaults)this.jsonWriter).A();
                if (!completed) {
                    PushHeaderRow();
                    if (!StringUtil.Xp(((AggregateDefaults)this.jsonWriter).c())) {
                        this.KeepPaging(((AggregateDefaults)this.jsonWriter).c());
                    }
                }
            }
            if (xmlAggregator != null && "XML".Equals(dvg)) {
                xmlAggregator.Q();
                if (xmlAggregator.J == 0) {
                    PushHeaderRow();
                    if (!StringUtil.Xp(xmlAggregator.A)) {
                        this.KeepPaging(xmlAggregator.A);
                    }
                }
            }
        }
        /// <summary>
        /// Acts only when the connection's KeepPagingOnEmptyRows check, given true as fallback,
        /// passes. It then passes nextPage with the key meta:keeppaging and calls Bq on the
        /// context.
        /// </summary>
        private void KeepPaging(string nextPage) {
            if (((ConnectionSettings)this.f.RG("connection")).dM("KeepPagingOnEmptyRows", true)) {
                this.f.Be().wC(true);
                this.f.HZ("meta:keeppaging", nextPage);
                this.f.Bq();
            }
        }
        /// <summary>
        /// Acts only when headers were marked pushed and pushOnlyHeaders is on. It then records
        /// pushOnlyHeaders as true and adds header values, which requires requestContext to be set.
        /// </summary>
        private void PushHeaderRow() {
            if (headersPushed && this.pushOnlyHeaders) {
                this.f.Be().wC(true);
                this.f.Be().TO("pushOnlyHeaders", "true");
                AddHeaderValues(this.f);
                this.f.Bq();
            }
        }
        /// <summary>
        /// Same as FinishAndFlush, including the rethrowing of stored errors.
        /// </summary>
        public void Finish() {
            this.FinishAndFlush();
        }
        private void MapIdPaths(HeaderCollection elementMap, string basePath) {
            elementMap.h(basePath + "/__metadata/uri", "id");
            elementMap.h(basePath + "/__metadata/id", "id");
            elementMap.h(basePath + "/[@odata.id]", "id");
        }
        private void MapEtagPaths(HeaderCollection elementMap, string basePath) {
            elementMap.h(basePath + "/__metadata/etag", "entry:entry_etag");
            elementMap.h(basePath + "/[@odata.etag]", "entry:entry_etag");
        }
        /// <summary>
        /// Uses subRepeatPaths when its Cq() is above zero, otherwise repeatPaths. Each chosen path
        /// gets the etag keys, gets id keys only when useIdUrl is set, and gets one aggregateMap
        /// entry per collection. For path /json/value and collection Tags, that entry pairs
        /// /json/value/Tags with Tags.
        /// </summary>
        private void MapEntryPaths(HeaderCollection elementMap, ColumnSet<string> repeatPaths, ColumnSet<string> subRepeatPaths, HeaderCollection aggregateMap, string[] collections) {
            ColumnSet<string> paths = subRepeatPaths.Cq() > 0 ? subRepeatPaths : repeatPaths;
            PathEnumerator<string> enumerator = paths.t();
            try {
                while (enumerator.MoveNext()) {
                    string path = enumerator.Current;
                    this.MapEtagPaths(elementMap, path);
                    if (useIdUrl) {
                        this.MapIdPaths(elementMap, path);
                    }
                    if (collections != null) {
                        foreach (string collection in collections) {
                            aggregateMap.h(string.Concat(path, "/", collection), collection);
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }
        /// <summary>
        /// XML counterpart of MapEntryPaths, without etag or id keys. With path /feed/entry and
        /// collection Tags, it pairs /feed/entry/content/properties/Tags with Tags. Nothing is
        /// added when collections is null.
        /// </summary>
        private void MapXmlCollectionPaths(ColumnSet<string> repeatPaths, ColumnSet<string> subRepeatPaths, HeaderCollection aggregateMap, string[] collections) {
            ColumnSet<string> paths = subRepeatPaths.Cq() > 0 ? subRepeatPaths : repeatPaths;
            PathEnumerator<string> enumerator = paths.t();
            try {
                while (enumerator.MoveNext()) {
                    string path = enumerator.Current;
                    if (collections != null) {
                        foreach (string collection in collections) {
                            aggregateMap.h(string.Concat(path, "/content/properties/", collection), collection);
                        }
                    }
                }
            } finally {
                if (enumerator != null) {
                    ((System.IDisposable)enumerator).Dispose();
                }
            }
        }
        private void ConfigureJson(ExecutionContext context) {
            string[] collections = null;
            if (!StringUtil.Xp(context.Rw("collections"))) {
                collections = StringUtil.GK(context.Rw("collections"), true);
            }
            HeaderCollection elementMap = new HeaderCollection();
            HeaderCollection aggregateMap = new HeaderCollection();
            ColumnSet<string> repeatPaths = new ColumnSet<string>();
            ColumnSet<string> subRepeatPaths = new ColumnSet<string>();
            // Navigation parent types are folded into their top-level forms by changing the field
            // itself, so ConfigureXml and any later ReinitializeWith see EntitySet or Singleton.
            if (parentType.Equals("NavigationCollection")) {
                parentType = "EntitySet";
            } else if (parentType.Equals("NavigationEntity")) {
                parentType = "Singleton";
            }
            string resultsPath = "/json/d/results/";
            // When s equals 1, the results segment is dropped, so the path becomes /json/d/
            // instead of /json/d/results/.
            if (s == 1d) {
                resultsPath = "/json/d/";
            }
            string entityName = "";
            if (!StringUtil.Xp(context.Rw("xpathentityname"))) {
                entityName = context.Rw("xpathentityname");
            }
            // subrepeatXPaths entries are collected first, so MapEntryPaths below prefers them
            // over repeatPaths whenever any exist.
            int subRepeatCount = this.f.RR("subrepeatXPaths");
            for (int index = 0; index < subRepeatCount; index++) {
                subRepeatPaths.Add(this.f.HG("subrepeatXPaths", index));
            }
            // A non-empty PushOnNavigation selects the JsonAggregator, which is configured with
            // both repeat and sub-repeat paths. Otherwise a JsonWriter is set up with repeat paths
            // only.
            if (!StringUtil.Xp(PushOnNavigation)) {
                jsonAggregator = new JsonAggregator(context);
                jsonAggregator.m(FormatSettings.aee);
                jsonAggregator.bU(!StringUtil.Xp(CollectionFormat) ? CollectionFormat : "json");
                jsonAggregator.bl(StringUtil.My(context.Rw("prettyprintaggregates"), true));
                jsonAggregator.bS(false);
                jsonAggregator.x((IContentSink)this);
                jsonAggregator.N((IErrorSink)errorParser);
                if (StringUtil.Xp(PushOnNavigation)) {
                    if (parentType.Equals("EntitySet")) {
                        repeatPaths.Add(StringUtil2.V(resultsPath, 0, resultsPath.Length - 1));
                        repeatPaths.Add("/json/value" + entityName);
                    } else {
                        repeatPaths.Add(StringUtil2.V(resultsPath, 0, resultsPath.Length - 1));
                        repeatPaths.Add("/json" + entityName);
                    }
                    MapEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                } else if (s >= 4d) {
                    if (parentType.Equals("EntitySet")) {
                        if (!StringUtil.Xp(context.Rw("nestedExpandNavigationName"))) {
                            repeatPaths.Add("/json/value/" + PushOnNavigation);
                            subRepeatPaths.Add("/json/value/" + PushOnNavigation + "/" + context.Rw("nestedExpandNavigationName"));
                            for (int index = 0; index < context.RR("elementmap:path"); index++) {
                                elementMap.h(context.HG("elementmap:path", index), context.HG("elementmap:name", index));
                            }
                        } else {
                            repeatPaths.Add("/json/value");
                            subRepeatPaths.Add("/json/value/" + PushOnNavigation);
                        }
                    } else {
                        repeatPaths.Add("/json");
                        subRepeatPaths.Add("/json/" + PushOnNavigation);
                    }
                    if (useIdUrl) {
                        MapEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                    }
                    MapEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                } else {
                    if (parentType.Equals("EntitySet")) {
                        if (navigationType.Equals("Collection")) {
                            repeatPaths.Add(resultsPath);
                            subRepeatPaths.Add(resultsPath + PushOnNavigation + "/results");
                        } else {
                            repeatPaths.Add(resultsPath);
                            subRepeatPaths.Add(resultsPath + PushOnNavigation);
                        }
                        repeatPaths.Add("/json/value/");
                        subRepeatPaths.Add("/json/value/" + PushOnNavigation);
                    } else {
                        // For a singleton parent, the first MapEntryPaths call runs before the
                        // /json/d/ paths are added. At that point it covers only
                        // /json/<navigation>, unless subrepeatXPaths supplied sub-repeat paths.
                        repeatPaths.Add("/json/" + PushOnNavigation);
                        for (int index = 0; index < context.RR("elementmap:path"); index++) {
                            elementMap.h("/json/" + context.HG("elementmap:path", index), context.HG("elementmap:name", index));
                        }
                        MapEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                        if (navigationType.Equals("Collection")) {
                            repeatPaths.Add("/json/d/");
                            subRepeatPaths.Add("/json/d/" + PushOnNavigation + "/results");
                        } else {
                            repeatPaths.Add("/json/d/");
                            subRepeatPaths.Add("/json/d/" + PushOnNavigation);
                        }
                    }
                    MapEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                }
                // Count and etag keys cover both the /json/d/ layout and the top-level odata.count
                // forms.
                elementMap.h("/json/d/[@odata.etag]", "entry_etag");
                elementMap.h("/json/d/__count", "odata:count");
                elementMap.h("/json/[odata.count]", "odata:count");
                elementMap.h("/json/[@odata.count]", "odata:count");
                jsonAggregator.F(false);
                jsonAggregator.W(subRepeatPaths);
                jsonAggregator.bb(aggregateMap);
                jsonAggregator.l(true);
                jsonAggregator.bN(false);
                jsonAggregator.b(elementMap, repeatPaths, true);
            } else {
                this.jsonWriter = new JsonWriter(context);
                this.jsonWriter.S(AggregateDefaults.w);
                this.jsonWriter.K(StringUtil.My(context.Rw("prettyprintaggregates"), true));
                this.jsonWriter.F((IFieldSink)this);
                this.jsonWriter.u('_');
                this.jsonWriter.i(errorParser);
                // Any setcustompaths entries replace the built-in repeat paths entirely.
                // Otherwise, an EntitySet whose urltype is not id reads /json/d/results and
                // /json/value, each suffixed by xpathentityname. Every other case reads /json/d
                // and /json.
                if (context.RR("setcustompaths") > 0) {
                    for (int index = 0; index < context.RR("setcustompaths"); index++) {
                        repeatPaths.Add(context.HG("setcustompaths", index));
                    }
                } else if (parentType.Equals("EntitySet") && !"id".Equals(context.Rw("urltype"))) {
                    repeatPaths.Add("/json/d/results" + entityName);
                    repeatPaths.Add("/json/value" + entityName);
                    if (!StringUtil.Xp(context.Rw("FeedPotentialXpath"))) {
                        repeatPaths.Add(context.Rw("FeedPotentialXpath"));
                    }
                    // renamepath entries are added under both prefixes, so one rename applies to
                    // either JSON layout.
                    AddRenamePaths(context, "/json/d/results/", elementMap);
                    AddRenamePaths(context, "/json/value/", elementMap);
                } else {
                    repeatPaths.Add("/json/d" + entityName);
                    repeatPaths.Add("/json" + entityName);
                    AddRenamePaths(context, "/json/d/", elementMap);
                    AddRenamePaths(context, "/json/", elementMap);
                }
                MapEntryPaths(elementMap, repeatPaths, subRepeatPaths, aggregateMap, collections);
                elementMap.h("/json/d/[@odata.etag]", "entry_etag");
                elementMap.h("/json/d/__next", "meta:nextpage");
                elementMap.h("/json/[odata.nextLink]", "meta:nextpage");
                elementMap.h("/json/[@odata.nextLink]", "meta:nextpage");
                elementMap.h("/json/d/__count", "odata:count");
                elementMap.h("/json/[odata.count]", "odata:count");
                elementMap.h("/json/[@odata.count]", "odata:count");
                // Each aggregate path also enters elementMap twice: once as is, and once in the
                // form StringUtil.wK returns when given _ and /.
                HeaderEnumerator aggregatePaths = aggregateMap.Q();
                while (aggregatePaths.@as()) {
                    string aggregatePath = (string)aggregatePaths.aM();
                    string aggregateName = (string)aggregateMap.t(aggregatePath);
                    elementMap.h(aggregatePath, aggregateName);
                    elementMap.h(StringUtil.wK(aggregatePath, "_", "/"), aggregateName);
                }
                for (int index = 0; index < context.RR("elementmap:path"); index++) {
                    elementMap.h("/json/" + context.HG("elementmap:path", index), context.HG("elementmap:name", index));
                }
                // The repeat-name map is built and passed to the writer only when
                // setrepeatnameelementmap is true.
                if (StringUtil.My(this.f.Rw("setrepeatnameelementmap"), false)) {
                    HeaderCollection repeatNameMap = new HeaderCollection();
                    for (int index = 0; index < context.RR("repeatnameelementmap:path"); index++) {
                        repeatNameMap.h("/json/" + context.HG("repeatnameelementmap:path", index), context.HG("repeatnameelementmap:name", index));
                    }
                    this.jsonWriter.V(repeatNameMap);
                }
                // All three next-link locations are handed to the writer, matching the
                // meta:nextpage keys mapped above.
                string[] nextLinkPaths = new string[3];
                nextLinkPaths[0] = "/json/[@odata.nextLink]";
                nextLinkPaths[1] = "/json/d/__next";
                nextLinkPaths[2] = "/json/[odata.nextLink]";
                this.jsonWriter.W(StringUtil.Tw(nextLinkPaths));
                this.jsonWriter.h(false);
                if (!StringUtil.Xp(this.f.Rw("jsonvaluedelimiter"))) {
                    this.jsonWriter.t(this.f.Rw("jsonvaluedelimiter"));
                }
                this.jsonWriter.sZ(elementMap);
                this.jsonWriter.sG(repeatPaths);
            }
        }
        /// <summary>
        /// Pairs the prefix plus each renamepath entry with the rename entry at the same index.
        /// Nothing is added when there are no entries.
        /// </summary>
        private static void AddRenamePaths(ExecutionContext context, string prefix, HeaderCollection elementMap) {
            if (context.RR("renamepath") > 0) {
                for (int index = 0; index < context.RR("renamepath"); index++) {
                    elementMap.h(prefix + context.HG("renamepath", index), context.HG("rename", index));
                }
            }
        }
        /// <summary>
        /// An explicit repeatpath wins. Otherwise PushOnNavigation picks a repeat and sub-repeat
        /// pair per parentType; with no navigation, EntitySet and Singleton both read /feed/entry
        /// and /entry. For example, Singleton with a Collection navigation gives repeat /entry and
        /// sub-repeat /entry/link/inline/feed/entry.
        /// </summary>
        private void ConfigureXml(ExecutionContext context) {
            xmlAggregator = new XmlAggregator(context);
            xmlAggregator.u(!StringUtil.Xp(CollectionFormat) ? CollectionFormat : "xml");
            xmlAggregator.P(true);
            xmlAggregator.V(false);
            xmlAggregator.h(this);
            xmlAggregator.F(StringUtil.My(context.Rw("setIndexParentNodes"), false));
            xmlAggregator.Q(StringUtil.My(context.Rw("selfClosingElementAsNull"), true));
            string[] collections = null;
            if (!StringUtil.Xp(context.Rw("collections"))) {
                collections = StringUtil.GK(context.Rw("collections"), true);
            }
            HeaderCollection elementMap = new HeaderCollection();
            HeaderCollection aggregateMap = new HeaderCollection();
            ColumnSet<string> repeatPaths = new ColumnSet<string>();
            ColumnSet<string> subRepeatPaths = new ColumnSet<string>();
            elementMap.h("/feed/link@rel", "link_rel");
            elementMap.h("/feed/link@href", "link_href");
            if (!StringUtil.Xp(context.Rw("repeatpath"))) {
                repeatPaths.Add(context.Rw("repeatpath"));
            } else if (!StringUtil.Xp(PushOnNavigation)) {
                if (parentType.Equals("EntitySet")) {
                    if (navigationType.Equals("Collection")) {
                        subRepeatPaths.Add("/feed/entry/link/inline/feed/entry");
                    } else {
                        subRepeatPaths.Add("/feed/entry/link/inline/entry");
                    }
                    repeatPaths.Add("/feed/entry");
                } else if (parentType.Equals("Singleton")) {
                    if (navigationType.Equals("Collection")) {
                        subRepeatPaths.Add("/entry/link/inline/feed/entry");
                    } else {
                        subRepeatPaths.Add("/entry/link/inline/entry");
                    }
                    repeatPaths.Add("/entry");
                } else if (parentType.Equals("NavigationCollection")) {
                    if (navigationType.Equals("Collection")) {
                        subRepeatPaths.Add("/inline/feed/entry/link/inline/feed/entry");
                    } else {
                        subRepeatPaths.Add("/inline/feed/entry/link/inline/entry");
                    }
                    repeatPaths.Add("/inline/feed/entry");
                } else if (parentType.Equals("NavigationEntity")) {
                    if (navigationType.Equals("Collection")) {
                        subRepeatPaths.Add("/inline/entry/link/inline/feed/entry");
                    } else {
                        subRepeatPaths.Add("/inline/entry/link/inline/entry");
                    }
                    repeatPaths.Add("/inline/entry");
                }
            } else {
                if (parentType.Equals("EntitySet") || parentType.Equals("Singleton")) {
                    repeatPaths.Add("/feed/entry");
                    repeatPaths.Add("/entry");
                } else if (parentType.Equals("NavigationCollection")) {
                    repeatPaths.Add("/inline/feed/entry");
                } else if (parentType.Equals("NavigationEntity")) {
                    repeatPaths.Add("/inline/entry");
                }
            }
            // subrepeatXPath is added on top of any sub-repeat path chosen above, including when
            // repeatpath was explicit.
            if (!StringUtil.Xp(this.f.Rw("subrepeatXPath"))) {
                subRepeatPaths.Add(this.f.Rw("subrepeatXPath"));
            }
            MapXmlCollectionPaths(repeatPaths, subRepeatPaths, aggregateMap, collections);
            elementMap.h("/feed/count", "odata:count");
            elementMap.h("/inline/count", "odata:count");
            elementMap.h("/inline/feed/count", "odata:count");
            elementMap.h("/count", "odata:count");
            // The aggregate loop is bounded by the aggregate:name count and the element-map loop
            // by the elementmap:name count, with paths read at the same indexes.
            for (int index = 0; index < context.RR("aggregate:name"); index++) {
                aggregateMap.h(context.HG("aggregate:path", index), context.HG("aggregate:name", index));
            }
            for (int index = 0; index < context.RR("elementmap:name"); index++) {
                elementMap.h(context.HG("elementmap:path", index), context.HG("elementmap:name", index));
            }
            bool getAllRepeatElementTags = StringUtil.My(context.Rw("other:getallrepeatelementtags"), true);
            xmlAggregator.S(aggregateMap);
            xmlAggregator.c(subRepeatPaths);
            xmlAggregator.m(elementMap, repeatPaths, getAllRepeatElementTags);
        }
        /// <summary>
        /// Needs requestContext. When headers is not null, a fullurl column is added if missing.
        /// The value list is then padded with nulls up to columns.r() - 1 entries before fullUrl is
        /// appended, which places it at the new column's position. Headers are then numbered from 1
        /// as odata:header_name and odata:header_value pairs.
        /// </summary>
        private void AddHeaderValues(ExecutionContext context) {
            HeaderCollection headers = requestContext.P();
            HeaderCollection cookies = requestContext.n();
            int headerIndex = 0;
            if (headers != null) {
                HeaderCollection columns = (HeaderCollection)context.Be().Bk();
                AttributeDefinition2 values = (AttributeDefinition2)context.Be().BX();
                if (!columns.ContainsKey("fullurl")) {
                    columns.h("fullurl", columns.r());
                    while (values.D() < columns.r() - 1) {
                        values.Add(null);
                    }
                    values.Add(fullUrl);
                }
                HeaderEnumerator headerNames = headers.Q();
                while (headerNames.@as()) {
                    headerIndex++;
                    string headerName = (string)headerNames.aM();
                    context.Be().Yd("odata:header_name", headerName, headerIndex);
                    context.Be().Yd("odata:header_value", (string)headers.t(headerName), headerIndex);
                }
            }
            // Cookies become one entry named cookies at the next index, joined as name=value with
            // "; " between them, for example a=1; b=2. With no headers, that index is 1.
            if (cookies != null) {
                TextBuilder cookieText = new TextBuilder();
                HeaderEnumerator cookieNames = cookies.Q();
                while (cookieNames.@as()) {
                    string cookieName = (string)cookieNames.aM();
                    cookieText.wn(cookieText.K() > 0 ? "; " : "").wn(cookieName).wn("=").wn(cookies.t(cookieName));
                }
                headerIndex++;
                context.Be().Yd("odata:header_name", "cookies", headerIndex);
                context.Be().Yd("odata:header_value", cookieText.ToString(), headerIndex);
            }
        }
        /// <summary>
        /// Marks the run complete, so FinishAndFlush skips the writer's header push. If headers
        /// were marked pushed, it emits header values once and clears the mark, so PushHeaderRow
        /// will not repeat them.
        /// </summary>
        public void CompleteWith(ExecutionContext context) {
            completed = true;
            if (headersPushed) {
                AddHeaderValues(context);
                headersPushed = false;
            }
            context.Bq();
        }
        public void ReceiveColumns(ColumnSet<EntityRecord> columns) {
        }
    }
}
