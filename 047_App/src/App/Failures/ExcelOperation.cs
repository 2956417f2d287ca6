/*
 * Builds a settings object for an Excel-backed operation from connection properties, host values
 * and the current query, then passes it to host commands that read, create or drop sheets.
 * ExcelOperation.ApplyConnectionSettings is the shared step, and each subclass must assign Host
 * before calling it, because it pulls "connection" and "query" from Host. OperationFactorySelector
 * picks which set of command objects to use from ExcelFile, URI, Orientation, Header and the
 * query's columns. QueryTableParser turns "sheet!RTF" tokens into function calls, and
 * RtfSheetChecker later looks for those calls. The static OpenStreams table, guarded by
 * StreamLock, is shared by every instance and thread.
 */
namespace App.Failures {
    using System;
    using System.Data.Common;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Security;
    
    /// <summary>
    /// Base for the sheet operations: holds the host, connection, query and translator that
    /// ApplyConnectionSettings fills in, and shares the file-resolution and option-copying logic.
    /// </summary>
    internal class ExcelOperation {
        
        public static string RowIdColumnName = "RowId";
        
        /// <summary>
        /// ParseKeyValues stores an entry written without "=" under this key, and
        /// ResolveHeaderLocation falls back to it for a column with no entry of its own.
        /// </summary>
        private static string DefaultKey = "default_property_key_name";
        
        /// <summary>
        /// Static, so one table serves every instance and thread; keys are a stream's hash code as
        /// a string. In the code here it is touched only inside ReleaseStream while StreamLock is
        /// held.
        /// </summary>
        private static IndexedValues OpenStreams = new IndexedValues();
        
        private static Object StreamLock = new Object();
        
        /// <summary>
        /// This and the fields below stay unset until ApplyConnectionSettings runs; Host must be
        /// assigned first because that method reads from it.
        /// </summary>
        protected internal gEC SqlTranslator;
        
        protected internal NativeCommand Query;
        
        protected internal OperationFactorySelector OperationSelector;
        
        protected internal CommandContext Host = null;
        
        protected internal gmt Connection = null;
        
        /// <summary>
        /// Walks the items from FindItems(null, null, null) and returns true at the first one whose
        /// I() matches tableName under StringUtil2.pk. A null array gives false. Any exception
        /// inside, including one from the comparison, is rethrown as a QueryWrapperException with
        /// code "TableExistException".
        /// </summary>
        public static bool TableExists(gmt connection, string tableName) {
            try {
                PnC[] tables = connection.FindItems(null, null, null);
                if ((tables != null)) {
                    for (int i = 0; (i < tables.Length); i++) {
                        if (StringUtil2.pk(tables[i].I(), tableName)) {
                            return true;
                        }
                    }
                }
            }
            catch (System.Exception ex) {
                throw new QueryWrapperException("TableExistException", "", ex);
            }
            return false;
        }
        
