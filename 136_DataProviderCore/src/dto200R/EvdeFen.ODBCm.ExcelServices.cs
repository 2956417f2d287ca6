/*
 * Turns connection properties into request settings for an Excel Services endpoint on SharePoint,
 * and provides schema providers that report its tables and columns. Configure reads the
 * "_connection" entry of the language service, builds the service URL, chooses json or atom format
 * and REST or OData, and sets an authentication scheme or a SharePoint Online cookie; a fetched
 * cookie and its expiry are written back into those same properties so later calls can reuse them.
 * Every provider calls Initialize first, which stores the request context, the connection, the
 * query and a fresh settings object filled by Configure; all other members read these. The columns
 * provider picks one table's column list from the REST or OData path and emits one row per column.
 * The tables provider emits one row per table name, sorted, and adds a range only on the REST
 * path.
 */
namespace dto200R {
    internal class ExcelServicesConnectionSettings {
        /// <summary>
        /// Writes settings in a fixed order, and each step may overwrite an earlier one. A missing
        /// File value raises a Connection error, but url, user, password and the other entries
        /// written before that check stay in settings. For SharePoint Online this may call
        /// FetchAuthCookie, which runs a request through the context.
        /// </summary>
        public static void Configure(mfk context, TI connection, mQe settings) {
            mTY languageService = (mTY)context.kA("language.service");
            mQe connectionProperties = languageService.IU("_connection");
            IT.o(settings, connection);
            string url = connectionProperties.kT("url");
            // Every '+' in the yF result becomes '%20' before the value goes into the URL path.
            // Folder pieces and the file name get the same treatment.
            string library = Bn.yF(connectionProperties.kT("Library")).Replace("+", "%20");
            string folder = connectionProperties.kT("Folder");
            // A folder containing '/' is handled piece by piece, so only the text between
            // separators goes through yF and the separators stay literal. Only pieces for which yM
            // is false are kept.
            if (folder.Contains("/")) {
                mSv builder = new mSv();
                int count = 0;
                foreach (string segment in Bn.Wm(folder, "/")) {
                    if (!Bn.yM(segment)) {
                        // count holds the number of pieces already appended, so a '/' goes only
                        // between kept pieces and never before the first one.
                        if (count > 0) {
                            builder.SA("/");
                        }
                        builder.SA(Bn.yF(segment).Replace("+", "%20"));
                        count++;
                    }
                }
                folder = builder.ToString();
            } else {
                folder = Bn.yF(folder).Replace("+", "%20");
            }
            string file = Bn.yF(connectionProperties.kT("File")).Replace("+", "%20");
            string testFile = connectionProperties.kT("");
            string recordFile = connectionProperties.kT("recordtofile");
            string version = connectionProperties.kT("SharePointVersion");
            string useRestApi = connectionProperties.kT("useRESTAPI");
            string header = connectionProperties.kT("Header");
            // json is the default, and only the SharePoint 2010 case below replaces it.
            string format = "json";
            string defineTables = connectionProperties.kT("defineTables");
            // A version matched by mSQ.K against "SharePoint 2010" forces REST on and switches the
            // format to atom, overriding any useRESTAPI value the caller supplied.
            if (!Bn.yM(version) && mSQ.K(version, "SharePoint 2010")) {
                useRestApi = "true";
                format = "atom";
            }
            settings.Ov("defineTables", defineTables);
            settings.Ov("sharepointVersion", version);
            settings.Ov("format", format);
            settings.Ov("header", header);
            settings.Ov("useRESTAPI", useRestApi);
            settings.Ov("typeDetectionScheme", connectionProperties.kT("typeDetectionScheme"));
            settings.Ov("RowScanDepth", connectionProperties.kT("RowScanDepth"));
            // The URL uses useRestApi after that override, so SharePoint 2010 URLs never get the
            // /OData suffix.
            settings.Ov("url", BuildServiceUrl(url, library, folder, file, useRestApi));
            settings.Ov("user", connectionProperties.kT("user"));
            settings.Ov("password", connectionProperties.kT("password"));
            settings.Ov("usesso", connectionProperties.kT("usesso"));
            settings.Ov("stsurl", connectionProperties.kT("stsurl"));
            settings.Ov("SSODomain", connectionProperties.kT("SSODomain"));
            if (!Bn.yM(connectionProperties.kT("kerberostoken"))) {
                settings.Ov("kerberostoken", connectionProperties.kT("kerberostoken"));
            }
            // BuildServiceUrl applies the same yM test, so the folder setting and the folder
            // segment in the URL are either both present or both absent.
            if (!Bn.yM(folder)) {
                settings.Ov("folder", folder);
            }
            if (Bn.yM(file)) {
                throw UOn.M("Connection", "The File connection property is required", new object[0]);
            }
            settings.Ov("file", file);
            settings.Ov("usemanagedsecurityapi", connectionProperties.kT("UseManagedSecurityAPI"));
            if (!Bn.yM(recordFile)) {
                settings.Ov("recordtofile", recordFile);
            }
            // A test-file value takes precedence, and then no authentication scheme or cookie is
            // configured at all.
            if (!Bn.yM(testFile)) {
                settings.Ov("__httptestfile", testFile);
            } else if (!Bn.yM(connectionProperties.kT("sharepointedition"))) {
                // Lower-casing and removing spaces let values such as "SharePoint On Premise" or
                // "OnPremise" match. A hyphenated "on-premise" does not match here, although
                // GetRestTables accepts it.
                string edition = connectionProperties.kT("sharepointedition").ToLower();
                edition = edition.Replace(" ", "");
                if (edition.Equals("sharepointonpremise") || edition.Equals("onpremise")) {
                    string authScheme = Bn.xY(connectionProperties.kT(""), "").ToUpper();
                    // ToUpper makes the comparison case-insensitive. Only KERBEROSDELEGATION
                    // selects PROPRIETARY, and every other value, including none, selects NTLM.
                    if (authScheme.Equals("KERBEROSDELEGATION")) {
                        settings.Ov("authscheme", "PROPRIETARY");
                    } else {
                        settings.Ov("authscheme", "NTLM");
                    }
                } else if (edition.Equals("sharepointonline") || edition.Equals("online")) {
                    // The cached cookie is tried first, and FetchAuthCookie runs only when the
                    // cache gives nothing back.
                    string cookie = GetCachedAuthCookie(context);
                    if (Bn.yM(cookie)) {
                        try {
                            cookie = FetchAuthCookie(context, settings);
                        } catch (System.Exception ex) {
                            string category = "Connection";
                            string message = "The request to SharePoint Online could not be authenticated. {0}";
                            object[] arguments = new object[1];
                            arguments[0] = mwD.M(ex);
                            throw new ch(category, UOn.L(message, arguments), ex);
                        }
                    }
                    // This check runs whether the cookie came from the cache or from a fetch, so
                    // execution never reaches the cookies setting without passing it.
                    if (Bn.yM(cookie)) {
                        throw UOn.M("Connection", "The authentication cookie could not be retrieved from SharePoint Online.", new object[0]);
                    }
                    settings.Ov("cookies", cookie);
                }
            }
            if (!Bn.yM(connectionProperties.kT("_userconnection"))) {
                settings.Ov("connectionid", connectionProperties.kT("_userconnection"));
            }
            if (!Bn.yM(connectionProperties.kT("IgnoreCalcError"))) {
                settings.Ov("IgnoreCalcError", connectionProperties.kT("IgnoreCalcError"));
            }
            if (!Bn.yM(connectionProperties.kT("PreferredDateFormats"))) {
                // Each string returned by OW for the ';' separator is stored under the same
                // PreferredDateFormats key with its position, so the order of the configured
                // formats is kept.
                string[] formats = Bn.OW(connectionProperties.kT("PreferredDateFormats"), true, ";");
                for (int index = 0; index < formats.Length; index++) {
                    settings.UD("PreferredDateFormats", formats[index], index);
                }
            }
        }
        /// <summary>
        /// Copies url into siteurl, then runs a Ugm request through context.BJ using the same
        /// settings object. Only the first result row is read. Its cookie and expires values are
        /// saved as _persist_authcookie and _persist_expires in the connection properties, which is
        /// where GetCachedAuthCookie looks for them. Returns null when no rows come back.
        /// Exceptions are passed up to the wrapper in Configure.
        /// </summary>
        protected internal static string FetchAuthCookie(mfk context, mQe settings) {
            mTY languageService = (mTY)context.kA("language.service");
            mQe connectionProperties = languageService.IU("_connection");
            // siteurl receives the full service URL that Configure already built, not the bare
            // site URL, and it must be set before BJ reads these settings.
            settings.Ov("siteurl", settings.kT("url"));
            mQe[] results = context.BJ(new Ugm(), settings);
            if (results != null && results.Length > 0) {
                mQe result = results[0];
                string cookie = result.kT("cookie");
                connectionProperties.Ov("_persist_authcookie", cookie);
                connectionProperties.Ov("_persist_expires", result.kT("expires"));
                return cookie;
            }
            return null;
        }
        /// <summary>
        /// Treats _persist_expires as whole minutes since the Unix epoch and returns the cached
        /// cookie only when more than 30 minutes remain. With expires = now + 31 the cookie is
        /// returned; with now + 30 the method returns null and Configure fetches a new one.
        /// long.Parse throws on non-numeric text, and that exception reaches the caller outside
        /// Configure's try block.
        /// </summary>
        private static string GetCachedAuthCookie(mfk context) {
            mTY languageService = (mTY)context.kA("language.service");
            mQe connectionProperties = languageService.IU("_connection");
            if (!Bn.yM(connectionProperties.kT("_persist_expires"))) {
                long expires = long.Parse(connectionProperties.kT("_persist_expires"));
                // Subtracts the epoch's ticks from UtcNow ticks to get UTC minutes since the
                // epoch; the cast to long drops the fractional minute.
                long now = (long)System.TimeSpan.FromTicks(System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1).Ticks).TotalMinutes;
                if (expires - now > 30L) {
                    return connectionProperties.kT("_persist_authcookie");
                }
            }
            return null;
        }
        /// <summary>
        /// Joins site URL, "_vti_bin/ExcelRest.aspx/", library, optional folder and file, adding
        /// the leading slash only when siteUrl lacks a trailing one, so the join never doubles it.
        /// Example: siteUrl "S", library "L", folder "F", file "b.xlsx", REST off gives
        /// "S/_vti_bin/ExcelRest.aspx/L/F/b.xlsx/OData". A library that yM flags is replaced by
        /// Shared%20Documents.
        /// </summary>
        private static string BuildServiceUrl(string siteUrl, string library, string folder, string file, string useRestApi) {
            mSv url = new mSv();
            bool useRest = Bn.xP(useRestApi, false);
            if (Bn.yM(library)) {
                library = "Shared%20Documents";
            }
            if (!siteUrl.EndsWith("/")) {
                if (!Bn.yM(folder)) {
                    url.SA(siteUrl);
                    url.SA("/_vti_bin/ExcelRest.aspx/");
                    url.SA(library);
                    url.SA("/");
                    url.SA(folder);
                    url.SA("/");
                    url.SA(file);
                } else {
                    url.SA(siteUrl);
                    url.SA("/_vti_bin/ExcelRest.aspx/");
                    url.SA(library);
                    url.SA("/");
                    url.SA(file);
                }
            } else {
                if (!Bn.yM(folder)) {
                    url.SA(siteUrl);
                    url.SA("_vti_bin/ExcelRest.aspx/");
                    url.SA(library);
                    url.SA("/");
                    url.SA(folder);
                    url.SA("/");
                    url.SA(file);
                } else {
                    url.SA(siteUrl);
                    url.SA("_vti_bin/ExcelRest.aspx/");
                    url.SA(library);
                    url.SA("/");
                    url.SA(file);
                }
            }
            // "/OData" is appended unless xP reads useRestApi as true, with false used as the
            // default.
            if (!useRest) {
                url.SA("/OData");
            }
            return url.ToString();
        }
        public ExcelServicesConnectionSettings() {
        }
    }
    /// <summary>
    /// Holds state shared by the schema providers. The requestContext, settings and connection
    /// fields start null, and only Initialize sets them, so it must run before any other member.
    /// </summary>
    internal class ExcelServicesSchemaBase {
        protected internal AfA query;
        /// <summary>
        /// Returns the name reported by X() on the first entry that connection.AD returns for the
        /// connection's Uc and UB values. If AD returns nothing, the given name comes back
        /// unchanged. Failures become a ConnectionException built from the message text only.
        /// </summary>
        protected internal string ResolveTableName(string tableName) {
            if (Bn.yM(tableName)) {
                throw UOn.M("Core", "The table name is required", new object[0]);
            }
            try {
                AST[] tables = connection.AD(connection.Uc(), connection.UB(), tableName);
                if (tables != null && tables.Length > 0) {
                    return tables[0].X();
                }
            } catch (System.Exception ex) {
                throw new ch("ConnectionException", mwD.M(ex));
            }
            return tableName;
        }
        protected internal mmc<string, mkw> GetColumnsByTable(mfk context) {
            mmc<string, mkw> columns = new mmc<string, mkw>();
            // The REST flag in settings chooses the column source; the initial empty map is
            // replaced on both branches.
            if (Bn.xP(settings.kT("useRESTAPI"), false)) {
                columns = GetRestColumns(context);
            } else {
                columns = GetODataColumns(context);
            }
            return columns;
        }
        /// <summary>
        /// Takes the table name from the "table" value or, failing that, from "tablename". A name
        /// that Ugk.t accepts is rebuilt as "part0!part1". The name is then swapped for its range
        /// when a defined table's key matches it under xn. That range is sent as TableName in a Ugf
        /// request, and each result row provides a column list. An entity name equal to the range
        /// is mapped back to the requested name, so results are keyed by what the caller asked for.
        /// </summary>
        private mmc<string, mkw> GetRestColumns(mfk context) {
            mQe column;
            mkw columns;
            string entityName = null;
            string tableName = context.IR("table");
            mmc<string, mkw> result = new mmc<string, mkw>();
            if (Bn.yM(tableName)) {
                Ugg.r("tablename", context);
                tableName = context.IR("tablename");
            }
            if (Ugk.t(tableName)) {
                string[] parts = Ugk.i(tableName);
                tableName = parts[0] + "!" + parts[1];
            }
            mSU definedTables = GetDefinedTables();
            string range = tableName;
            if (!Bn.yM(range)) {
                if (definedTables != null && definedTables.o() > 0) {
                    mkn keys = definedTables.P();
                    while (keys.SR()) {
                        string key = keys.Sp().ToString();
                        if (Bn.xn(key, range)) {
                            range = definedTables.K(key).ToString();
                            break;
                        }
                    }
                }
                // TableName is written on the shared settings object, so it stays there for any
                // later request that uses these settings.
                settings.Ov("TableName", range);
                mSU entities = new mSU();
                mQe[] rows = context.BJ(new Ugf(), settings);
                foreach (mQe row in rows) {
                    columns = new mkw();
                    Ugg.C("columnname", row);
                    // columnname and columnType are both read at the same index, so each name is
                    // paired with its type by position.
                    int count = row.kf("columnname");
                    for (int index = 0; index < count; index++) {
                        column = context.SA();
                        Ugg.F("tablename", row);
                        entityName = row.kT("tablename");
                        if (entityName.Equals(range)) {
                            entityName = tableName;
                        }
                        column.Ov("EntityName", entityName);
                        column.Ov("ColumnName", row.OS("columnname", index));
                        column.Ov("ColumnType", row.OS("columnType", index));
                        column.Ov("other:internaldatatype", row.OS("columnType", index));
                        // REST columns are always reported as neither key nor required. The key is
                        // spelled "ColumnRequied" because the columns provider reads that exact
                        // key.
                        column.Ov("ColumnIsKey", "false");
                        column.Ov("ColumnRequied", "false");
                        column.Ov("SchemaNamespace", "ExcelService");
                        column.Ov("ColumnMultiselect", "false");
                        column.Ov("ColumnIscollection", "false");
                        entities.C(entityName, entityName);
                        columns.Add(column);
                    }
                    // The row's list is stored under the entity name taken from its last column.
                    if (!Bn.yM(entityName)) {
                        result.W(entityName, columns);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// When the cookies setting contains "SPOIDCRL=", the cookie name and the text from 9
        /// characters past the match are split out, 9 being the length of "SPOIDCRL=". The metadata
        /// request is then run with these settings and its W result is parsed into columns.
        /// </summary>
        private mmc<string, mkw> GetODataColumns(mfk context) {
            mmc<string, mkw> columns = new mmc<string, mkw>();
            Ucc metadataRequest = new Ucc();
            string cookies = settings.kT("cookies");
            if (!Bn.yM(cookies)) {
                int index = cookies.IndexOf("SPOIDCRL=");
                if (index > -1) {
                    settings.Ov("cookiename", "SPOIDCRL");
                    settings.Ov("cookievalue", mSQ.F(cookies, index + 9));
                }
            }
            context.Bp(metadataRequest, settings);
            columns = ReadODataColumns(metadataRequest.W(), context);
            metadataRequest.r();
            return columns;
        }
        /// <summary>
        /// For each schema and container, every entity set of container.L passes through reader.g
        /// into one property list. Only properties whose r ends in "Item" are kept, and the table
        /// name is r without those four characters, so "SalesItem" gives "Sales". Each container's
        /// list is stored under the table name of its last kept property.
        /// </summary>
        private mmc<string, mkw> ReadODataColumns(UBc metadata, mfk context) {
            mmc<string, mkw> result = new mmc<string, mkw>();
            if (metadata != null) {
                UYO reader = new UYO();
                reader.P(false);
                reader.F(false);
                foreach (UBx schema in metadata.E) {
                    foreach (Ucz container in schema.t) {
                        mkw columns = new mkw();
                        string tableName = "";
                        reader.X();
                        // A new property list is made for each container so properties from
                        // different containers never mix.
                        Acm<UBT> properties = new Acm<UBT>();
                        foreach (UBR entitySet in container.L.D) {
                            reader.g(properties, metadata, container.q, container.L, entitySet, "", "", true, container.q, new mmc<string, bool>(), null);
                        }
                        mSc<UBT> entries = properties.N();
                        try {
                            while (entries.MoveNext()) {
                                UBT property = entries.Current;
                                mQe column = context.SA();
                                string entityName = property.r;
                                if (!Bn.yM(property.r) && property.r.EndsWith("Item")) {
                                    tableName = mSQ.F(entityName, 0, entityName.Length - 4);
                                    column.Ov("TableName", tableName);
                                    column.Ov("EntityName", entityName);
                                    column.Ov("ColumnName", property.s);
                                    column.Ov("ColumnType", property.H);
                                    column.Ov("other:internaldatatype", property.H);
                                    // string.Concat of one object gives its text form, or an empty
                                    // string when it is null.
                                    column.Ov("ColumnIsKey", string.Concat(property.n));
                                    column.Ov("ColumnRequied", string.Concat(property.e));
                                    column.Ov("SchemaNamespace", property.q);
                                    columns.Add(column);
                                }
                            }
                        } finally {
                            if (entries != null) {
                                ((System.IDisposable)entries).Dispose();
                            }
                        }
                        if (!Bn.yM(tableName)) {
                            result.W(tableName, columns);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Order matters: connection must be assigned before Configure receives it, and settings is
        /// filled by OZ from context.kn before Configure adds or overwrites keys. If Configure
        /// throws, for example on a missing File, the fields assigned before it remain set.
        /// </summary>
        protected internal void Initialize(mfk context) {
            requestContext = context;
            connection = (TI)context.km("connection");
            this.query = (AfA)context.km("query");
            if (this.query != null) {
                // The stored query is replaced by the result of its TI call, and this happens only
                // when the context supplied a query.
                this.query = (AfA)this.query.TI();
            }
            settings = context.SA();
            Bn.OZ(context.kn(), settings, false);
            ExcelServicesConnectionSettings.Configure(context, connection, settings);
        }
        /// <summary>
        /// Accepts "Edm.X" or a prefixed "NS.Edm.X". The prefixed form is cut to start just after
        /// the dot before "Edm", so "NS.Edm.Int32" becomes "Edm.Int32" and maps to "int". Other
        /// names return null, and any unlisted Edm type maps to "String". A null type throws on
        /// StartsWith, which is why the columns provider checks for null before calling.
        /// </summary>
        protected internal string MapEdmType(string type) {
            string result = null;
            if (!type.StartsWith("Edm.")) {
                if (!type.Contains(".Edm.")) {
                    return null;
                }
                type = mSQ.F(type, type.IndexOf(".Edm") + 1, type.Length);
            }
            if (type.Equals("Edm.Boolean")) {
                result = "boolean";
            } else if (type.Equals("Edm.DateTime") || type.Equals("Edm.DateTimeOffset")) {
                result = "datetime";
            } else if (type.Equals("Edm.Time") || type.Equals("Edm.TimeOfDay")) {
                result = "time";
            } else if (type.Equals("Edm.Double")) {
                result = "double";
            } else if (type.Equals("Edm.Decimal")) {
                result = "decimal";
            } else if (type.Equals("Edm.Byte") || type.Equals("Edm.SByte") || type.Equals("Edm.Int16") || type.Equals("Edm.Int32")) {
                result = "int";
            } else if (type.Equals("Edm.Int64")) {
                result = "long";
            } else {
                result = "String";
            }
            return result;
        }
        protected internal string GetQueryTableName() {
            string tableName = null;
            // Requires query to be non-null; Initialize leaves it null when the context has none,
            // and this call would then throw.
            if (this.query.s() != null) {
                AfI table = this.query.s().Tk();
                if (table != null) {
                    tableName = table.H();
                }
            }
            return tableName;
        }
        protected internal static Sn GetTable(mfk context, string name) {
            Sn table = IT.L(context, name);
            return table;
        }
        /// <summary>
        /// Maps each definition's TableName to its TableRange, using the values from connection.Ax.
        /// Any failure, including a null result reaching the foreach, is rethrown as a
        /// ConnectionException built from the message text.
        /// </summary>
        protected internal mSU GetDefinedTables() {
            mSU tables = new mSU();
            try {
                AvI[] definitions = connection.Ax(connection.Uc(), connection.UB(), null);
                foreach (AvI definition in definitions) {
                    tables.C(definition.TO("TableName"), definition.TO("TableRange"));
                }
            } catch (System.Exception ex) {
                throw new ch("ConnectionException", mwD.M(ex));
            }
            return tables;
        }
        /// <summary>
        /// Returns null unless REST is on; a version equal to "sharepoint 2010" after lower-casing
        /// forces it on, as Configure does. Entries come from three sources in order: defineTables
        /// pairs, then table names from UgQ rows, then, except for on-premise editions, sheet names
        /// from Ugh rows. Each later source skips names already present, so earlier entries win.
        /// </summary>
        protected internal mSU GetRestTables() {
            mSU tables = new mSU();
            string edition = connection.UU("sharepointedition");
            bool useRest = Bn.xP(connection.UU("useRESTAPI"), false);
            if (Bn.xY(connection.UU("sharepointversion"), "").ToLower().Equals("sharepoint 2010")) {
                useRest = true;
            }
            string defineTables = connection.UU("defineTables");
            if (!useRest) {
                return null;
            }
            if (!Bn.yM(defineTables)) {
                // defineTables is read as comma-separated name=range pairs, according to the OW
                // separator arguments, such as "T1=R1,T2=R2". Pairs with fewer than two parts are
                // ignored.
                string[] definitions = Bn.OW(defineTables, true, ",");
                if (definitions != null && definitions.Length > 0) {
                    for (int index = 0; index < definitions.Length; index++) {
                        string[] pair = Bn.OW(definitions[index], true, "=");
                        if (pair != null && pair.Length > 1) {
                            string range = pair[1];
                            string[] parts = Ugk.i(range);
                            // A range that Ugk.i splits into two parts is stored in the same
                            // "part0!part1" form used for table names elsewhere.
                            if (parts[1] != null) {
                                range = parts[0] + "!" + parts[1];
                            }
                            tables.C(pair[0], range);
                        }
                    }
                }
            }
            foreach (mQe row in requestContext.BJ(new UgQ(), settings)) {
                Ugg.F("tablename", row);
                string tableName = row.kT("tablename");
                if (!tables.ContainsKey(tableName)) {
                    tables.C(tableName, tableName);
                }
            }
            // This test uses Contains and also accepts "on-premise", unlike the exact match in
            // Configure. A null edition counts as not on-premise, so sheets are then listed.
            if (!(edition != null && (edition.ToLower().Contains("onpremise") || edition.ToLower().Contains("on-premise")))) {
                foreach (mQe row in requestContext.BJ(new Ugh(), settings)) {
                    Ugg.F("sheetname", row);
                    string sheetName = row.kT("sheetname");
                    if (!tables.ContainsKey(sheetName)) {
                        // Sheets with no defined range get the fixed default "A1|Z100" after the
                        // sheet name and '!'.
                        tables.C(sheetName, sheetName + "!A1|Z100");
                    }
                }
            }
            return tables;
        }
        /// <summary>
        /// Assigned only by Initialize.
        /// </summary>
        protected internal mfk requestContext = null;
        protected internal mQe settings = null;
        protected internal TI connection = null;
        public ExcelServicesSchemaBase() {
        }
    }
    internal class ExcelServicesPushdownPolicy : pS {
        protected internal override bool Bw(Agm operation) {
            // Returns false when b is a QY whose AR lookup of useRESTAPI, defaulting to false,
            // gives true; otherwise the base decision applies.
            QY restSettings = (object)b as QY;
            if (restSettings != null && restSettings.AR("useRESTAPI", false)) {
                return false;
            }
            return base.Bw(operation);
        }
        public ExcelServicesPushdownPolicy() {
        }
    }
    internal class ExcelServicesColumnsProvider : ExcelServicesSchemaBase, SD {
        /// <summary>
        /// Calls Initialize, then selects the column list whose key matches the requested TableName
        /// under xn. If no key matches, the columns field keeps its initial empty list and no rows
        /// are emitted. Each accepted column writes one set of fields to requestContext and then
        /// calls Sm.
        /// </summary>
        public void Yn(mfk context) {
            Initialize(context);
            bool useRest = Bn.xP(settings.kT("UseRESTAPI"), false);
            mmc<string, mkw> tables = GetColumnsByTable(context);
            if (tables != null && tables.V() > 0) {
                mkn keys = tables.P();
                while (keys.SR()) {
                    string key = keys.Sp().ToString();
                    string tableName = context.IR("TableName");
                    // The requested name is normalized the same way GetRestColumns normalizes it,
                    // so keys built there can match.
                    if (Ugk.t(tableName)) {
                        string[] parts = Ugk.i(tableName);
                        tableName = parts[0] + "!" + parts[1];
                    }
                    if (Bn.xn(key, tableName)) {
                        columns = tables.E(key);
                        break;
                    }
                }
            }
            for (int index = 0; index < columns.K(); index++) {
                mQe column = (mQe)columns.M(index);
                string sourceType = column.kT("ColumnType");
                // On the OData path, columns without a ColumnType are skipped, which also keeps
                // null away from MapEdmType. On the REST path the source type is used unchanged as
                // the type name.
                if (useRest || sourceType != null) {
                    string typeName = null;
                    if (useRest) {
                        typeName = sourceType;
                    } else {
                        typeName = MapEdmType(sourceType);
                    }
                    requestContext.Be("BaseCatalogName", connection.Uc());
                    requestContext.Be("BaseSchemaName", connection.UB());
                    requestContext.Be("TableName", column.kT("TableName"));
                    requestContext.Be("EntityName", column.kT("EntityName"));
                    requestContext.Be("SchemaNamespace", column.kT("SchemaNamespace"));
                    requestContext.Be("ColumnName", column.kT("ColumnName"));
                    requestContext.Be("DataSourceDataType", sourceType);
                    requestContext.Be("IsKey", column.kT("ColumnIsKey"));
                    requestContext.Be("Required", column.kT("ColumnRequied"));
                    requestContext.Be("DataTypeName", typeName);
                    // IsReadOnly copies ColumnIsKey, so key columns are reported as read-only.
                    requestContext.Be("IsReadOnly", column.kT("ColumnIsKey"));
                    requestContext.Be("other:internaldatatype", column.kT("other:internaldatatype"));
                    requestContext.Sm();
                }
            }
        }
        public string cw() {
            return "";
        }
        internal mkw columns = new mkw();
        public ExcelServicesColumnsProvider() {
        }
    }
    internal class ExcelServicesTablesProvider : ExcelServicesSchemaBase, SD {
        /// <summary>
        /// Runs only when IT.qH(context) is true. Table names come from the GetRestTables keys on
        /// the REST path, or from the GetColumnsByTable keys otherwise. Names are sorted, and each
        /// one is written as a VIEW row.
        /// </summary>
        public void Yn(mfk context) {
            Initialize(context);
            if (IT.qH(context)) {
                mSY names = new mSY();
                bool useRest = Bn.xP(settings.kT("useRESTAPI"), false);
                mSU ranges = null;
                if (useRest) {
                    ranges = GetRestTables();
                    if (ranges != null) {
                        mkn keys = ranges.P();
                        while (keys.SR()) {
                            names.Add(keys.Sp().ToString());
                        }
                    }
                } else {
                    mmc<string, mkw> tables = GetColumnsByTable(context);
                    mkn keys = tables.P();
                    while (keys.SR()) {
                        names.Add(keys.Sp().ToString());
                    }
                }
                if (names.Count > 1) {
                    names.Sort();
                }
                for (int index = 0; index < names.i(); index++) {
                    string name = (string)names.o(index);
                    requestContext.Be("TableName", name);
                    if (ranges != null) {
                        // ranges stays null on the OData path and when GetRestTables returns null,
                        // so TableRange is set only for REST tables.
                        requestContext.Be("TableRange", (string)ranges.K(name));
                    }
                    requestContext.Be("TableType", "VIEW");
                    requestContext.Sm();
                }
                // The catalog and schema names are written once after the loop, not with each
                // table row.
                requestContext.Be("BaseCatalogName", connection.Uc());
                requestContext.Be("BaseSchemaName", connection.UB());
            }
        }
        public string cw() {
            return "";
        }
        public ExcelServicesTablesProvider() {
        }
    }
}
