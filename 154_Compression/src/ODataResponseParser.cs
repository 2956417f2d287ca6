/*
 * Turns an OData response into rows. The constructor reads request settings from the context and
 * builds one JSON reader and one Atom XML reader, each with column maps from response paths to
 * output names. ReadString and ReadChars then route each chunk to the reader matching Format and
 * latch the first failure instead of throwing. CompletePaging, or Finish, first rethrows any error
 * and then finalises the readers. When a page yielded no items, it can push a header-only row and
 * store a next link under meta:keeppaging. The expected order is construction, optional setters
 * such as SetWriter and SetFormatFromContentType, the read calls, and then Finish.
 */
using System;
using Compression;

namespace Compression
{
    internal class ODataResponseParser : ODataService, IMetadataSink, IAtomVisitor, IAggregateSink, global::IMetadataSink
    {
        /// <summary>
        /// The first failure in ReadString or ReadChars is stored here. After that, input is
        /// ignored; CompletePaging rethrows it.
        /// </summary>
        private System.Exception error = null;

        /// <summary>
        /// Read from the useidurl setting; when set, MapRepeatPaths also maps the id locations
        /// under each repeat path.
        /// </summary>
        private bool useIdUrl = false;

        private LookupTable<string, string> parentIds = new LookupTable<string, string>();

        public bool isFirstPage = true;

        public bool skipEmptyRows = false;

        /// <summary>
        /// Lower-cased in the constructor. SetFormatFromContentType fills in json or xml only while
        /// it is still empty, and the active reader receives it again before each chunk.
        /// </summary>
        public string collectionFormat = "";

        /// <summary>
        /// When non-empty, ConfigureJsonReader builds NextPageLinkHandler rather than
        /// JsonAggregateReader, and ConfigureXmlReader uses its navigation-based paths. The value
        /// is the navigation property name appended to those paths.
        /// </summary>
        public string pushOnNavigation = "";

        /// <summary>
        /// Compared with EntitySet, Singleton, NavigationCollection and NavigationEntity in the
        /// Configure methods. ConfigureJsonReader rewrites the two Navigation values in place.
        /// </summary>
        private string parentType = "EntitySet";

        /// <summary>
        /// Only the value Collection is tested for; any other value selects the single-entry paths.
        /// </summary>
        private string navigationType = "Collection";

        /// <summary>
        /// Stored by SetBaseUrl and written into the fullurl column by WriteHeaders.
        /// </summary>
        private string baseUrl = null;

        /// <summary>
        /// Set through SetPushOnlyHeaders; OnEndOfPayload clears it after writing the headers once.
        /// </summary>
        private bool pushHeaders = false;

        /// <summary>
        /// From the pushOnlyHeaders setting; PushHeadersOnly acts only when this field and
        /// pushHeaders are both true.
        /// </summary>
        private bool pushOnlyHeaders = false;

        /// <summary>
        /// Set by OnEndOfPayload. CompletePaging pushes headers and keeps paging for the aggregate
        /// reader only while this is still false.
        /// </summary>
        private bool payloadEnded = false;

        /// <summary>
        /// Either the object stored in the context as CustomErrorParser or a new
        /// DefaultErrorParser. It is handed to whichever JSON reader gets built, and CompletePaging
        /// checks it before anything else.
        /// </summary>
        private readonly DefaultErrorParser errorParser = null;

        /// <summary>
        /// After construction exactly one of nextPageHandler and aggregateReader is non-null;
        /// pushOnNavigation decides which.
        /// </summary>
        private NextPageLinkHandler nextPageHandler = null;

        private JsonAggregateReader aggregateReader = null;

        /// <summary>
        /// The constructor always builds this, so SetPayloadSource and the XML branches use it
        /// without a null check.
        /// </summary>
        private NextPageLinkFilter xmlReader = null;

        /// <summary>
        /// Supplies the header and cookie tables that WriteHeaders reads, so SetWriter must run
        /// before headers are written.
        /// </summary>
        private ContentKind writer = null;