        /// <summary>
        /// Fills settings in a fixed order: resolve the file, copy the optional properties, work
        /// out header locations, add criteria, order and limit from the query, then get or reuse a
        /// file handle when changes are buffered. Later steps depend on earlier ones; the handle
        /// request sends the whole settings object, so it has to come last.
        /// </summary>
        protected internal void ApplyConnectionSettings(ConfigProvider settings) {
            this.SqlTranslator = new gEC();
            // Direct casts: if Host holds another type under these keys, an InvalidCastException
            // is thrown before any setting is written.
            this.Connection = ((gmt)(Host.lk("connection")));
            this.Query = ((NativeCommand)(Host.lk("query")));
            this.OperationSelector = new OperationFactorySelector(this.Connection, this.Query);
            // ExcelFile takes priority: when StringUtil2.TU is false for it, the URI branch is
            // skipped entirely.
            string file = this.Connection.GetValueByName("ExcelFile");
            if ((StringUtil2.TU(file) == false)) {
                this.Connection.b(ngl.O, "ReadingLocalFile");
                settings.Ei("file", file);
            }
            else {
                if ((StringUtil2.TU(RWJ.O(this.Connection, settings)) == false)) {
                    file = RWJ.O(this.Connection, settings);
                    // The kind returned by RWg.h decides the path: 0 leads to the "not supported"
                    // error below, REB.Ubk is handled as a local path, and any other kind is
                    // downloaded.
                    REB uriKind = RWg.h(file, this.Connection);
                    if ((uriKind != 0)) {
                        string fileName = StringUtil2.w(file);
                        // The file name from the URI, passed through StringUtil2.TJ, is checked
                        // against CommandBase.E; a failed check throws the same "must specify an
                        // Excel file" error used when no file is given.
                        if ((StringUtil2.pC(CommandBase.E, StringUtil2.TJ(fileName)) == false)) {
                            throw ExceptionFactory.N("ExecuteOperationException", "You must specify an Excel file: Set the URI property to an .xlsx file.");
                        }
                        // The original URI is recorded before the local/remote split, so "URI"
                        // keeps the source while "file" gets the path actually read.
                        settings.Ei("URI", file);
                        if ((uriKind != REB.Ubk)) {
                            file = this.DownloadToTempFile(settings);
                        }
                        else {
                            // A value containing "://" is reshaped with PathUtil.K before it is
                            // used as a local file path.
                            if (file.Contains("://")) {
                                file = PathUtil.K(file, 7);
                            }
                            this.Connection.b(ngl.O, "ReadingLocalFile");
                        }
                        settings.Ei("file", file);
                    }
                    else {
                        string errorCode = "ExecuteOperationException";
                        string message = "The value \"{0}\" is not supported in the URI.";
                        object[] args = new object[1];
                        args[0] = file;
                        throw ExceptionFactory.N(errorCode, StringUtil2.fY(message, args));
                    }
                }
            }
            // Reached after both branches, so this throws when neither ExcelFile nor a URI
            // produced a value.
            if ((StringUtil2.TU(file) == true)) {
                throw ExceptionFactory.N("ExecuteOperationException", "You must specify an Excel file: Set the URI property to an .xlsx file.");
            }
            string allowFormula = this.Connection.GetValueByName("AllowFormula");
            if ((StringUtil2.TU(allowFormula) == false)) {
                settings.Ei("AllowFormula", allowFormula);
            }
            string crossSheetReferences = this.Connection.GetValueByName("HasCrossSheetReferences");
            if ((StringUtil2.TU(crossSheetReferences) == false)) {
                settings.Ei("HasCrossSheetReferences", crossSheetReferences);
            }
            string logFile = this.Connection.GetValueByName("LogFile");
            if ((StringUtil2.TU(logFile) == false)) {
                settings.Ei("LogFile", logFile);
            }
            // StringUtil2.pj defaults to false here, so "ReadOnly" is written only when the
            // property turns out true and is left out otherwise.
            bool readOnly = StringUtil2.pj(this.Connection.GetValueByName("ReadOnly"), false);
            if ((readOnly == true)) {
                settings.Ei("ReadOnly", "true");
            }
            // BufferChanges defaults to true, and CloseFile is always written as its opposite. The
            // same flag later decides whether a file handle is opened or reused.
            bool bufferChanges = StringUtil2.pj(this.Connection.GetValueByName("BufferChanges"), true);
            if ((bufferChanges == true)) {
                settings.Ei("CloseFile", "false");
            }
            else {
                settings.Ei("CloseFile", "true");
            }
            string userConnection = this.Connection.GetValueByName("_userconnection");
            if ((StringUtil2.TU(userConnection) == false)) {
                settings.Ei("ConnectionId", userConnection);
            }
            // The connection's PageSize is passed on under the key "Count".
            string pageSize = this.Connection.GetValueByName("PageSize");
            if ((StringUtil2.TU(pageSize) == false)) {
                settings.Ei("Count", pageSize);
            }
            string tempDb = this.Connection.GetValueByName("TempDb");
            if ((StringUtil2.TU(tempDb) == false)) {
                settings.Ei("TempDb", tempDb);
            }
            string emptyValueReadMode = this.Connection.GetValueByName("EmptyValueReadMode");
            if ((StringUtil2.TU(emptyValueReadMode) == false)) {
                settings.Ei("EmptyValueReadMode", emptyValueReadMode);
            }
            string nullValueReadMode = this.Connection.GetValueByName("NullValueReadMode");
            if ((StringUtil2.TU(nullValueReadMode) == false)) {
                settings.Ei("NullValueReadMode", nullValueReadMode);
            }
            bool showEmptyRows = StringUtil2.pj(this.Connection.GetValueByName("ShowEmptyRows"), false);
            if ((showEmptyRows == true)) {
                settings.Ei("showemptyrows", "true");
            }
            // Unlike most options, includecustomnames is always written; an absent property gives
            // "true".
            bool includeCustomNames = StringUtil2.pj(this.Connection.GetValueByName("includecustomnames"), true);
            if ((includeCustomNames == true)) {
                settings.Ei("includecustomnames", "true");
            }
            else {
                settings.Ei("includecustomnames", "false");
            }
            string nullValues = this.Connection.GetValueByName("NullValues");
            if ((StringUtil2.TU(nullValues) == false)) {
                settings.Ei("nullvalues", nullValues);
            }
            // DefineTables holds comma-separated "alias=definition" pairs. An entry that does not
            // split into exactly two parts with StringUtil2.TU false for each is skipped, but
            // index still advances, so the indices given to Jl can have gaps. Aliases are
            // lowercased so the Table lookup below ignores case.
            string defineTables = this.Connection.GetValueByName("DefineTables");
            KeyValueMap<string, string> tableAliases = new KeyValueMap<string, string>();
            if ((StringUtil2.TU(defineTables) == false)) {
                string[] definitions = StringUtil2.V(defineTables, true, ",", true);
                for (int index = 0; (index < definitions.Length); index++) {
                    string[] parts = StringUtil2.V(definitions[index], false, "=", true);
                    if ((((parts.Length == 2) 
                                && (StringUtil2.TU(parts[0]) == false)) 
                                && (StringUtil2.TU(parts[1]) == false))) {
                        // The definition goes through StringUtil2.NM with "!" and "#" before it is
                        // stored in tableAliases and settings.
                        parts[1] = StringUtil2.NM(parts[1], "!", "#");
                        string alias = parts[0].ToLower();
                        tableAliases.Qr(alias, parts[1]);
                        settings.Jl("DefineTableName", alias, index);
                        settings.Jl("DefineTableValue", parts[1], index);
                    }
                }
            }
            // Table falls back to TableName. If the lowercased name matches a DefineTables alias,
            // the alias definition becomes the sheet; for example, Table "Sales" with DefineTables
            // "sales=X" sends "X" as the sheet after the NM step.
            string table = Host.lu("Table");
            if ((StringUtil2.TU(table) == true)) {
                table = Host.lu("TableName");
            }
            if ((StringUtil2.TU(table) == false)) {
                string tableKey = table.ToLower();
                if ((tableAliases.ContainsKey(tableKey) == true)) {
                    table = tableAliases.x(tableKey);
                }
                settings.Ei("sheet", table);
            }
            string enhancedSql = this.Connection.GetValueByName("SupportEnhancedSQL");
            if ((StringUtil2.TU(enhancedSql) == false)) {
                settings.Ei("SupportEnhancedSQL", enhancedSql);
            }
            // Maps TypeDetectionScheme to RowScanDepth regardless of case: "none" gives 0,
            // "columnformat" gives -1, "rowscan" and "columnstyle" give the RowScanDepth property
            // parsed with a default of 0, and an absent scheme gives 0. Any other value throws
            // QueryWrapperException.
            string detectionScheme = this.Connection.GetValueByName("TypeDetectionScheme");
            int rowScanDepth = StringUtil2.pu(this.Connection.GetValueByName("RowScanDepth"), 0);
            if ((StringUtil2.TU(detectionScheme) == false)) {
                if (detectionScheme.ToLower().Equals("none")) {
                    settings.Ei("RowScanDepth", "0");
                }
                else {
                    if (detectionScheme.ToLower().Equals("rowscan")) {
                        settings.Ei("RowScanDepth", (("" + rowScanDepth)));
                    }
                    else {
                        if (detectionScheme.ToLower().Equals("columnformat")) {
                            settings.Ei("RowScanDepth", "-1");
                        }
                        else {
                            if (detectionScheme.ToLower().Equals("columnstyle")) {
                                settings.Ei("RowScanDepth", (("" + rowScanDepth)));
                            }
                            else {
                                throw new QueryWrapperException("Excel Exception", ("Unknown TypeDetectionScheme [" 
                                                + (detectionScheme + "]")));
                            }
                        }
                    }
                }
            }
            else {
                settings.Ei("RowScanDepth", "0");
            }
            string emptyTextMode = this.Connection.GetValueByName("EmptyTextMode");
            if ((StringUtil2.TU(emptyTextMode) == false)) {
                settings.Ei("EmptyTextMode", emptyTextMode);
            }
            // Recalculate defaults to "true" and IgnoreCalcError to "false", so both keys are
            // always present.
            string recalculate = this.Connection.GetValueByName("Recalculate");
            if ((StringUtil2.TU(recalculate) == false)) {
                settings.Ei("Recalculate", recalculate);
            }
            else {
                settings.Ei("Recalculate", "true");
            }
            string ignoreCalcError = this.Connection.GetValueByName("IgnoreCalcError");
            if ((StringUtil2.TU(ignoreCalcError) == false)) {
                settings.Ei("IgnoreCalcError", ignoreCalcError);
            }
            else {
                settings.Ei("IgnoreCalcError", "false");
            }
            string formulaExtension = this.Connection.GetValueByName("FormulaExtension");
            if ((StringUtil2.TU(formulaExtension) == false)) {
                settings.Ei("FormulaExtension", formulaExtension);
            }
            // The raw TypeDetectionScheme is copied as well, and when the RowScanDepth property is
            // set it is written again here, after the mapping above.
            string typeDetectionScheme = this.Connection.GetValueByName("TypeDetectionScheme");
            if ((StringUtil2.TU(typeDetectionScheme) == false)) {
                settings.Ei("TypeDetectionScheme", typeDetectionScheme);
            }
            string rowScanDepthValue = this.Connection.GetValueByName("RowScanDepth");
            if ((StringUtil2.TU(rowScanDepthValue) == false)) {
                settings.Ei("RowScanDepth", rowScanDepthValue);
            }
            // Header defaults to "false" and Orientation to "vertical"; either may be one value
            // for all columns or a comma list of "column=value" entries.
            string header = this.Connection.GetValueByName("Header");
            if ((StringUtil2.TU(header) == true)) {
                header = "false";
            }
            string orientation = this.Connection.GetValueByName("Orientation");
            if ((StringUtil2.TU(orientation) == true)) {
                orientation = "vertical";
            }
            KeyValueMap<string, string> headerMap = this.ParseKeyValues(header);
            KeyValueMap<string, string> orientationMap = this.ParseKeyValues(orientation);
            // Collects the distinct keys of both maps, header keys first, comparing them after
            // StringUtil2.TJ, so each column named in either property gets exactly one location.
            CellList<string> headerKeys = new CellList<string>();
            CellEnumerator cursor = headerMap.R();
            while (cursor.Zm()) {
                string key = ((string)(cursor.BZ()));
                headerKeys.Add(StringUtil2.TJ(key));
            }
            cursor = orientationMap.R();
            while (cursor.Zm()) {
                string key = ((string)(cursor.BZ()));
                if ((headerKeys.Contains(StringUtil2.TJ(key)) == false)) {
                    headerKeys.Add(StringUtil2.TJ(key));
                }
            }
            // Produces "key=Location&" for each key, including a trailing "&". With the defaults
            // both maps hold only DefaultKey; Header "false" makes pj false and orientation
            // "vertical", so the single pair ends in "=None&".
            XmlBuilder headerLocations = new XmlBuilder();
            for (int index = 0; (index < headerKeys.GB()); index++) {
                string columnKey = headerKeys.Gr(index);
                string location = this.ResolveHeaderLocation(columnKey, headerMap, orientationMap);
                headerLocations.Bn(StringUtil2.Tw(columnKey)).Bn("=");
                headerLocations.Bn(location);
                headerLocations.Bn("&");
            }
            settings.Ei("headerlocation", headerLocations.ToString());
            // The query-derived settings are added only when a query with a non-null e() is
            // present.
            if (((this.Query != null) 
                        && (this.Query.e() != null))) {
                string tableName = this.SqlTranslator.d(this.Query.e());
                Expr tableExpression = this.Query.e().CX();
                string catalog = tableExpression.j();
                string schema = tableExpression.q();
                // Any exception while reading indexes or building criteria is swallowed, which
                // simply leaves "criteria" unset; ordering and limit are still attempted.
                try {
                    IndexList indexes = new IndexList(gEv.F(this.Connection, catalog, schema, tableName));
                    string criteria = this.SqlTranslator.N(this.Query.e(), indexes, true);
                    if ((StringUtil2.TU(criteria) == false)) {
                        settings.Ei("criteria", criteria);
                    }
                }
                catch (System.Exception) {
                }
                string orderBy = this.SqlTranslator.N(this.Query.e(), true);
                if ((StringUtil2.TU(orderBy) == false)) {
                    settings.Ei("OrderBy", orderBy);
                }
                string limit = this.SqlTranslator.T(this.Query.e());
                if ((StringUtil2.TU(limit) == false)) {
                    settings.Ei("limit", limit);
                }
            }
            // With buffering on, a handle already stored on the connection under
            // "_excelFileHandle" is reused. Otherwise the host runs tRH through JC, and
            // FileHandleResult captures the returned handle. The handle is then stored on the
            // connection so later operations on it take the reuse path.
            if ((bufferChanges == true)) {
                string fileHandle = this.Connection.GetValueByName("_excelFileHandle");
                if ((StringUtil2.TU(fileHandle) == true)) {
                    FileHandleResult handleResult = new FileHandleResult();
                    ((PWE)(Host)).JC(new tRH(), settings, handleResult);
                    // FileHandleResult starts as "", so this also covers a call that returned no
                    // record at all.
                    if ((StringUtil2.TU(handleResult.FileHandle) == true)) {
                        throw ExceptionFactory.N("ExcelException", "The open operation failed.");
                    }
                    settings.Ei("handle", handleResult.FileHandle);
                    try {
                        this.Connection.SetValueByName("_excelFileHandle", handleResult.FileHandle);
                    }
                    catch (System.Exception ex) {
                        throw ExceptionFactory.N("ExcelException", "The open operation failed.", ex);
                    }
                }
                else {
                    settings.Ei("handle", fileHandle);
                }
            }
        }
        
