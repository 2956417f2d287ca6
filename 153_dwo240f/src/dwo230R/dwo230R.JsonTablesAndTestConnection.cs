/*
 * Lists JSON tables, tests a JSON connection and copies connection options onto an item.
 * JsonTablesOperation.Exec sets catalogName, schemaName and pushErrorsInResultSet, then either
 * pushes one legacy row or goes through DiscoverTables, which sets dsp's uri attribute before it
 * calls PushTables. PushTables builds rows in one of three shapes: one JSONROWS row from prefixed
 * JSONPath parts, one row per repeat element for the RELATIONAL data model, or a single document
 * row; ParseJsonPaths and ToJsonPath shape the paths it writes. JsonTestConnectionOperation pushes
 * a success row when schema loading does not throw, and JsonConnectionSettings.Apply fills item
 * attributes from connection options.
 */
using System;
using MelmeTro;

namespace dwo230R
{
    /// <summary>
    /// Table-listing operation built on QQZ; the members W, N, M, Y, dso, dsp and dsq used below
    /// come from QQZ, and every row here is written as a series of dso.SetOutput calls followed by
    /// dso.PushItem.
    /// </summary>
    internal class JsonTablesOperation : QQZ, MelmeTro.RSBOperation
    {
        /// <summary>
        /// Assigned only in Exec and written as BaseCatalogName and BaseSchemaName on each row this
        /// class pushes, so the push methods depend on Exec having run first.
        /// </summary>
        internal string catalogName;
        internal string schemaName;

        /// <summary>
        /// Returns an empty string; no operation details are reported.
        /// </summary>
        public string Info()
        {
            string info = "";
            return info;
        }

        /// <summary>
        /// W(context) is called before N, dso or dsp are read, and catalogName and schemaName are
        /// taken from N before either push path runs.
        /// </summary>
        public void Exec(MelmeTro.RSBContext context) {
            W(context);
            catalogName = N.Ou();
            schemaName = N.Os();
            // When Wa.be(dso) is false, Exec returns without pushing any row.
            if (!Wa.be(dso))
                return;
            // KK.Rk is given false as its default for BackwardsCompatibilityMode; the legacy path
            // uses only the first URI that jZa.F returns, or null when it returns null.
            if (KK.Rk(dsp.GetAttr("BackwardsCompatibilityMode"), false))
            {
                string[] uris = jZa.F(dsp.GetAttr("URI", 0), dso, dsp, true);
                PushLegacyTable(context, uris != null ? uris[0] : null);
            }
            else
            {
                // Stored before DiscoverTables because PushTables reads it to decide whether to
                // add other:pusherrorsinresultset to its rows.
                pushErrorsInResultSet = M(dso, dsp);
                DiscoverTables(context);
            }
        }

        /// <summary>
        /// Pushes at most one row. The TableName option wins and names the table; otherwise, when
        /// dsp has a uri attribute that passes the KK.aG check, the fixed name JSONData is used;
        /// when both checks fail, nothing is pushed. Both rows carry the uri argument as other:uri.
        /// </summary>
        public void PushLegacyTable(MelmeTro.RSBContext context, string uri) {
            if (!KK.aG(N.OP("TableName"))) {
                dso.SetOutput("BaseCatalogName", catalogName);
                dso.SetOutput("BaseSchemaName", schemaName);
                dso.SetOutput("tablename", N.OP("TableName"));
                dso.SetOutput("TableType", "TABLE");
                dso.SetOutput("other:uri", uri);
                dso.PushItem();
            }
            else if (!KK.aG(dsp.GetAttr("uri"))) {
                dso.SetOutput("BaseCatalogName", catalogName);
                dso.SetOutput("BaseSchemaName", schemaName);
                dso.SetOutput("tablename", "JSONData");
                dso.SetOutput("TableType", "TABLE");
                dso.SetOutput("other:uri", uri);
                dso.PushItem();
            }
        }