        public ODataResponseParser(IRequestContext context)
        {
            Context = context;
            SetODataVersion(context.xx("odataversion"));
            useIdUrl = StringUtil.HL(Context.xx("useidurl"), useIdUrl);
            pushOnlyHeaders = StringUtil.HL(context.xx("pushOnlyHeaders"), false);
            // Each context key matching parentid:* is stored under the key StringHelper2.l(key, 9)
            // produces; 9 is the length of the text parentid:.
            string[] parentIdKeys = context.MK().dC("parentid:*");
            foreach (string key in parentIdKeys)
            {
                parentIds.T(StringHelper2.l(key, 9), context.xx(key));
            }

            if (!StringUtil.Ts(Context.xx("format")))
            {
                // Upper-cased because ReadString, ReadChars and CompletePaging compare Format with
                // JSON and XML exactly.
                Format = Context.xx("format").ToUpper();
            }

            if (!StringUtil.Ts(Context.xx("collectionformat")))
            {
                collectionFormat = Context.xx("collectionformat").ToLower();
            }

            if (!StringUtil.Ts(Context.xx("pushOnNavigation")))
            {
                pushOnNavigation = Context.xx("pushOnNavigation");
            }

            if (!StringUtil.Ts(Context.xx("parentType")))
            {
                parentType = Context.xx("parentType");
            }

            if (!StringUtil.Ts(Context.xx("navigationType")))
            {
                navigationType = Context.xx("navigationType");
            }

            errorParser = ((context.xL("CustomErrorParser") != null) ? ((DefaultErrorParser)context.xL("CustomErrorParser")) : new DefaultErrorParser(context));
            // Both Configure methods build their paths from the settings read above, so they must
            // run last. ConfigureJsonReader runs first and may rewrite parentType, and
            // ConfigureXmlReader then sees the rewritten value.
            ConfigureJsonReader(context);
            ConfigureXmlReader(context);
        }

        public void SetBaseUrl(string url)
        {
            baseUrl = url;
        }

        public void SetPushOnlyHeaders(bool value)
        {
            pushHeaders = value;
        }

        public void SetWriter(ContentKind value)
        {
            writer = value;
        }

        /// <summary>
        /// Changes the OData version and rebuilds only the JSON reader, whose paths depend on the
        /// version. The rebuilt reader replaces the earlier one, so call this before reading any
        /// payload; the XML reader is kept as it was.
        /// </summary>
        public void SetPayloadFormat(string version)
        {
            SetODataVersion(version);
            ConfigureJsonReader(Context);
        }

        /// <summary>
        /// Forwards the same source to the XML reader and to whichever JSON reader exists.
        /// </summary>
        public void SetPayloadSource(string source)
        {
            xmlReader.z(source);
            if (nextPageHandler != null)
            {
                nextPageHandler.c(source);
            }

            if (aggregateReader != null)
            {
                aggregateReader.KK(source);
            }
        }

        /// <summary>
        /// For example, application/json;odata.metadata=minimal gives JSON and application/atom+xml
        /// gives XML. Only the JSON test lower-cases the input. Any other content type is stored as
        /// Format unchanged, and the next ReadString or ReadChars then records an invalid markup
        /// error.
        /// </summary>
        public void SetFormatFromContentType(string contentType)
        {
            if (!StringUtil.Ts(contentType) && contentType.ToLower().Contains("json"))
            {
                Format = "JSON";
                if (collectionFormat.Equals(""))
                {
                    collectionFormat = "json";
                }
            }
            else if (!StringUtil.Ts(contentType) && (contentType.Contains("xml") || contentType.Contains("atom")))
            {
                Format = "XML";
                if (collectionFormat.Equals(""))
                {
                    collectionFormat = "xml";
                }
            }
            else
            {
                Format = contentType;
            }
        }

        /// <summary>
        /// Routes one text chunk to the reader for Format. Once error is set, later chunks are
        /// dropped without notice and the error surfaces only in CompletePaging. In JSON mode
        /// nextPageHandler is used whenever it exists.
        /// </summary>
        public void ReadString(string text)
        {
            if (error == null)
            {
                try
                {
                    if (Format.Equals("JSON"))
                    {
                        if (nextPageHandler != null)
                        {
                            nextPageHandler.KA(collectionFormat);
                            nextPageHandler.e(text);
                        }
                        else
                        {
                            aggregateReader.c(text);
                        }
                    }
                    else if (Format.Equals("XML"))
                    {
                        xmlReader.c(collectionFormat);
                        xmlReader.a(text);
                    }
                    else
                    {
                        // An unrecognised Format is recorded as the latched error rather than
                        // thrown here.
                        error = ErrorFactory.Q("500", "Invalid markup. Expected xml or json, but instead found [{0}].", Format);
                    }
                }
                catch (System.Exception ex)
                {
                    error = ex;
                }
            }
        }