        /// <summary>
        /// Acts only when the connection's ExcelFile value is a Stream. Under StreamLock it closes
        /// and removes any cached stream registered under the same hash-code key, then closes the
        /// source stream itself. Close errors are ignored so that the lock is always released in
        /// finally.
        /// </summary>
        protected internal void ReleaseStream() {
            object source = this.Connection.M("ExcelFile");
            if ((source is System.IO.Stream)) {
                string key = ("" + source.GetHashCode());
                bool lockTaken = false;
                try {
                    // The Monitor.Enter overload with lockTaken lets the finally block call Exit
                    // only if the lock was actually acquired.
                    System.Threading.Monitor.Enter(StreamLock, ref lockTaken);
                    if ((OpenStreams.ContainsKey(key) == true)) {
                        System.IO.Stream cached = ((System.IO.Stream)(OpenStreams.d(key)));
                        try {
                            cached.Close();
                        }
                        catch (System.Exception) {
                        }
                        OpenStreams.Remove(key);
                    }
                    try {
                        ((System.IO.Stream)(source)).Close();
                    }
                    catch (System.Exception) {
                    }
                }
                finally {
                    if (lockTaken == true) {
                        System.Threading.Monitor.Exit(StreamLock);
                    }
                }
            }
        }
        
        /// <summary>
        /// Looks up the column's own entry in each map, then the DefaultKey entry, then "". A
        /// header value is read with a default of true, and an empty orientation counts as
        /// vertical. The four results are Top (header, vertical), Left (header, other orientation),
        /// None (no header, vertical) and NoneVertical (no header, other orientation). For example,
        /// Header "a=false" with Orientation "horizontal" gives column "a" NoneVertical.
        /// </summary>
        private string ResolveHeaderLocation(string key, KeyValueMap<string, string> headers, KeyValueMap<string, string> orientations) {
            string hasHeader;
            if ((headers.ContainsKey(key) == true)) {
                hasHeader = headers.x(key);
            }
            else {
                if ((headers.ContainsKey(ExcelOperation.DefaultKey) == true)) {
                    hasHeader = headers.x(ExcelOperation.DefaultKey);
                }
                else {
                    hasHeader = "";
                }
            }
            string orientation;
            if ((orientations.ContainsKey(key) == true)) {
                orientation = orientations.x(key);
            }
            else {
                if ((orientations.ContainsKey(ExcelOperation.DefaultKey) == true)) {
                    orientation = orientations.x(ExcelOperation.DefaultKey);
                }
                else {
                    orientation = "";
                }
            }
            string location;
            if ((StringUtil2.pj(hasHeader, true) == true)) {
                if (((StringUtil2.TU(orientation) == true) 
                            || StringUtil2.pk(orientation, "vertical"))) {
                    location = "Top";
                }
                else {
                    location = "Left";
                }
            }
            else {
                if (((StringUtil2.TU(orientation) == true) 
                            || StringUtil2.pk(orientation, "vertical"))) {
                    location = "None";
                }
                else {
                    location = "NoneVertical";
                }
            }
            string result = location;
            return result;
        }
        