        /// <summary>
        /// When KK.aG is true for metadatadiscoveryuri, each URI in dsq is tried in order and the
        /// first one for which PushTables does not throw ends the search. Otherwise
        /// metadatadiscoveryuri becomes the uri and PushTables runs once, with its exceptions
        /// passing straight to the caller.
        /// </summary>
        public void DiscoverTables(MelmeTro.RSBContext context) {
            if (KK.aG(dsp.GetAttr("metadatadiscoveryuri"))) {
                // The logger may be null, so each failure is logged only when Wa.Qb returned one.
                dT logger = Wa.Qb(dso);
                Exception lastError = null;
                foreach (string uri in dsq)
                {
                    // PushTables reads dsp's uri attribute, so it has to be set here before each
                    // attempt.
                    dsp.SetAttr("uri", uri);
                    try {
                        PushTables(context);
                        return;
                    }
                    catch (Exception ex) {
                        lastError = ex;
                        if (logger != null)
                        {
                            logger.q(LogLevel.Verbose, yN.BL.Y("JSONValidation"), uri + " is not a valid JSON resource.");
                            logger.ja(LogLevel.Verbose, yN.BL.Y("JSONValidation"), ex);
                        }
                    }
                }
                // After every URI has failed, the last exception is kept as the cause; when dsq
                // holds no URIs at all, lastError is still null and the exception is thrown
                // without a cause.
                if (lastError != null) throw new RSBException("TABLES", "Unable to find any valid JSON resource for supplied URI: " + KK.BG(lastError), lastError);
                throw new RSBException("TABLES", "Unable to find any valid JSON resource for supplied URI.");
            }
            else {
                dsp.SetAttr("uri", dsp.GetAttr("metadatadiscoveryuri"));
                PushTables(context);
            }
        }