        /// <summary>
        /// Same routing and error latching as ReadString, for count characters of buffer starting
        /// at offset.
        /// </summary>
        public void ReadChars(char[] buffer, int offset, int count)
        {
            if (error == null)
            {
                try
                {
                    if (Format.Equals("JSON"))
                    {
                        if (nextPageHandler != null)
                        {
                            nextPageHandler.KA(collectionFormat);
                            nextPageHandler.k(buffer, offset, count);
                        }
                        else
                        {
                            aggregateReader.i(buffer, offset, count);
                        }
                    }
                    else if (Format.Equals("XML"))
                    {
                        xmlReader.c(collectionFormat);
                        xmlReader.v(buffer, offset, count);
                    }
                    else
                    {
                        error = ErrorFactory.Q("500", "Invalid markup. Expected xml or json, but instead found [{0}].", Format);
                    }
                }
                catch (System.Exception ex)
                {
                    error = ex;
                }
            }
        }

        /// <summary>
        /// The error parser's error is thrown before any latched read error. After that, each
        /// reader finishes its page. When a page produced no items, a header-only row is pushed,
        /// and if the reader found a next link, KeepPaging receives it so an empty page does not
        /// end the result.
        /// </summary>
        public void CompletePaging()
        {
            if (errorParser != null && errorParser.j() != null)
            {
                throw errorParser.j();
            }
            if (error != null)
            {
                throw error;
            }

            if (nextPageHandler != null)
            {
                nextPageHandler.ApplyNextPage();
                // ItemCount is read after ApplyNextPage has run.
                if (nextPageHandler.ItemCount == 0)
                {
                    PushHeadersOnly();
                    if (!StringUtil.Ts(nextPageHandler.NextLink))
                    {
                        KeepPaging(nextPageHandler.NextLink);
                    }
                    else if (nextPageHandler.HasNextPage() && !StringUtil.Ts(Context.xx("top")))
                    {
                        KeepPaging("cdataoffset");
                    }
                }
            }

            if (aggregateReader != null)
            {
                aggregateReader.G();
                // Headers are pushed and paging continues for this reader only if OnEndOfPayload
                // has not run; aggregateReader.h() supplies the link.
                if (!payloadEnded)
                {
                    PushHeadersOnly();
                    if (!StringUtil.Ts(aggregateReader.h()))
                    {
                        KeepPaging(aggregateReader.h());
                    }
                }
            }

            // The XML reader always exists, so Format is also checked so that it finishes only for
            // XML payloads.
            if (xmlReader != null && "XML".Equals(Format))
            {
                xmlReader.WritePagingMetadata();
                if (xmlReader.PageCount == 0)
                {
                    PushHeadersOnly();
                    if (!StringUtil.Ts(xmlReader.NextLink))
                    {
                        KeepPaging(xmlReader.NextLink);
                    }
                }
            }
        }

        private void KeepPaging(string nextLink)
        {
            // Gated by the connection option KeepPagingOnEmptyRows, read with true as the second
            // argument. The link is stored under meta:keeppaging before Context.MC() is called.
            if (((DriverConnection)Context.xL("connection")).VO("KeepPagingOnEmptyRows", true))
            {
                Context.MV().dp(true);
                Context.pO("meta:keeppaging", nextLink);
                Context.MC();
            }
        }

        private void PushHeadersOnly()
        {
            // Requires both flags. It sets pushOnlyHeaders to true on Context.MV(), adds the
            // header columns through WriteHeaders and then calls Context.MC().
            if (pushHeaders && pushOnlyHeaders)
            {
                Context.MV().dp(true);
                Context.MV().pL("pushOnlyHeaders", "true");
                WriteHeaders(Context);
                Context.MC();
            }
        }

        /// <summary>
        /// Behaves exactly like CompletePaging, including the exceptions it throws.
        /// </summary>
        public void Finish()
        {
            CompletePaging();
        }