        /// <summary>
        /// Splits on ',' and then on '='. A lone value is stored under DefaultKey, a pair under the
        /// TJ form of its key, and entries with three or more parts are ignored. For example,
        /// "a=true,false" gives {TJ("a"): "true", DefaultKey: "false"}. Empty text or a null split
        /// result gives an empty map.
        /// </summary>
        private KeyValueMap<string, string> ParseKeyValues(string text) {
            KeyValueMap<string, string> values = new KeyValueMap<string, string>();
            if ((StringUtil2.TU(text) == true)) {
                return values;
            }
            string[] entries = StringUtil2.j(text, true, ',', true, true);
            if ((entries == null)) {
                return values;
            }
            for (int i = 0; (i < entries.Length); i++) {
                string[] parts = StringUtil2.j(entries[i], true, '=', true, true);
                if ((parts == null)) {
                    continue;
                }
                if ((parts.Length == 1)) {
                    values.Qr(ExcelOperation.DefaultKey, parts[0]);
                }
                if ((parts.Length == 2)) {
                    values.Qr(StringUtil2.TJ(parts[0]), parts[1]);
                }
            }
            return values;
        }
        
        /// <summary>
        /// The temporary path is cached on Host under "TemporaryExcelFile", so a second call
        /// returns it without downloading again. Otherwise it copies the settings into a fresh
        /// ConfigProvider, prepares them with gEv.R and RWJ.L, and streams the response into a new
        /// ".xlsx" file.
        /// </summary>
        private string DownloadToTempFile(ConfigProvider settings) {
            string tempFile = ((string)(RCK.O(Host, "TemporaryExcelFile")));
            if ((StringUtil2.TU(tempFile) == true)) {
                ConfigProvider downloadSettings = Host.BJ();
                StringUtil2.EW(settings, downloadSettings, false);
                gEv.R(downloadSettings, this.Connection);
                RWJ.L(Host, downloadSettings, this.Connection);
                REZ request = new REZ(Host, downloadSettings);
                tempFile = StringUtil2.V(StringUtil2.x(), (StringUtil2.s() + ".xlsx"));
                RBv output = null;
                RBC response = null;
                try {
                    output = new RBQ(tempFile, false);
                    request.b(output);
                    response = REW.w().N(request);
                    // Any failure in creating the output, sending the request or writing the
                    // response becomes an ExecuteOperationException whose message includes
                    // StringUtil2.mP of the cause.
                    response.Hmm(new REm(request.V(), request.M()));
                }
                catch (System.Exception ex) {
                    string errorCode = "ExecuteOperationException";
                    string message = "Downloading the excel file failed. Error: {0}";
                    object[] args = new object[1];
                    args[0] = StringUtil2.mP(ex);
                    throw ExceptionFactory.N(errorCode, message, args);
                }
                finally {
                    // The output is released even after a failure, with its own errors ignored so
                    // they cannot replace the original exception; response.kQ is not guarded the
                    // same way.
                    if ((output != null)) {
                        try {
                            output.kQ();
                        }
                        catch (System.Exception) {
                        }
                    }
                    if ((response != null)) {
                        response.kQ();
                    }
                }
                // The path is recorded on Host only after a successful download, so a failed
                // attempt leaves nothing for the cleanup in ExcelReadOperation.
                RCK.b(Host, "TemporaryExcelFile", tempFile);
            }
            return tempFile;
        }
    }
    