        /// <summary>
        /// Y(dsp, null) gives the fallback name used for the JSONROWS row and for any table whose
        /// path is exactly /json.
        /// </summary>
        public void PushTables(MelmeTro.RSBContext context) {
            string defaultTableName = Y(dsp, null);
            // JSONFormat defaults to JSON and is compared in upper case, so jsonrows also selects
            // this branch. This branch returns after one row and is checked before the uri test
            // below, so it pushes a row even when no uri is set.
            if (KK.Rx(N.OP("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
            {
                if (KK.aG(dsp.GetAttr("JSONPath")))
                {
                    throw new MelmeTro.RSBException("JSONSysTables", "A JSONPath value must be specified when using the " + N.OP("JSONFormat").ToUpper() + " JSONFormat.");
                }
                dso.SetOutput("BaseCatalogName", catalogName);
                dso.SetOutput("BaseSchemaName", schemaName);
                // Each part's prefix picks the output it sets; the counts 7, 11, 4 and 9 equal the
                // lengths of column:, columnname:, row: and rowvalue:. A part such as columnname:x
                // does not match column: because its seventh character is n, not a colon. An
                // unprefixed part also sets rowspath, so when a row: part and an unprefixed part
                // are both present, the later one's SetOutput call comes last.
                BmU<string> paths = ParseJsonPaths(dsp.GetAttr("jsonpath"));
                foreach (var path in paths)
                {
                    if (path.StartsWith("column:"))
                    {
                        dso.SetOutput("columnspath", ToJsonPath(jNR.C(path, 7)));
                    }
                    else if (path.StartsWith("columnname:"))
                    {
                        dso.SetOutput("columnnamepath", ToJsonPath(jNR.C(path, 11)));
                    }
                    else if (path.StartsWith("row:"))
                    {
                        dso.SetOutput("rowspath", ToJsonPath(jNR.C(path, 4)));
                    }
                    else if (path.StartsWith("rowvalue:"))
                    {
                        dso.SetOutput("rowvaluepath", ToJsonPath(jNR.C(path, 9)));
                    }
                    else
                    {
                        dso.SetOutput("rowspath", ToJsonPath(path));
                    }
                }
                dso.SetOutput("jsonformat", N.OP("JSONFormat").ToUpper());
                dso.SetOutput("tablename", defaultTableName);
                dso.SetOutput("TableType", "TABLE");
                if (pushErrorsInResultSet)
                {
                    dso.SetOutput("other:pusherrorsinresultset", "TRUE");
                }
                dso.PushItem();
                return;
            }
            // Outside JSONROWS, no row is pushed when KK.aG is true for the first uri value.
            if(KK.aG(dsp.GetAttr("uri",0)))
                return;
            string metadataUri = dsp.GetAttr("uri",0);
            // DataModel defaults to DOCUMENT and PathSeparator defaults to _; the separator is
            // used to build relational table names and replaces . in leaf names.
            bool relational = KK.Rx(N.OP("DataModel"), "DOCUMENT").ToUpper().Equals("RELATIONAL");
            string separator = KK.Rx(N.OP("PathSeparator"), "_");
            jNx jsonPaths = new jNx();
            QyW discovery = new QyW();
            BmU<string> repeatElements;
            // Repeat elements come from one of two sources. When KK.aG is true for jsonpath, the
            // discovery feed is read and each item's repeatelement attribute is kept in feed
            // order. Otherwise discovery runs through dso.Call with a callback that ignores items,
            // and the elements are then parsed from dsp's jsonpath attribute. In both cases,
            // jsonPaths collects the ToJsonPath form of each element with ; between entries.
            if (KK.aG(dsp.GetAttr("jsonpath"))) {
                repeatElements = new BmU<string>();
                MelmeTro.RSBItem[] items = dso.GetFeed(discovery, dsp, null);
                for (int index = 0; index < items.Length; index++)
                {
                    string element = items[index].GetAttr("repeatelement");
                    repeatElements.Add(element);
                    if ((jsonPaths.U() > 0))
                        jsonPaths.Kw(";");
                    jsonPaths.Kw(ToJsonPath(element));
                }
            } else {
                dso.Call(discovery, dsp, new EmptyCallback());
                repeatElements = ParseJsonPaths(dsp.GetAttr("jsonpath"));
                foreach (var path in repeatElements)
                {
                    if ((jsonPaths.U() > 0))
                        jsonPaths.Kw(";");
                    jsonPaths.Kw(ToJsonPath(path));
                }
            }
            QQZ.b(repeatElements, N.OP("DataModel"));
            string tableName = N.OP("TableName");
            // In document mode with a TableName option, one row is pushed under that name, and the
            // collected paths go in other:jsonpath.
            if ((!relational) && !KK.aG(tableName)) {
                dso.SetOutput("BaseCatalogName", catalogName);
                dso.SetOutput("BaseSchemaName", schemaName);
                dso.SetOutput("tablename", tableName);
                dso.SetOutput("TableType", "TABLE");
                dso.SetOutput("other:metadatadiscoveryuri", metadataUri);
                if ((jsonPaths.U() > 0))
                    dso.SetOutput("other:jsonpath", jsonPaths.ToString());
                dso.PushItem();
            }
            else if (relational) {
                // tablePaths is keyed by final table name and holds the repeat-element path for
                // it; usedNames records every name that has been tried, so a repeated leaf name
                // makes later tables take longer qualified names.
                Nmy<string, string> usedNames = new Nmy<string, string>();
                Nmy<string, string> tablePaths = new Nmy<string, string>();
                for (int index = 0; index < repeatElements.hK(); index++)
                {
                    string path = repeatElements.iu(index);
                    // level indexes the last of the segments KK.mV returns; segment 0 is never
                    // added to a name, either here or for otherName below.
                    string[] segments = KK.mV(path, true, "/");
                    int level = segments.Length - 1;
                    string name = KK.Bo(segments[level], ".", separator);
                    bool isArray = false;
                    bool otherIsArray = false;
                    // When the last segment equals Gh.ajv, the table is named after the segment
                    // before it (without the . replacement) and is marked as an array.
                    if (name.Equals(Gh.ajv))
                    {
                        --level;
                        name = segments[level];
                        isArray = true;
                    }
                    // A top-level name already in tablePaths gets the first free numeric suffix
                    // starting at 2; for example, if items and items2 are both taken, it becomes
                    // items3.
                    if ((level == 0 && tablePaths.ContainsKey(name)))
                    {
                        int suffix = 2;
                        while (tablePaths.ContainsKey(name + suffix))
                        {
                            ++suffix;
                        }
                        name += suffix;
                    }
                    if (path.Equals("/json")) {
                        name = defaultTableName;
                    }
                    // While the name has been used and a parent segment is left, the name is
                    // widened one segment at a time: with segments ending store, book and
                    // separator _, book becomes store_book. The loop stops early when the clashing
                    // entry has the same path.
                    while (usedNames.ContainsKey(name) && level > 0)
                    {
                        usedNames.rB(name, "");
                        if ((tablePaths.ContainsKey(name)))
                        {
                            // The table already holding this name is renamed too. Its otherName
                            // grows by prepending parent segments until it is longer than name or
                            // segment 0 is reached, and a Gh.ajv segment is joined with _child_
                            // instead of the separator.
                            string otherPath = tablePaths.b(name);
                            if (otherPath.Equals(path)) {
                                break;
                            }
                            string[] otherSegments = KK.mV(otherPath, true, "/");
                            int otherLevel = otherSegments.Length - 1;
                            string otherName = otherPath.Equals("/json") ? name : otherSegments[otherLevel];
                            if (otherName.Equals(Gh.ajv)) {
                                --otherLevel;
                                if (otherLevel > 0)
                                    otherName = otherSegments[otherLevel];
                                otherIsArray = true;
                            }
                            while (otherName.Length <= name.Length && otherLevel > 0)
                            {
                                --otherLevel;
                                if (otherLevel == 0)
                                    break;
                                if (otherSegments[otherLevel].Equals(Gh.ajv)) {
                                    otherName = otherSegments[otherLevel] + "_child_" + otherName;
                                }
                                else {
                                    otherName = otherSegments[otherLevel] + separator + otherName;
                                }
                            }
                            // A non-array name that clashes with an array table's new name makes
                            // the array side add _child, so the two stay distinct.
                            if ((!isArray && otherIsArray && tablePaths.ContainsKey(otherName)))
                            {
                                otherName += "_child";
                            }
                            // tablePaths.E(name) and tablePaths.rB(otherName, otherPath) run
                            // before otherName is marked in usedNames, so the earlier table
                            // continues under otherName.
                            tablePaths.E(name);
                            tablePaths.rB(otherName, otherPath);
                            usedNames.rB(otherName, "");
                        }
                        --level;
                        if (level > 0)
                            name = segments[level] + separator + name;
                    }
                    // An array table whose final name is already a key gets _child, and a name
                    // still at level 0 then gets a numeric suffix in the same way as above.
                    if ((isArray && tablePaths.ContainsKey(name)))
                    {
                        name += "_child";
                    }
                    if ((level == 0 && tablePaths.ContainsKey(name)))
                    {
                        int suffix = 2;
                        while (tablePaths.ContainsKey(name + suffix))
                        {
                            ++suffix;
                        }
                        name += suffix;
                    }
                    usedNames.rB(name, "");
                    tablePaths.rB(name, path);
                }
                usedNames.Clear();
                // namesByPath maps each path back to its table name. It is filled in a separate
                // pass before any row is pushed, so the parent lookup can find tables that are
                // pushed later in the second pass.
                Nmy<string, string> namesByPath = new Nmy<string, string>();
                jNQ keys = tablePaths.E();
                while (keys.sh()) {
                    string name = (string)keys.sq();
                    namesByPath.rB(tablePaths.b(name), name);
                }
                keys = tablePaths.E();
                while (keys.sh()) {
                    string name = (string)keys.sq();
                    string path = tablePaths.b(name);
                    dso.SetOutput("BaseCatalogName", catalogName);
                    dso.SetOutput("BaseSchemaName", schemaName);
                    dso.SetOutput("tablename", name);
                    dso.SetOutput("TableType", "TABLE");
                    dso.SetOutput("other:metadatadiscoveryuri", metadataUri);
                    dso.SetOutput("other:jsonpath", ToJsonPath(path));
                    // excludePaths lists every other repeat element that has this path as a string
                    // prefix, for example /json/a/b for /json/a, joined with ;.
                    jNx excludePaths = new jNx();
                    string parentPath = "";
                    foreach (var otherPath in repeatElements) {
                        if (!otherPath.Equals(path)) {
                            if (otherPath.StartsWith(path)) {
                                if ((excludePaths.U() > 0))
                                    excludePaths.Kw(";");
                                excludePaths.Kw(otherPath);
                            }
                            else if (path.StartsWith(otherPath + "/")) {
                                if (otherPath.Length > parentPath.Length) {
                                    parentPath = otherPath;
                                }
                            }
                        }
                    }
                    dso.SetOutput("other:excludepaths", excludePaths.ToString());
                    if (namesByPath.ContainsKey(parentPath)) {
                        dso.SetOutput("other:parenttablename", namesByPath.b(parentPath));
                    }
                    dso.SetOutput("other:parenttablepath", ToJsonPath(parentPath));
                    dso.PushItem();
                }
            }
            else {
                // rootPath starts as the first element and is replaced by any later element that
                // is a prefix of it; for /json/a/b, /json/a and /json/c the result is /json/a. The
                // result depends on element order.
                string rootPath = "";
                foreach (var path in repeatElements) {
                    if (rootPath.Length == 0) {
                        rootPath = path;
                        continue;
                    }
                    if (rootPath.StartsWith(path)) {
                        rootPath = path;
                    }
                }
                string name = defaultTableName;
                // The name is read with jNR.C starting just past the last /. A trailing Gh.ajv
                // segment is dropped with jNR.L, and the name is then read in the same way from
                // the segment before it, falling back to defaultTableName when the next / is at
                // index 0 or absent; a rootPath of exactly /json also uses defaultTableName.
                if (!KK.aG(rootPath)) {
                    int slash = rootPath.LastIndexOf('/');
                    name = jNR.C(rootPath, slash + 1);
                    if (name.Equals(Gh.ajv)) {
                        rootPath = jNR.L(rootPath, 0, slash);
                        slash = rootPath.LastIndexOf('/');
                        if (slash > 0) {
                            name = jNR.C(rootPath, slash + 1);
                        }
                        else {
                            name = defaultTableName;
                        }
                    }
                    else if (rootPath.Equals("/json")) {
                        name = defaultTableName;
                    }
                }
                dso.SetOutput("BaseCatalogName", catalogName);
                dso.SetOutput("BaseSchemaName", schemaName);
                dso.SetOutput("tablename", KK.Bo(name, ".", separator));
                dso.SetOutput("TableType", "TABLE");
                dso.SetOutput("other:metadatadiscoveryuri", metadataUri);
                if (pushErrorsInResultSet) {
                    dso.SetOutput("other:pusherrorsinresultset", "TRUE");
                }
                if ((jsonPaths.U() > 0))
                    dso.SetOutput("other:jsonpath", jsonPaths.ToString());
                dso.PushItem();
            }
        }

        /// <summary>
        /// Reads the ; separated parts returned by KK.mV and passes each one through Gh.Y; a
        /// converted path that is already in the list is not added again, so the first occurrence
        /// keeps its position.
        /// </summary>
        private BmU<string> ParseJsonPaths(string value) {
            string[] parts = KK.mV(value, true, ";");
            BmU<string> paths = new BmU<string>();
            foreach (var part in parts)
            {
                string path;
                if (KK.Rx(N.OP("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
                {
                    // In JSONROWS mode, the index just past the colon of the first :$ (or, failing
                    // that, :/) is passed to both jNR.L and jNR.C, and only the jNR.C piece goes
                    // through Gh.Y. IndexOf > 0 means a colon at index 0 does not count, so :$.x
                    // goes through Gh.Y whole.
                    if (part.IndexOf(":$") > 0)
                    {
                        path = jNR.L(part, 0, part.IndexOf(":$") + 1) + Gh.Y(jNR.C(part, part.IndexOf(":$") + 1));
                    }
                    else if (part.IndexOf(":/") > 0)
                    {
                        path = jNR.L(part, 0, part.IndexOf(":/") + 1) + Gh.Y(jNR.C(part, part.IndexOf(":/") + 1));
                    }
                    else
                    {
                        path = Gh.Y(part);
                    }
                }
                else
                {
                    path = Gh.Y(part);
                }
                if ((!paths.Contains(path)))
                    paths.Add(path);
            }
            BmU<string> result = paths;
            return result;
        }

        /// <summary>
        /// /json alone maps to $., and a leading /json (5 characters) is cut off before conversion;
        /// a path that leaves nothing after that, such as the empty string, returns the empty
        /// string.
        /// </summary>
        private string ToJsonPath(string path) {
            if (path.Equals("/json")) {
                return "$.";
            }
            string relative = path.StartsWith("/json") ? jNR.C(path,5) : path;
            if (relative.Length == 0) return "";
            // When the path has a . after its first character, each segment that contains . is
            // wrapped in brackets so it stays one step: the segments "", "a.b", "c" rebuild as
            // /[a.b]/c. Empty segments are skipped.
            if (path.IndexOf('.') > 0)
            {
                string[] segments = KK.ak(relative, "/");
                relative = "";
                foreach (var segment in segments)
                {
                    if (segment.Length == 0) continue;
                    else relative += "/";
                    if (segment.IndexOf(".") >= 0) {
                        relative = relative + "[" + segment + "]";
                    } else {
                        relative += segment;
                    }
                }
            }
            return "$" + KK.Bo(relative, "/", ".");
        }
        
        /// <summary>
        /// Set from M in Exec; read in PushTables for the JSONROWS row and the rootPath-based
        /// document row.
        /// </summary>
        internal bool pushErrorsInResultSet = false;
    }

    /// <summary>
    /// Callback that discards every item; PushTables passes it to dso.Call so that discovery runs
    /// without collecting results.
    /// </summary>
    internal sealed class EmptyCallback : MelmeTro.RSBCallback
    {
        public void FireItem(MelmeTro.RSBItem item)
        {
        }
    }
    
    /// <summary>
    /// Connection test: calls W and M (the result of M is not kept), then tries to load schemas and
    /// pushes a single success row.
    /// </summary>
    internal class JsonTestConnectionOperation : QQZ, MelmeTro.RSBOperation {
        public string Info()
        {
            string info = "";
            return info;
        }

        public void Exec(MelmeTro.RSBContext context) {
            W(context);
            M(dso, dsp);
            // uri is read before the try block, so it can be checked when no schemas are found.
            string uri = dsp.GetAttr("uri", 0);
            try {
                // Schemas come from N.yi first and from N.yq only when yi returns null or an empty
                // array; only the first schema is passed to N.yh.
                Nly[] schemas = N.yi(N.Ou(), N.Os(), null);
                if (schemas == null || schemas.Length == 0) {
                    schemas = N.yq(N.Ou(), N.Os(), null);
                }
                if ((schemas != null && schemas.Length > 0))
                {
                    N.yh(schemas[0].o(), schemas[0].E(), schemas[0].I());
                }
                else if (KK.aG(uri))
                {
                    // Without schemas, the test fails only when KK.aG is true for uri; with a uri
                    // and no schemas, the test still reports success.
                    throw new RSBException("TestConnection", "URI or DataSource must be set if schemas are not available in " + N.JW());
                }
            }
            catch (Exception ex) {
                throw new ye(ex);
            }
            dso.SetOutput("success", "true");
            dso.PushItem();
        }
    }

    internal class JsonConnectionSettings
    {
        /// <summary>
        /// Each block copies a connection option onto the item only when KK.aG is true for the item
        /// attribute and false for the option, so attributes already on the item are kept. Wa.E
        /// runs first, before any of these checks.
        /// </summary>
        public static void Apply(MelmeTro.RSBContext context, MelmeTro.RSBItem item) {
            cN connection = (cN)(context.GetObject("connection"));
            Wa.E(item, connection);
            if ((!KK.aG(connection.OP("_userconnection")))) {
                item.SetAttr("connectionid", connection.OP("_userconnection"));
            }
            if ((KK.aG(item.GetAttr("filelocation")) && !KK.aG(connection.OP("Location"))))
            {
                // The value comes from the connection's JW() call, not from the Location text
                // itself.
                item.SetAttr("filelocation", ((sG)(object)connection).JW());
            }
            if ((KK.aG(item.GetAttr("backwardscompatibilitymode")) && !KK.aG(connection.OP("BackwardsCompatibilityMode"))))
            {
                item.SetAttr("backwardscompatibilitymode", connection.OP("BackwardsCompatibilityMode"));
            }
            // uriseparator is always set, with , as the default when URISeparator is not given.
            item.SetAttr("uriseparator", KK.Rx(connection.OP("URISeparator"), ","));
            if ((KK.aG(item.GetAttr("uri")) && !KK.aG(connection.OP("URI"))))
            {
                item.SetAttr("uri", connection.OP("URI"));
            }
            // jZa.C runs after uri has been resolved from the item or the connection, and before
            // the remaining options are copied.
            jZa.C(context, item, (sG)(object)connection);
            if ((KK.aG(item.GetAttr("xpath")) && !KK.aG(connection.OP("XPath"))))
            {
                item.SetAttr("xpath", connection.OP("XPath"));
            }
            if ((KK.aG(item.GetAttr("flattenarrays")) && !KK.aG(connection.OP("FlattenArrays"))))
            {
                item.SetAttr("flattenarrays", connection.OP("FlattenArrays"));
            }
            if ((KK.aG(item.GetAttr("flattenobjects")) && !KK.aG(connection.OP("FlattenObjects"))))
            {
                item.SetAttr("flattenobjects", connection.OP("FlattenObjects"));
            }
            if ((KK.aG(item.GetAttr("qualifycolumns")) && !KK.aG(connection.OP("QualifyColumns"))))
            {
                item.SetAttr("qualifycolumns", connection.OP("QualifyColumns"));
            }
            if ((KK.aG(item.GetAttr("dropprefixcount")) && !KK.aG(connection.OP("DropPrefixCount"))))
            {
                item.SetAttr("dropprefixcount", connection.OP("DropPrefixCount"));
            }
            // DataModel is upper-cased and must equal one of three QGa values, otherwise an
            // exception is thrown; PushTables later checks the same option for RELATIONAL.
            if ((KK.aG(item.GetAttr("datamodel")) && !KK.aG(connection.OP("DataModel")))) {
                string dataModel = connection.OP("DataModel").ToUpper();
                if (!dataModel.ToUpper().Equals(QGa.dst) && !dataModel.ToUpper().Equals(QGa.a) && !dataModel.ToUpper().Equals(QGa.c))
                {
                    throw new MelmeTro.RSBException("JSONStreamTablesParser", "Invalid DataModel Specified: " + dataModel);
                }
                item.SetAttr("datamodel", dataModel);
            }
            if ((KK.aG(item.GetAttr("pushattributes")) && !KK.aG(connection.OP("PushAttributes"))))
            {
                item.SetAttr("pushattributes", connection.OP("PushAttributes"));
            }
            // XMLFormat is upper-cased and accepted only as XML or XMLTABLE; any other value
            // throws.
            if ((KK.aG(item.GetAttr("xmlformat")) && !KK.aG(connection.OP("XMLFormat"))))
            {
                string xmlFormat = connection.OP("XMLFormat").ToUpper();
                if (!(xmlFormat.Equals("XML") || xmlFormat.Equals("XMLTABLE")))
                {
                    throw new MelmeTro.RSBException("ProviderXML", "Invalid XMLFormat Specified: " + xmlFormat);
                }
                item.SetAttr("xmlformat", xmlFormat);
            }
            if ((KK.aG(item.GetAttr("rowscandepth")) && !KK.aG(connection.OP("RowScanDepth"))))
            {
                item.SetAttr("rowscandepth", connection.OP("RowScanDepth"));
            }
            if ((KK.aG(item.GetAttr("pagesize")) && !KK.aG(connection.OP("PageSize"))))
            {
                item.SetAttr("pagesize", connection.OP("PageSize"));
            }
            if ((KK.aG(item.GetAttr("typedetectionscheme")) && !KK.aG(connection.OP("typedetectionscheme"))))
            {
                item.SetAttr("typedetectionscheme", connection.OP("typedetectionscheme"));
            }
            if ((KK.aG(item.GetAttr("metadatadiscoveryuri")) && !KK.aG(connection.OP("MetadataDiscoveryURI"))))
            {
                item.SetAttr("metadatadiscoveryuri", connection.OP("MetadataDiscoveryURI"));
            }
            // TableIdentificationOptions, PushKeyColumn and PrefixColumns are stored in upper
            // case; the other options are copied as given.
            if ((KK.aG(item.GetAttr("tableidentificationoptions")) && !KK.aG(connection.OP("TableIdentificationOptions"))))
            {
                item.SetAttr("tableidentificationoptions", connection.OP("TableIdentificationOptions").ToUpper());
            }
            if ((KK.aG(item.GetAttr("pushkeycolumn")) && !KK.aG(connection.OP("PushKeyColumn"))))
            {
                item.SetAttr("pushkeycolumn", connection.OP("PushKeyColumn").ToUpper());
            }
            if ((KK.aG(item.GetAttr("keycolumnname")) && !KK.aG(connection.OP("KeyColumnName"))))
            {
                item.SetAttr("keycolumnname", connection.OP("KeyColumnName"));
            }
            if ((KK.aG(item.GetAttr("columnprefixdelimiter")) && !KK.aG(connection.OP("ColumnPrefixDelimiter"))))
            {
                item.SetAttr("columnprefixdelimiter", connection.OP("ColumnPrefixDelimiter"));
            }
            if ((KK.aG(item.GetAttr("prefixcolumns")) && !KK.aG(connection.OP("PrefixColumns"))))
            {
                item.SetAttr("prefixcolumns", connection.OP("PrefixColumns").ToUpper());
            }
            if ((KK.aG(item.GetAttr("pathdelimiter")) && !KK.aG(connection.OP("PathDelimiter"))))
            {
                item.SetAttr("pathdelimiter", connection.OP("PathDelimiter"));
            }
            if ((KK.aG(item.GetAttr("identifyaggregates")) && !KK.aG(connection.OP("IdentifyAggregates"))))
            {
                item.SetAttr("identifyaggregates", connection.OP("IdentifyAggregates"));
            }
            // The TableName option is stored on the item as roottablename.
            if ((KK.aG(item.GetAttr("roottablename")) && !KK.aG(connection.OP("TableName"))))
            {
                item.SetAttr("roottablename", connection.OP("TableName"));
            }
            if ((KK.aG(item.GetAttr("enablepaging")) && !KK.aG(connection.OP("enablepaging"))))
            {
                item.SetAttr("enablepaging", connection.OP("enablepaging"));
            }
            if ((KK.aG(item.GetAttr("sorttablecolumns")) && !KK.aG(connection.OP("sorttablecolumns"))))
            {
                item.SetAttr("sorttablecolumns", connection.OP("sorttablecolumns"));
            }
            if ((KK.aG(item.GetAttr("sorttablecolumnsordinal")) && !KK.aG(connection.OP("sorttablecolumnsordinal"))))
            {
                item.SetAttr("sorttablecolumnsordinal", connection.OP("sorttablecolumnsordinal"));
            }
            if ((KK.aG(item.GetAttr("includeresourcecolumns")) && !KK.aG(connection.OP("includeresourcecolumns"))))
            {
                item.SetAttr("includeresourcecolumns", connection.OP("includeresourcecolumns"));
            }
            if ((KK.aG(item.GetAttr("generateschemaoptions")) && !KK.aG(connection.OP("generateschemaoptions"))))
            {
                item.SetAttr("generateschemaoptions", connection.OP("generateschemaoptions"));
            }
            if ((KK.aG(item.GetAttr("ignorecontenttype")) && !KK.aG(connection.OP("IgnoreContentType"))))
            {
                item.SetAttr("ignorecontenttype", connection.OP("IgnoreContentType"));
            }
            if ((KK.aG(item.GetAttr("flattenrowlimit")) && !KK.aG(connection.OP("flattenrowlimit"))))
            {
                item.SetAttr("flattenrowlimit", connection.OP("flattenrowlimit"));
            }
            if ((KK.aG(item.GetAttr("accept")) && !KK.aG(connection.OP("Accept"))))
            {
                item.SetAttr("accept", connection.OP("Accept"));
            }
            if ((KK.aG(item.GetAttr("acceptcontenttype")) && !KK.aG(connection.OP("AcceptContentType"))))
            {
                item.SetAttr("acceptcontenttype", connection.OP("AcceptContentType"));
            }
            if ((KK.aG(item.GetAttr("encodepostdata")) && !KK.aG(connection.OP("encodepostdata"))))
            {
                item.SetAttr("encodepostdata", connection.OP("encodepostdata"));
            }
            // FollowRedirects is matched with KK.Rd and stored as a code: False or Never gives 0,
            // True or Always gives 1, and SameScheme gives 2. Any other value leaves
            // followredirects unset.
            if ((KK.aG(item.GetAttr("followredirects")) && !KK.aG(connection.OP("FollowRedirects")))) {
                string followRedirects = connection.OP("FollowRedirects");
                if (KK.Rd(followRedirects, "False") || KK.Rd(followRedirects, "Never")) {
                    item.SetAttr("followredirects", "0");
                } else if (KK.Rd(followRedirects, "True") || KK.Rd(followRedirects, "Always")) {
                    item.SetAttr("followredirects", "1");
                } else if (KK.Rd(followRedirects, "SameScheme")) {
                    item.SetAttr("followredirects", "2");
                }
            }
        }
    }
}