        private void MapIdPaths(ColumnSchema columns, string path)
        {
            columns.m(path + "/__metadata/uri", "id");
            columns.m(path + "/__metadata/id", "id");
            columns.m(path + "/[@odata.id]", "id");
        }

        private void MapEtagPaths(ColumnSchema columns, string path)
        {
            columns.m(path + "/__metadata/etag", "entry:entry_etag");
            columns.m(path + "/[@odata.etag]", "entry:entry_etag");
        }

        /// <summary>
        /// Uses subRepeatPaths when subRepeatPaths.bC() is above zero, otherwise repeatPaths. For
        /// each path it maps etag paths, id paths when useIdUrl is set, and each collection name
        /// into collectionColumns. Example: path /json/value/Orders with collections Tags maps
        /// /json/value/Orders/Tags to Tags. A null collections adds no collection columns.
        /// </summary>
        private void MapRepeatPaths(ColumnSchema columns, RowList<string> repeatPaths, RowList<string> subRepeatPaths, ColumnSchema collectionColumns, string[] collections)
        {
            RowList<string> paths = subRepeatPaths.bC() > 0 ? subRepeatPaths : repeatPaths;
            using (ItemEnumerator<string> enumerator = paths.i())
            {
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current;
                    MapEtagPaths(columns, item);
                    if (useIdUrl)
                    {
                        MapIdPaths(columns, item);
                    }

                    if (collections != null)
                    {
                        foreach (string collection in collections)
                        {
                            collectionColumns.m(item + "/" + collection, collection);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// XML counterpart of the collection step in MapRepeatPaths, with the same choice of path
        /// list. Collections sit under content/properties, so /feed/entry with collection Tags maps
        /// /feed/entry/content/properties/Tags to Tags.
        /// </summary>
        private void MapCollectionProperties(RowList<string> repeatPaths, RowList<string> subRepeatPaths, ColumnSchema collectionColumns, string[] collections)
        {
            RowList<string> paths = subRepeatPaths.bC() > 0 ? subRepeatPaths : repeatPaths;
            using (ItemEnumerator<string> enumerator = paths.i())
            {
                while (enumerator.MoveNext())
                {
                    string item = enumerator.Current;
                    if (collections != null)
                    {
                        foreach (string collection in collections)
                        {
                            collectionColumns.m(item + "/content/properties/" + collection, collection);
                        }
                    }
                }
            }
        }

        private void ConfigureJsonReader(IRequestContext context)
        {
            string[] collections = null;
            if (!StringUtil.Ts(context.xx("collections")))
            {
                collections = StringUtil.Pw(context.xx("collections"), true);
            }

            ColumnSchema columns = new ColumnSchema();
            ColumnSchema collectionColumns = new ColumnSchema();
            RowList<string> repeatPaths = new RowList<string>();
            RowList<string> subRepeatPaths = new RowList<string>();
            // The navigation parent types are folded into EntitySet and Singleton, and the field
            // keeps the folded value.
            if (parentType.Equals("NavigationCollection"))
            {
                parentType = "EntitySet";
            }
            else if (parentType.Equals("NavigationEntity"))
            {
                parentType = "Singleton";
            }

            // Verbose JSON wraps a collection in d/results, except OData 1.0, which places it
            // directly under d.
            string resultsPath = "/json/d/results/";
            if (ODataVersion == 1.0)
            {
                resultsPath = "/json/d/";
            }

            string entityName = "";
            if (!StringUtil.Ts(context.xx("xpathentityname")))
            {
                entityName = context.xx("xpathentityname");
            }

            // Sub-repeat paths from subrepeatXPaths are added first. If any are present,
            // MapRepeatPaths maps under the sub-repeat list rather than the repeat list.
            int count = Context.xE("subrepeatXPaths");
            for (int i = 0; i < count; i++)
            {
                subRepeatPaths.Add(Context.UZ("subrepeatXPaths", i));
            }

            if (!StringUtil.Ts(pushOnNavigation))
            {
                nextPageHandler = new NextPageLinkHandler(context);
                nextPageHandler.j(JsonFormat.afn);
                nextPageHandler.KA((!StringUtil.Ts(collectionFormat)) ? collectionFormat : "json");
                nextPageHandler.Kb(StringUtil.HL(context.xx("prettyprintaggregates"), true));
                nextPageHandler.KL(false);
                nextPageHandler.f(this);
                nextPageHandler.i(errorParser);
                // OData 4 JSON has a collection under value and a single entity at the root, with
                // the navigation property nested in each. With pushOnNavigation Orders and an
                // EntitySet parent, rows come from /json/value and child rows from
                // /json/value/Orders.
                if (ODataVersion >= 4.0)
                {
                    if (parentType.Equals("EntitySet"))
                    {
                        // A nested expand reads one level deeper. For example, Orders with
                        // nestedExpandNavigationName Items gives sub-repeat path
                        // /json/value/Orders/Items, and element-map paths are mapped as given,
                        // without a prefix.
                        if (!StringUtil.Ts(context.xx("nestedExpandNavigationName")))
                        {
                            repeatPaths.Add("/json/value/" + pushOnNavigation);
                            subRepeatPaths.Add("/json/value/" + pushOnNavigation + "/" + context.xx("nestedExpandNavigationName"));
                            count = context.xE("elementmap:path");
                            for (int index = 0; index < count; index++)
                            {
                                columns.m(context.UZ("elementmap:path", index), context.UZ("elementmap:name", index));
                            }
                        }
                        else
                        {
                            repeatPaths.Add("/json/value");
                            subRepeatPaths.Add("/json/value/" + pushOnNavigation);
                        }

                        if (useIdUrl)
                        {
                            MapRepeatPaths(columns, repeatPaths, subRepeatPaths, collectionColumns, collections);
                        }

                        MapRepeatPaths(columns, repeatPaths, subRepeatPaths, collectionColumns, collections);
                    }
                    else
                    {
                        repeatPaths.Add("/json");
                        subRepeatPaths.Add("/json/" + pushOnNavigation);
                        if (useIdUrl)
                        {
                            MapRepeatPaths(columns, repeatPaths, subRepeatPaths, collectionColumns, collections);
                        }

                        MapRepeatPaths(columns, repeatPaths, subRepeatPaths, collectionColumns, collections);
                    }
                }
                else
                {
                    // Before OData 4, both the verbose layout and the /json/value layout are
                    // registered; a Collection navigation adds /results below the property.
                    if (parentType.Equals("EntitySet"))
                    {
                        if (navigationType.Equals("Collection"))
                        {
                            repeatPaths.Add(resultsPath);
                            subRepeatPaths.Add(resultsPath + pushOnNavigation + "/results");
                        }
                        else
                        {
                            repeatPaths.Add(resultsPath);
                            subRepeatPaths.Add(resultsPath + pushOnNavigation);
                        }

                        repeatPaths.Add("/json/value/");
                        subRepeatPaths.Add("/json/value/" + pushOnNavigation);
                    }
                    else
                    {
                        // For a single parent, the navigation property under /json is a repeat
                        // path and element-map paths get a /json/ prefix. Paths are mapped once
                        // before the d-wrapped paths are added and again at the end.
                        repeatPaths.Add("/json/" + pushOnNavigation);
                        count = context.xE("elementmap:path");
                        for (int index = 0; index < count; index++)
                        {
                            columns.m("/json/" + context.UZ("elementmap:path", index), context.UZ("elementmap:name", index));
                        }

                        MapRepeatPaths(columns, repeatPaths, subRepeatPaths, collectionColumns, collections);
                        if (navigationType.Equals("Collection"))
                        {
                            repeatPaths.Add("/json/d/");
                            subRepeatPaths.Add("/json/d/" + pushOnNavigation + "/results");
                        }
                        else
                        {
                            repeatPaths.Add("/json/d/");
                            subRepeatPaths.Add("/json/d/" + pushOnNavigation);
                        }
                    }

                    MapRepeatPaths(columns, repeatPaths, subRepeatPaths, collectionColumns, collections);
                }

                // Count appears as __count in verbose JSON and as odata.count or @odata.count in
                // later formats; all three map to odata:count.
                columns.m("/json/d/[@odata.etag]", "entry_etag");
                columns.m("/json/d/__count", "odata:count");
                columns.m("/json/[odata.count]", "odata:count");
                columns.m("/json/[@odata.count]", "odata:count");
                nextPageHandler.SetUseNullCheck(false);
                nextPageHandler.Q(subRepeatPaths);
                nextPageHandler.KK(collectionColumns);
                nextPageHandler.h(true);
                nextPageHandler.Ke(false);
                nextPageHandler.c(columns, repeatPaths, true);
            }
            else
            {
                // Without pushOnNavigation, JsonAggregateReader reads the response. A
                // setcustompaths list replaces every computed repeat path. Otherwise an EntitySet
                // not addressed by id reads rows from d/results or value, and any other target
                // reads from d or the root, each with xpathentityname appended.
                aggregateReader = new JsonAggregateReader(context);
                aggregateReader.k(AggregateFormat.V);
                aggregateReader.P(StringUtil.HL(context.xx("prettyprintaggregates"), true));
                aggregateReader.f(this);
                aggregateReader.G('_');
                aggregateReader.pc(errorParser);
                if (context.xE("setcustompaths") > 0)
                {
                    count = context.xE("setcustompaths");
                    for (int index = 0; index < count; index++)
                    {
                        repeatPaths.Add(context.UZ("setcustompaths", index));
                    }
                }
                else if (parentType.Equals("EntitySet") && !"id".Equals(context.xx("urltype")))
                {
                    repeatPaths.Add("/json/d/results" + entityName);
                    repeatPaths.Add("/json/value" + entityName);
                    if (!StringUtil.Ts(context.xx("FeedPotentialXpath")))
                    {
                        repeatPaths.Add(context.xx("FeedPotentialXpath"));
                    }

                    AddRenamePaths(context, "/json/d/results/", columns);
                    AddRenamePaths(context, "/json/value/", columns);
                }
                else
                {
                    repeatPaths.Add("/json/d" + entityName);
                    repeatPaths.Add("/json" + entityName);
                    AddRenamePaths(context, "/json/d/", columns);
                    AddRenamePaths(context, "/json/", columns);
                }

                MapRepeatPaths(columns, repeatPaths, subRepeatPaths, collectionColumns, collections);
                columns.m("/json/d/[@odata.etag]", "entry_etag");
                columns.m("/json/d/__next", "meta:nextpage");
                columns.m("/json/[odata.nextLink]", "meta:nextpage");
                columns.m("/json/[@odata.nextLink]", "meta:nextpage");
                columns.m("/json/d/__count", "odata:count");
                columns.m("/json/[odata.count]", "odata:count");
                columns.m("/json/[@odata.count]", "odata:count");
                // Each collection column is also added to the main columns twice: under its own
                // path, and under the path StringUtil.VQ returns for it with '_' and '/' as
                // arguments.
                KeyEnumerator enumerator = collectionColumns.e();
                while (enumerator.SO())
                {
                    string path = (string)enumerator.MZ();
                    columns.m(path, (string)collectionColumns.w(path));
                    columns.m(StringUtil.VQ(path, "_", "/"), (string)collectionColumns.w(path));
                }

                count = context.xE("elementmap:path");
                for (int index = 0; index < count; index++)
                {
                    columns.m("/json/" + context.UZ("elementmap:path", index), context.UZ("elementmap:name", index));
                }

                // Repeat-name mappings are built only when the setrepeatnameelementmap check
                // succeeds; their paths get the same /json/ prefix.
                if (StringUtil.HL(Context.xx("setrepeatnameelementmap"), false))
                {
                    ColumnSchema repeatNames = new ColumnSchema();
                    count = context.xE("repeatnameelementmap:path");
                    for (int index = 0; index < count; index++)
                    {
                        repeatNames.m("/json/" + context.UZ("repeatnameelementmap:path", index), context.UZ("repeatnameelementmap:name", index));
                    }

                    aggregateReader.v(repeatNames);
                }

                // The three next-link locations, verbose __next, odata.nextLink and
                // @odata.nextLink, are also handed to the reader as a list, in addition to the
                // meta:nextpage mappings made earlier.
                aggregateReader.Q(StringUtil.yE(new string[] { "/json/[@odata.nextLink]", "/json/d/__next", "/json/[odata.nextLink]" }));
                aggregateReader.i(false);
                if (!StringUtil.Ts(Context.xx("jsonvaluedelimiter")))
                {
                    aggregateReader.h(Context.xx("jsonvaluedelimiter"));
                }

                aggregateReader.qZ(columns);
                aggregateReader.qA(repeatPaths);
            }
        }

        /// <summary>
        /// renamepath and rename are parallel lists: entry i of renamepath, with prefix added, maps
        /// to entry i of rename. With prefix /json/value/, renamepath Name and rename FullName, the
        /// path /json/value/Name maps to FullName. The count is read again on each pass of the
        /// loop.
        /// </summary>
        private static void AddRenamePaths(IRequestContext context, string prefix, ColumnSchema columns)
        {
            if (context.xE("renamepath") > 0)
            {
                for (int i = 0; i < context.xE("renamepath"); i++)
                {
                    columns.m(prefix + context.UZ("renamepath", i), context.UZ("rename", i));
                }
            }
        }

        /// <summary>
        /// Builds the Atom XML reader. Repeat paths follow a priority: an explicit repeatpath
        /// setting, then navigation-based paths when pushOnNavigation is set, then paths chosen by
        /// parentType. Under a navigation push, parent rows come from the entry and child rows from
        /// its link/inline element. For example, an EntitySet with a Collection navigation reads
        /// /feed/entry with children at /feed/entry/link/inline/feed/entry.
        /// </summary>
        private void ConfigureXmlReader(IRequestContext context)
        {
            xmlReader = new NextPageLinkFilter(context);
            xmlReader.c((!StringUtil.Ts(collectionFormat)) ? collectionFormat : "xml");
            xmlReader.B(true);
            xmlReader.r(false);
            xmlReader.aF(this);
            xmlReader.s(StringUtil.HL(context.xx("setIndexParentNodes"), false));
            xmlReader.SetIncludeLinks(StringUtil.HL(context.xx("selfClosingElementAsNull"), true));
            string[] collections = null;
            if (!StringUtil.Ts(context.xx("collections")))
            {
                collections = StringUtil.Pw(context.xx("collections"), true);
            }

            ColumnSchema columns = new ColumnSchema();
            ColumnSchema collectionColumns = new ColumnSchema();
            RowList<string> repeatPaths = new RowList<string>();
            RowList<string> subRepeatPaths = new RowList<string>();
            // The feed-level link rel and href are always captured as link_rel and link_href.
            columns.m("/feed/link@rel", "link_rel");
            columns.m("/feed/link@href", "link_href");
            if (!StringUtil.Ts(context.xx("repeatpath")))
            {
                repeatPaths.Add(context.xx("repeatpath"));
            }
            else if (!StringUtil.Ts(pushOnNavigation))
            {
                if (parentType.Equals("EntitySet"))
                {
                    if (navigationType.Equals("Collection"))
                    {
                        subRepeatPaths.Add("/feed/entry/link/inline/feed/entry");
                    }
                    else
                    {
                        subRepeatPaths.Add("/feed/entry/link/inline/entry");
                    }

                    repeatPaths.Add("/feed/entry");
                }
                else if (parentType.Equals("Singleton"))
                {
                    if (navigationType.Equals("Collection"))
                    {
                        subRepeatPaths.Add("/entry/link/inline/feed/entry");
                    }
                    else
                    {
                        subRepeatPaths.Add("/entry/link/inline/entry");
                    }

                    repeatPaths.Add("/entry");
                }
                else if (parentType.Equals("NavigationCollection"))
                {
                    if (navigationType.Equals("Collection"))
                    {
                        subRepeatPaths.Add("/inline/feed/entry/link/inline/feed/entry");
                    }
                    else
                    {
                        subRepeatPaths.Add("/inline/feed/entry/link/inline/entry");
                    }

                    repeatPaths.Add("/inline/feed/entry");
                }
                else if (parentType.Equals("NavigationEntity"))
                {
                    if (navigationType.Equals("Collection"))
                    {
                        subRepeatPaths.Add("/inline/entry/link/inline/feed/entry");
                    }
                    else
                    {
                        subRepeatPaths.Add("/inline/entry/link/inline/entry");
                    }

                    repeatPaths.Add("/inline/entry");
                }
            }
            else if (parentType.Equals("EntitySet") || parentType.Equals("Singleton"))
            {
                repeatPaths.Add("/feed/entry");
                repeatPaths.Add("/entry");
            }
            else if (parentType.Equals("NavigationCollection"))
            {
                repeatPaths.Add("/inline/feed/entry");
            }
            else if (parentType.Equals("NavigationEntity"))
            {
                repeatPaths.Add("/inline/entry");
            }

            // subrepeatXPath adds one more sub-repeat path in every case, even after an explicit
            // repeatpath.
            if (!StringUtil.Ts(Context.xx("subrepeatXPath")))
            {
                subRepeatPaths.Add(Context.xx("subrepeatXPath"));
            }

            MapCollectionProperties(repeatPaths, subRepeatPaths, collectionColumns, collections);
            columns.m("/feed/count", "odata:count");
            columns.m("/inline/count", "odata:count");
            columns.m("/inline/feed/count", "odata:count");
            columns.m("/count", "odata:count");
            // aggregate:path and aggregate:name are paired by index, and the loop is bounded by
            // the aggregate:name count.
            for (int i = 0; i < context.xE("aggregate:name"); i++)
            {
                collectionColumns.m(context.UZ("aggregate:path", i), context.UZ("aggregate:name", i));
            }

            // This loop is bounded by the elementmap:name count and reads elementmap:path at the
            // same index, so the path list needs at least as many entries.
            for (int i = 0; i < context.xE("elementmap:name"); i++)
            {
                columns.m(context.UZ("elementmap:path", i), context.UZ("elementmap:name", i));
            }

            bool getAllRepeatTags = StringUtil.HL(context.xx("other:getallrepeatelementtags"), true);
            xmlReader.X(collectionColumns);
            xmlReader.G(subRepeatPaths);
            xmlReader.X(columns, repeatPaths, getAllRepeatTags);
        }

        /// <summary>
        /// Writes each header as a numbered odata:header_name and odata:header_value pair starting
        /// at 1, then all cookies as one more pair named cookies. For example, two headers fill
        /// indexes 1 and 2 and cookies take 3. It first ensures the current row has a fullurl
        /// column holding baseUrl.
        /// </summary>
        private void WriteHeaders(IRequestContext context)
        {
            ColumnSchema headers = writer.u();
            ColumnSchema cookies = writer.i();
            int index = 0;
            if (headers != null)
            {
                ColumnSchema row = (ColumnSchema)context.MV().MJ();
                BatchPartList values = (BatchPartList)context.MV().MY();
                // fullurl is added once per row: row maps the name to row.X(), values gets null
                // entries until values.G() reaches row.X() - 1, and then baseUrl is appended.
                if (!row.ContainsKey("fullurl"))
                {
                    row.m("fullurl", row.X());
                    while (values.G() < row.X() - 1)
                    {
                        values.Add(null);
                    }

                    values.Add(baseUrl);
                }

                KeyEnumerator enumerator = headers.e();
                while (enumerator.SO())
                {
                    index++;
                    string headerName = (string)enumerator.MZ();
                    context.MV().FV("odata:header_name", headerName, index);
                    context.MV().FV("odata:header_value", (string)headers.w(headerName), index);
                }
            }

            if (cookies != null)
            {
                DecimalBuilder builder = new DecimalBuilder();
                KeyEnumerator enumerator = cookies.e();
                while (enumerator.SO())
                {
                    string cookieName = (string)enumerator.MZ();
                    // Each cookie is written as name=value, preceded by "; " whenever builder.j()
                    // is above zero.
                    builder.dt(builder.j() > 0 ? "; " : "").dt(cookieName).dt("=")
                        .dt(cookies.w(cookieName));
                }

                index++;
                context.MV().FV("odata:header_name", "cookies", index);
                context.MV().FV("odata:header_value", builder.ToString(), index);
            }
        }

        /// <summary>
        /// Sets payloadEnded and writes headers at most once, since pushHeaders is cleared after
        /// the first write; then calls context.MC().
        /// </summary>
        public void OnEndOfPayload(IRequestContext context)
        {
            payloadEnded = true;
            if (pushHeaders)
            {
                WriteHeaders(context);
                pushHeaders = false;
            }

            context.MC();
        }

        /// <summary>
        /// Empty: sub-metadata responses are ignored.
        /// </summary>
        public void OnSubMetadata(RowList<BatchResponse> responses)
        {
        }
    }
}