    /// <summary>
    /// Read operation: sets Host, builds the settings, releases any stream held under ExcelFile,
    /// then runs tPU through the host with those settings.
    /// </summary>
    internal class ExcelReadOperation : ExcelOperation, IPlaceInfo {
        
        public void SetPlace(CommandContext context) {
            try {
                this.Host = context;
                ConfigProvider settings = nlE.d();
                this.ApplyConnectionSettings(settings);
                this.ReleaseStream();
                ((PWE)(context)).oP(new tPU(), settings);
            }
            finally {
                // Runs even when the settings step or the host call throws, passing any temporary
                // download recorded on Host to StringUtil2.yV.
                string tempFile = ((string)(RCK.O(this.Host, "TemporaryExcelFile")));
                if ((StringUtil2.TU(tempFile) == false)) {
                    StringUtil2.yV(tempFile);
                }
            }
        }
        
        public string GetPlaceName() {
            string name = "";
            return name;
        }
    }
    
    /// <summary>
    /// Receives records from the host's open call; each record overwrites FileHandle with its
    /// "handle" field, and the value stays "" when no record arrives.
    /// </summary>
    internal sealed class FileHandleResult : IRecordHandler {
        
        public string FileHandle = "";
        
        public void HandleRecord(ConfigProvider record) {
            this.FileHandle = record.lD("handle");
        }
    }
    
    /// <summary>
    /// The three factories all return tRU from GetOutputC. They differ in A and B: this one returns
    /// tPB and HeaderReader, the horizontal one SqlQueryCommand and GetHeaderCommand, and the
    /// file-based one tPB and tRD.
    /// </summary>
    internal sealed class DefaultOperationFactory : IOutputProvider {
        
        public IPlaceInfo GetOutputA() {
            IPlaceInfo operation = new tPB();
            return operation;
        }
        
        public IPlaceInfo GetOutputB() {
            IPlaceInfo operation = new HeaderReader();
            return operation;
        }
        
        public IPlaceInfo GetOutputC() {
            IPlaceInfo operation = new tRU();
            return operation;
        }
    }
    
    internal sealed class HorizontalOperationFactory : IOutputProvider {
        
        public IPlaceInfo GetOutputA() {
            IPlaceInfo operation = new SqlQueryCommand();
            return operation;
        }
        
        public IPlaceInfo GetOutputB() {
            IPlaceInfo operation = new GetHeaderCommand();
            return operation;
        }
        
        public IPlaceInfo GetOutputC() {
            IPlaceInfo operation = new tRU();
            return operation;
        }
    }
    
    /// <summary>
    /// Receives records from the reopen call; each record overwrites succeeded with whether its
    /// "success" field matches "TRUE" under StringUtil2.pk.
    /// </summary>
    internal sealed class SuccessResult : IRecordHandler {
        
        private bool succeeded = false;
        
        public void HandleRecord(ConfigProvider record) {
            string success = record.lD("success");
            this.succeeded = StringUtil2.pk("TRUE", success);
        }
    }
    
    internal sealed class FileBasedOperationFactory : IOutputProvider {
        
        public IPlaceInfo GetOutputA() {
            IPlaceInfo operation = new tPB();
            return operation;
        }
        
        public IPlaceInfo GetOutputB() {
            IPlaceInfo operation = new tRD();
            return operation;
        }
        
        public IPlaceInfo GetOutputC() {
            IPlaceInfo operation = new tRU();
            return operation;
        }
    }
    
    internal sealed class OperationFactorySelector {
        
        private readonly IBaseContext context;
        
        private readonly NativeCommand query;
        
        public OperationFactorySelector(IBaseContext context, NativeCommand query) {
            this.context = context;
            this.query = query;
        }
        
        /// <summary>
        /// Checks in priority order: no ExcelFile and no URI gives the file-based factory. An
        /// Orientation of "Horizontal", or any comma in Orientation or Header, gives the horizontal
        /// factory, so a per-column list such as "a=vertical,b=vertical" still picks it. A query
        /// column that is a function call or ends in "!RTF" also gives the horizontal factory;
        /// anything else gets the default.
        /// </summary>
        public IOutputProvider SelectFactory() {
            string excelFile = this.context.GetValueByName("ExcelFile");
            string uri = this.context.GetValueByName("URI");
            if (((StringUtil2.TU(excelFile) == true) 
                        && (StringUtil2.TU(uri) == true))) {
                return new FileBasedOperationFactory();
            }
            string orientation = this.context.GetValueByName("Orientation");
            if (((StringUtil2.pk("Horizontal", orientation) == true) 
                        || ((orientation != null) 
                        && (orientation.IndexOf(",") != -1)))) {
                return new HorizontalOperationFactory();
            }
            string header = this.context.GetValueByName("Header");
            if (((header != null) 
                        && (header.IndexOf(",") != -1))) {
                return new HorizontalOperationFactory();
            }
            if ((this.query != null)) {
                ExpressionList<ColumnExpression> columns = this.query.e().Cv();
                if ((OperationFactorySelector.RtfSheetChecker.ContainsRtfSheet(columns) == true)) {
                    return new HorizontalOperationFactory();
                }
            }
            return new DefaultOperationFactory();
        }
        
        internal static class RtfSheetChecker {
            
            private static string RtfSuffix = "!RTF";
            
            /// <summary>
            /// Returns true at the first column that is a FunctionCall, which is how
            /// QueryTableParser marks "sheet!RTF" tokens, or whose name ends with "!RTF" by
            /// case-sensitive comparison. The cursor is disposed in finally even on an early
            /// return.
            /// </summary>
            public static bool ContainsRtfSheet(ExpressionList<ColumnExpression> columns) {
                bool found = false;
                ExpressionCursor<ColumnExpression> cursor = columns.q();
                try {
                    while (cursor.MoveNext()) {
                        ColumnExpression column = cursor.Current;
                        if ((column is FunctionCall)) {
                            return true;
                        }
                        string name = column.s();
                        if ((name.EndsWith(OperationFactorySelector.RtfSheetChecker.RtfSuffix) == true)) {
                            return true;
                        }
                    }
                }
                finally {
                    if ((cursor != null)) {
                        ((System.IDisposable)(cursor)).Dispose();
                    }
                }
                return found;
            }
        }
    }
    
    /// <summary>
    /// Creates a worksheet, then, unless AutoReopenFile is false (it defaults to true), reopens the
    /// file through tPU with the full settings so later reads see the new sheet.
    /// </summary>
    internal class CreateSheetOperation : ExcelOperation, IPlaceInfo {
        
        public string GetPlaceName() {
            string name = "";
            return name;
        }
        
        public void SetPlace(CommandContext context) {
            this.Host = context;
            ConfigProvider settings = nlE.d();
            this.ApplyConnectionSettings(settings);
            // With no parsed statement from Query.V(), the command is run through tPv using the
            // host's own settings from context.Br().
            if ((this.Query.V() == null)) {
                this.CreateFromCommand(context);
            }
            else {
                this.CreateSheet(settings, this.Query.V());
            }
            bool reopen = this.Connection.vG("AutoReopenFile", true);
            if ((reopen == true)) {
                ((PWE)(context)).JC(new tPU(), settings, new SuccessResult());
            }
        }
        
        private void CreateFromCommand(CommandContext context) {
            ((PWE)(context)).oP(new tPv(), context.Br());
        }
        
        /// <summary>
        /// Requires a sheet name that passes the StringUtil2.TU check, and fails if the sheet
        /// exists unless statement.L() is true, in which case it returns quietly and SetPlace still
        /// reopens the file. The column names and formats are built in parallel, with a comma added
        /// to both before each column once names.L() is nonzero. Columns id INTEGER, created DATE
        /// and note VARCHAR give "id,created,note" and "#.######,m/d/yyyy h:mm,@".
        /// </summary>
        private void CreateSheet(ConfigProvider settings, nIO statement) {
            ConfigProvider sheetSettings = nlE.d();
            string sheet = statement.R();
            if ((StringUtil2.TU(sheet) == true)) {
                throw ExceptionFactory.N("CreateWorksheetException", "Sheet is invalid: {0}", sheet);
            }
            if ((ExcelOperation.TableExists(this.Connection, sheet) == true)) {
                if ((statement.L() == true)) {
                    return;
                }
                throw ExceptionFactory.N("CreateWorksheetException", "The \"{0}\" sheet already exists.", sheet);
            }
            sheetSettings.Ei("file", settings.lD("file"));
            sheetSettings.Ei("sheet", sheet);
            XmlBuilder names = new XmlBuilder();
            XmlBuilder formats = new XmlBuilder();
            ExpressionCursor<ColumnDefinition> columns = statement.x().q();
            try {
                while (columns.MoveNext()) {
                    ColumnDefinition column = columns.Current;
                    if ((names.L() != 0)) {
                        names.Bn(",");
                        formats.Bn(",");
                    }
                    names.Bn(column.r);
                    formats.Bn(this.GetColumnFormat(column.C));
                }
            }
            finally {
                if ((columns != null)) {
                    ((System.IDisposable)(columns)).Dispose();
                }
            }
            sheetSettings.Ei("columnnames", names.ToString());
            sheetSettings.Ei("columnformats", formats.ToString());
            // Sent with overwrite "true" and only the file, sheet and column settings, not the
            // full connection settings.
            sheetSettings.Ei("overwrite", "true");
            ((PWE)(this.Host)).oP(new tPv(), sheetSettings);
        }
        
        /// <summary>
        /// Numeric types get "#.######", date and time types get "m/d/yyyy h:mm", and any other
        /// type falls through to "@".
        /// </summary>
        private string GetColumnFormat(string dataType) {
            if ((((((StringUtil2.pk(dataType, "INTEGER") 
                            || StringUtil2.pk(dataType, "SMALLINT")) 
                            || StringUtil2.pk(dataType, "BIGINT")) 
                            || StringUtil2.pk(dataType, "BIT")) 
                            || StringUtil2.pk(dataType, "DECIMAL")) 
                            || StringUtil2.pk(dataType, "DOUBLE")) 
                            || StringUtil2.pk(dataType, "FLOAT")) {
                return "#.######";
            }
            if (((StringUtil2.pk(dataType, "TIMESTAMP") 
                        || StringUtil2.pk(dataType, "DATE")) 
                        || StringUtil2.pk(dataType, "TIME"))) {
                return "m/d/yyyy h:mm";
            }
            return "@";
        }
    }
    
    /// <summary>
    /// Drops a worksheet: the sheet must pass the StringUtil2.TU check and already exist, checked
    /// on the connection taken straight from context. It then runs tPQ with just the file, sheet
    /// and overwrite flag, and reopens the file unless AutoReopenFile is false.
    /// </summary>
    internal class DropSheetOperation : ExcelOperation, IPlaceInfo {
        
        public string GetPlaceName() {
            string name = "";
            return name;
        }
        
        public void SetPlace(CommandContext context) {
            NativeCommand command = ((NativeCommand)(context.lk("query")));
            gmt connection = ((gmt)(context.lk("connection")));
            nIR statement = command.K();
            this.Host = context;
            ConfigProvider settings = nlE.d();
            this.ApplyConnectionSettings(settings);
            string sheet = statement.R();
            if ((StringUtil2.TU(sheet) == true)) {
                throw ExceptionFactory.N("DropWorksheetException", "Sheet is invalid: {0}", sheet);
            }
            if ((ExcelOperation.TableExists(connection, sheet) == false)) {
                throw ExceptionFactory.N("DropWorksheetException", "The \"{0}\" sheet does not exist", sheet);
            }
            ConfigProvider dropSettings = nlE.d();
            dropSettings.Ei("file", settings.lD("file"));
            dropSettings.Ei("sheet", sheet);
            dropSettings.Ei("overwrite", "true");
            ((PWE)(context)).oP(new tPQ(), dropSettings);
            bool reopen = this.Connection.vG("AutoReopenFile", true);
            if ((reopen == true)) {
                ((PWE)(context)).JC(new tPU(), settings, new SuccessResult());
            }
        }
    }
    
    internal class QueryTableParser : MetadataReader {
        
        /// <summary>
        /// Peeks a token with reader.q(); for a token with G of 0 whose text contains "!", it calls
        /// reader.K() and splits at the first "!". Only a suffix matching "RTF" under
        /// StringUtil2.pk returns a FunctionCall named by the suffix, with the sheet as a column
        /// argument. A "!" token with another suffix returns null after reader.K() has already been
        /// called, and every other token returns null.
        /// </summary>
        public override SqlExpression ParseQuery(nmP reader) {
            nmn token = reader.q();
            if ((((int)(token.G) == 0) 
                        && token.fby.Contains("!"))) {
                reader.K();
                string text = token.fby;
                int separator = text.IndexOf('!');
                string sheet = PathUtil.N(text, 0, separator);
                string functionName = PathUtil.K(text, (separator + 1));
                if ((StringUtil2.pk(functionName, "RTF") == true)) {
                    ExpressionList<SqlExpression> arguments = new ExpressionList<SqlExpression>();
                    arguments.Add(new ColumnReference(sheet));
                    SqlExpression call = new FunctionCall(functionName, sheet, arguments);
                    return call;
                }
            }
            return null;
        }
    }
}
