/*
 * Shapes worksheet reads and writes for a connector. Initialize copies the context's connection,
 * query and request settings into the fields, and TryLoadQuery then resolves the table schema,
 * sheet, defined range, header and paging state that later calls read. Writes turn query values
 * into RowBlock and CellValue lists through BuildRowBlock and serialize them as nested JSON value
 * arrays, with RangeTracker deriving the rectangle the rows cover. Reads prepare the shared
 * RequestNode and map each returned row's positional cells to named columns in FillRowRequest.
 * Drive paths, SharePoint URLs, retry rules and cached external-tenant OAuth tokens, optionally
 * with a signed JWT client assertion, are resolved alongside, so Initialize must run before
 * members that touch Connection, RequestNode or Query.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace ExcelOnline.Settings
{
    /// <summary>
    /// State is kept in protected internal fields that callers in the assembly read and set
    /// directly, and most of it is filled by Initialize and TryLoadQuery rather than by a
    /// constructor, so a fresh instance holds only the defaults below.
    /// </summary>
    class WorkbookReader
    {
        protected internal DataProvider2 Connection = null;
        protected internal DataTable TableSchema = null;
        /// <summary>
        /// FindIdColumnIndex scans these keys for Update and Delete statements, looking for one
        /// equal to "id" after lowercasing.
        /// </summary>
        protected internal ColumnNameGenerator ColumnIdMap = new ColumnNameGenerator();
        /// <summary>
        /// Null means no explicit range. ParseTableName sets it from a "#" or "!" suffix and
        /// ApplyDefinedRange from a defined table; ValidateRowId and BuildRowBlock then offset row
        /// and column numbers by it.
        /// </summary>
        protected internal RangeAddress UsedRange = null;
        protected internal string SheetId = "";
        protected internal string WorkbookId = null;
        /// <summary>
        /// BuildValuesPayload overwrites this with the A1 address of the row it wrote, or with ""
        /// when that address is empty.
        /// </summary>
        protected internal string SkipToken = "";
        /// <summary>
        /// Set from the lowercase "header" request setting in TryLoadQuery; FillRowRequest and
        /// AppendRangeAddress branch on this field, while BuildRowBlock and ValidateRowId call
        /// HasHeaderRow instead.
        /// </summary>
        protected internal bool HasHeader = false;
        protected internal bool AllowFormula = true;
        protected internal RowData RequestNode;
        protected internal ConnectorContext Context;
        protected internal ExpressionWrapper Query;
        protected internal SchemaInfo Sheet;
        protected internal WhereClauseTranslator SqlBuilder;
        /// <summary>
        /// TryLoadQuery replaces the default with the Id column's OTHER:HEADERINDEX value, passing
        /// 0 as the fallback; BuildRowBlock uses HeaderRowIndex + 1 as the default target row, so
        /// with the default of 1 a new row lands on row 2.
        /// </summary>
        protected internal int HeaderRowIndex = 1;
        /// <summary>
        /// A PageSize of -1 from the connection is turned back into 1000 in TryLoadQuery.
        /// </summary>
        protected internal int PageSize = 1000;
        /// <summary>
        /// Becomes true when the table name carries a parsable range suffix or the sheet is flagged
        /// as user defined; FillRowRequest uses it to pick how Id is numbered.
        /// </summary>
        protected internal bool HasDefinedRange = false;
        protected internal string TableName;
        protected internal int RowOffset;
        protected internal int MaxRows;
        protected internal string Label;
        protected internal string TypeDetectionScheme;
        protected internal string ValueRenderOption;
        protected internal bool ShowSharedDocuments;
        protected internal bool ShowExternalSharedDocuments;
        /// <summary>
        /// Holds TryLoadQuery's result: false when there is no query to prepare.
        /// </summary>
        protected internal bool IsQueryPrepared = false;
        /// <summary>
        /// True when the request names a Drive, SharepointURL or User, or when a client-credential
        /// grant is configured.
        /// </summary>
        protected internal bool HasDriveTarget = false;
        protected internal bool IsClientCredentials = false;
        /// <summary>
        /// Lowercased source name of the query, or "" when there is no query or it has no source.
        /// </summary>
        protected internal string LowerSourceName;


        /// <summary>
        /// These path lists and the retry codes are handed to ValueHelper.o in Initialize together
        /// with "EQUALS" and "json", once per Initialize call.
        /// </summary>
        private static string[] ErrorMessagePaths = new string[] { "/json/error/message", "/json/error/status" };
        private static string[] ErrorCodePaths = new string[] { "/json/error/code" };
        private static string[] RetryCodePaths = new string[] { "/json/error/code" };
        private static string[] RetryCodes = new string[] { "429" };
        /// <summary>
        /// Recorded by TryLoadQuery and read by FindIdColumnIndex for Update and Delete.
        /// </summary>
        private StatementKind statementKind;


        /// <summary>
        /// Despite the name, the value returned is the used range's last row number, fetched by a
        /// separate GET to the sheet's usedRange/address and falling back to 100 when that row is
        /// not positive.
        /// </summary>
        protected internal int ReadUsedColumnCount(ConnectorContext context, RowData source, string baseUrl, string sheetPath) {
            RowData request = context.aY();
            ValueHelper.id(source, request, false);
            request.FT("pushprefix", "excel");
            request.FT("url", baseUrl + sheetPath + "/usedRange/address");
            request.Kc("repeatelementxpath", "/json", 0);
            request.FT("requestType", "GET");
            // Adds the external tenant token for the current sheet so the call works on workbooks
            // of other tenants.
            this.SetExternalToken(request, this.Sheet);
            // Only the first response row is read; its "excel:value" holds the sheet-qualified
            // address.
            RowData[] responses = context.Dv(new ODataRequestHandler(), request);
            string address = responses[0].lB("excel:value");
            // Element 1 of the ValueHelper.mm result on "!" is parsed as the range, so an address
            // such as "Sheet1!A1:D40" yields the end row 40.
            string range = ValueHelper.mm(address, "!")[1];
            int count = 100;
            RangeAddress used = new RangeAddress(range);
            if (used.GetEndRow() > 0) {
                count = used.GetEndRow();
            }
            return count;
        }

        /// <summary>
        /// Lists the five metadata source names; TryLoadQuery skips per-sheet setup when the
        /// lowercased query source matches one of them. A new generator is built on every call.
        /// </summary>
        protected internal static ColumnNameGenerator BuildSourceKeys() {
            ColumnNameGenerator keys = new ColumnNameGenerator();
            keys.o("workbooks", true);
            keys.o("shareddocuments", true);
            keys.o("worksheets", true);
            keys.o("drives", true);
            keys.o("sharepointsites", true);
            return keys;
        }

        /// <summary>
        /// Maps the ValueRenderOption setting to the element name ConfigureRequest puts in its
        /// repeat path. For example "FormattedValue" gives "text" and "Formula" gives "formulas";
        /// unset or unrecognised input, like "UnformattedValue", gives "values".
        /// </summary>
        protected internal static string ResolveValueRender(string option) {
            if (ValueHelper.Iv(option, "formattedvalue"))
            {
                return "text";
            }
            if (ValueHelper.Iv(option, "unformattedvalue"))
            {
                return "values";
            }
            if (ValueHelper.Iv(option, "formula"))
            {
                return "formulas";
            }
            return "values";
        }

        /// <summary>
        /// Read from the request node's "Header" value on every call, with true passed to
        /// ValueHelper.IP as the fallback.
        /// </summary>
        protected internal bool HasHeaderRow() {
            return ValueHelper.IP(RequestNode.lB("Header"), true);
        }

        /// <summary>
        /// Any setting other than the two recognised values, including an unset one, throws.
        /// FormatJsonValue calls this for every non-empty cell, so a bad setting fails the whole
        /// payload rather than one cell.
        /// </summary>
        protected internal string GetValueInputOption() {
            string option = RequestNode.lB("ValueInputOption");
            if (ValueHelper.Iv(option, "UserEntered"))
            {
                return "USER_ENTERED";
            }
            if (ValueHelper.Iv(option, "Raw"))
            {
                return "RAW";
            }
            throw ErrorMessages.CreateError("500", "Invalid [{0}] property value", new object[] { "ValueInputOption" });
        }

        /// <summary>
        /// Order matters: RequestNode and the connection-derived options must be in place before
        /// TryLoadQuery, which reads the "header" request value and the PageSize connection value.
        /// </summary>
        protected internal void Initialize(ConnectorContext context) {
            this.Context = context;
            this.Connection = (DataProvider2) context.lv("connection");
            this.Query = (ExpressionWrapper) context.lv("query");
            // A query without a source leaves LowerSourceName as "", the same as having no query.
            if (this.Query != null && this.Query.k() != null)
            {
                this.LowerSourceName = this.Query.k().u().ToLower();
            }
            else 
            {
                this.LowerSourceName = "";
            }
            this.RequestNode = this.Context.aY();
            ValueHelper.id(this.Context.Ue(), this.RequestNode, false);
            // Error, code and retry settings are applied to the request node before
            // SheetsRequestBuilder configures it.
            ValueHelper.o(this.RequestNode, ErrorMessagePaths, ErrorCodePaths, RetryCodePaths, RetryCodes, "EQUALS", null, null, "json");
            SheetsRequestBuilder.ConfigureRequest(this.Context, this.RequestNode);
            this.TypeDetectionScheme = this.RequestNode.lB("TypeDetectionScheme");
            this.AllowFormula = ValueHelper.IP(this.RequestNode.lB("AllowFormula"), true);
            this.ValueRenderOption = this.Connection.DQ("ValueRenderOption");
            // Shared documents are shown only when the option is on and neither a CLIENT OAuth
            // grant nor an azureServicePrincipal BYOB grant is configured; external shared
            // documents additionally need ShowSharedDocuments.
            this.ShowSharedDocuments = this.Connection.NY("ShowSharedDocuments", false) && !ValueHelper.Iv(this.Connection.DQ("oauthgranttype"), "CLIENT") && !ValueHelper.Iv(this.Connection.DQ("BYOBGrantType"), "azureServicePrincipal");
            this.ShowExternalSharedDocuments = this.ShowSharedDocuments && this.Connection.NY("ShowExternalSharedDocuments", false);
            this.IsQueryPrepared = this.TryLoadQuery();
            this.IsClientCredentials = ValueHelper.Iv(this.Connection.DQ("oauthgranttype"), "CLIENT") || ValueHelper.Iv(this.Connection.DQ("BYOBGrantType"), "azureServicePrincipal");
            // Any one of the Drive, SharepointURL or User settings, or a client-credential grant,
            // is enough to mark a drive target.
            this.HasDriveTarget = !ValueHelper.kV(this.RequestNode.lB("Drive")) || !ValueHelper.kV(this.RequestNode.lB("SharepointURL")) || !ValueHelper.kV(this.RequestNode.lB("User")) || this.IsClientCredentials;
        }

        /// <summary>
        /// Returns false without touching any state when there is no query or Query.X() holds. Only
        /// Update, Delete, Select and Insert pass; any other statement kind throws before the
        /// schema is resolved.
        /// </summary>
        protected internal bool TryLoadQuery() {
            if (this.Query == null || this.Query.X())
            {
                return false;
            }

            this.statementKind = this.Query.E();
            if (this.statementKind != StatementKind.Update && this.statementKind != StatementKind.Delete && this.statementKind != StatementKind.Select && this.statementKind != StatementKind.Insert)
            {
                throw ErrorMessages.CreateError("Invalid Statement", "'{0}' statement is not supported.", new object[0]);
            }

            this.TableSchema = QueryRewriter.R(this.Context, this.Query.k().hZ().L(), this.Query.k().hZ().V(), this.Query.k().u());
            // Metadata sources from BuildSourceKeys skip sheet lookup, so TableName, Sheet,
            // SheetId, WorkbookId and PageSize keep whatever values they already had.
            if (!WorkbookReader.BuildSourceKeys().ContainsKey(this.Query.k().u().ToLower()))
            {
                // The range suffix is split off first so the sheet lookup uses the bare table
                // name.
                this.ParseTableName(this.Query.k().u());
                this.Sheet = QueryRewriter.E(this.Context, this.TableName, true);
                // Runs after ParseTableName on purpose: a user-defined table that carries its own
                // range throws when a "#" or "!" suffix has already set UsedRange.
                this.ApplyDefinedRange(this.Sheet);
                this.SheetId = this.Sheet.pU("other:SheetId");
                this.WorkbookId = this.Sheet.pU("other:WorkbookId");
                this.HasHeader = ValueHelper.IP(this.RequestNode.lB("header"), true);
                // The header row index is stored as a property of the Id column in the schema,
                // with 0 passed as the fallback.
                this.HeaderRowIndex = ValueHelper.IN(QueryRewriter.Du("Id", this.TableSchema).pU("OTHER:HEADERINDEX"), 0);
                this.PageSize = ValueHelper.IN(this.Connection.DQ("PageSize"), 1000);
                if (this.PageSize == -1)
                {
                    this.PageSize = 1000;
                }
            }

            // The translator is set up for every prepared query, metadata sources included, and
            // gets both the parsed table name and the raw source name through ValueHelper.Ig.
            this.SqlBuilder = new WhereClauseTranslator();
            this.SqlBuilder.SetSiteId(ValueHelper.Ig(this.TableName, this.Query.k().u()));
            this.SqlBuilder.SetMetadataProvider(this.TableSchema);
            this.SqlBuilder.SetResource(this.Query.k());
            this.SqlBuilder.SetOperator(this.statementKind);
            // The supportenhancedsql connection option, with true as its fallback, is passed as
            // the translator's allow-unsupported flag.
            this.SqlBuilder.SetAllowUnsupported(this.Connection.NY("supportenhancedsql", true));
            return true;
        }

        /// <summary>
        /// Picks the drive segment appended to SheetsRequestBuilder.BaseUrl in this order of
        /// precedence: the user setting, the driveId argument, the sheet's DriveId, the drive
        /// setting, a client-credential grant, and finally "me/drive". For example a user setting
        /// "u1" gives BaseUrl + "users/u1/drive" even when driveId is given.
        /// </summary>
        public static string BuildDrivePath(string driveId, DataProvider2 settings, SchemaInfo sheet) {
            string path = SheetsRequestBuilder.BaseUrl;
            string user = settings.DQ("user");
            string drive = settings.DQ("drive");
            if (!ValueHelper.kV(user))
            {
                path = path + "users/" + user + "/drive";
            }
            else if (!ValueHelper.kV(driveId))
            {
                path = path + "drives/" + driveId;
            }
            else if (sheet != null && !ValueHelper.kV(sheet.pU("DriveId")))
            {
                path = path + "drives/" + sheet.pU("DriveId");
            }
            else if (!ValueHelper.kV(drive))
            {
                path = path + "drives/" + drive;
            }
            else if (ValueHelper.Iv(settings.DQ("oauthgranttype"), "CLIENT") || ValueHelper.Iv(settings.DQ("BYOBGrantType"), "azureServicePrincipal"))
            {
                string clientId = settings.DQ("oauthclientid");
                path += ValueHelper.kV(clientId) ? "drive" : settings.DQ("OAuthClientId") + "/drive";
            }
            else 
            {
                path += "me/drive";
            }
            return path;
        }

        protected internal string GetDrivePath(string driveId) {
            return WorkbookReader.BuildDrivePath(driveId, this.Connection, this.Sheet);
        }

        /// <summary>
        /// Returns two or three parts: the scheme prefix, the value of uri.n(), and the path from
        /// uri.X() when it passes the kV check and is not just "/". A path ending in "/" goes
        /// through NameUtil.o before it is added. Construction failures and any scheme other than
        /// http or https throw ConnectorException tagged "SharepointURL".
        /// </summary>
        public static ItemList<string> ParseSharePointUrl(string url) {
            ItemList<string> parts = new ItemList<string>();
            SharepointUri uri = null;
            try {
                uri = new SharepointUri(url);
            }
            catch (Exception ex) {
                throw new ConnectorException("SharepointURL", "Error parsing SharePoint URL: " + ValueHelper.Wg(ex));
            }

            if (uri == null)
            {
                throw new ConnectorException("SharepointURL", "Error parsing SharePoint URL.");
            }

            if (ValueHelper.Iv(uri.V(), "https"))
            {
                parts.Add("https://");
            }
            else if (ValueHelper.Iv(uri.V(), "http"))
            {
                parts.Add("http://");
            }
            else 
            {
                throw new ConnectorException("SharepointURL", "Error parsing SharePoint URL: invalid protocol prefix detected at beginning of SharePointURL property. Please specify 'http://' or 'https://'.");
            }

            parts.Add(uri.n());
            if (!ValueHelper.kV(uri.X()) && !ValueHelper.Iv(uri.X(), "/"))
            {
                string sitePath = uri.X();
                if (sitePath.EndsWith("/"))
                {
                    sitePath = NameUtil.o(sitePath, 0, sitePath.Length - 1);
                }

                parts.Add(sitePath);
            }

            return parts;
        }

        /// <summary>
        /// A sheet flagged other:IsUserDefine always sets HasDefinedRange, even without a stored
        /// range; a stored range becomes UsedRange only when no range came from the table name.
        /// </summary>
        protected internal void ApplyDefinedRange(SchemaInfo sheet) {
            if (ValueHelper.IP(sheet.pU("other:IsUserDefine"), false))
            {
                this.HasDefinedRange = true;
                if (!ValueHelper.kV(sheet.pU("other:Range")))
                {
                    if (this.UsedRange != null)
                    {
                        throw ErrorMessages.CreateError("500", "Range is not supported for defined tables with range. To use this range you should add another define table with proper range or add a new define table without range", new object[0]);
                    }

                    this.UsedRange = new RangeAddress(sheet.pU("other:Range"));
                }
            }

        }

        /// <summary>
        /// Keys are lowercased, so "Amount" and "amount" collide. When the key is already held, the
        /// value stored under it plus one is appended and stored back, so with 0 held a second
        /// "Amount" becomes "Amount1". The resulting name is then stored with 0 so it counts as
        /// taken too.
        /// </summary>
        protected internal string MakeUniqueName(string name, ColumnNameGenerator names, bool sanitize) {
            if (sanitize)
            {
                name = ValueHelper.gk(name);
            }

            string key = name.ToLower();
            if (names.ContainsKey(key))
            {
                int count = (int) names.t(key) + 1;
                name = name + count;
                names.o(key, count);
            }

            names.o(name.ToLower(), 0);
            return name;
        }

        protected internal void SetTableNameFromQuery() {
            this.ParseTableName(this.RequestNode.lB("TableName"));
        }

        /// <summary>
        /// "#" wins over "!" when both appear, and only the last occurrence splits. For
        /// "Sheet1!A1:C10" the text after the separator becomes UsedRange A1:C10, the text before
        /// it becomes TableName "Sheet1", and HasDefinedRange turns true. A name without either
        /// separator is stored unchanged.
        /// </summary>
        protected internal void ParseTableName(string name) {
            this.TableName = name;
            string separator;
            if (name.Contains("#"))
            {
                separator = "#";
            }
            else if (name.Contains("!"))
            {
                separator = "!";
            }
            else 
            {
                return;
            }

            // When the range text fails to parse, the exception fires before TableName is cut, so
            // the full name including the suffix is kept, UsedRange is cleared and HasDefinedRange
            // keeps its earlier value.
            try {
                string range = NameUtil.o(this.TableName, this.TableName.LastIndexOf(separator) + 1, this.TableName.Length);
                this.UsedRange = new RangeAddress(range);
                this.TableName = NameUtil.o(this.TableName, 0, this.TableName.LastIndexOf(separator));
                this.HasDefinedRange = true;
            }
            catch (Exception) {
                this.UsedRange = null;
            }
        }

        /// <summary>
        /// Builds the body {"values":[[...]]} for one row from the pending update values. SkipToken
        /// is refreshed only when the block has a non-negative row index and at least one cell;
        /// otherwise it keeps its previous value.
        /// </summary>
        protected internal string BuildValuesPayload(int rowId) {
            WorkbookReader.RowBlock block = this.GetRowBlock(rowId);
            TextWriter payload = new TextWriter();
            TextWriter row = this.BuildRowJson(block);
            if (block.GetRowIndex() >= 0 && block.GetMinRow() >= 0)
            {
                // A one-row map makes RangeTracker's start and end row equal, so the address
                // covers only that row's column span.
                SortedMap<int, WorkbookReader.RowBlock> rows = new SortedRowMap<int, WorkbookReader.RowBlock>();
                rows.vp(block.GetRowIndex(), block);
                WorkbookReader.RangeTracker tracker = new WorkbookReader.RangeTracker(rows);
                string address = tracker.GetRange().ToExcelRangeFormula();
                this.SkipToken = !ValueHelper.kV(address) ? address : "";
            }

            payload.Us("{");
            payload.Us(ValueHelper.Iz("values", true)).Us(":");
            payload.Us("[").Us(row.ToString()).Us("]");
            payload.Us("}");
            return payload.ToString();
        }

        /// <summary>
        /// Commas go before every cell after the first, and the surrounding brackets are added once
        /// the loop ends, so the length check inside the loop only sees cell text.
        /// </summary>
        private TextWriter BuildRowJson(WorkbookReader.RowBlock block) {
            TextWriter json = new TextWriter();
            CellList<WorkbookReader.CellValue> cells = block.GetCells();
            for (int i = 0; i < cells.n(); i++)
            {
                json.Us(json.A() > 0 ? "," : "");
                json.Us(this.FormatCell(cells.n(i)));
            }

            json.Fs(0, "[").Us("]");
            return json;
        }

        /// <summary>
        /// Writes one null per column in the inclusive span; for example columns 2 to 4 give
        /// [null,null,null]. BuildRangeValues uses it for rows missing from the tracker.
        /// </summary>
        private TextWriter BuildEmptyRowJson(int firstColumn, int lastColumn) {
            TextWriter json = new TextWriter();
            for (int i = firstColumn; i <= lastColumn; i++)
            {
                json.Us(i == firstColumn ? "" : ",").Us("null");
            }

            json.Fs(0, "[").Us("]");
            return json;
        }

        private string FormatCell(WorkbookReader.CellValue cell) {
            return this.FormatJsonValue(cell.Column.m(), cell.Value);
        }

        /// <summary>
        /// Null becomes the JSON literal null and "" an empty JSON string. Under USER_ENTERED every
        /// other value is passed through ValueHelper.Iz whatever its column type. Under RAW the
        /// listed type codes are written bare, type 3 becomes true or false, and everything else
        /// goes through ValueHelper.Iz.
        /// </summary>
        private string FormatJsonValue(int dataType, string value) {
            if (value == null)
            {
                return "null";
            }
            if (value.Equals(""))
            {
                return "\"\"";
            }
            if (this.GetValueInputOption().Equals("USER_ENTERED"))
            {
                return ValueHelper.Iz(value, true);
            }
            if (dataType == 12 || dataType == 11 || dataType == 7 || dataType == 8 || dataType == 15 || dataType == 10 || dataType == 2)
            {
                return value;
            }
            if (dataType == 3)
            {
                return ValueHelper.IP(value, false) ? "true" : "false";
            }
            return ValueHelper.Iz(value, true);
        }

        /// <summary>
        /// Returns -1 when no "id" column is found. Update and Delete look in ColumnIdMap through
        /// the stored statementKind, while Insert checks Query.E() directly and reads the value
        /// given for the "id" column, swallowing a failed read and moving on to the next entry.
        /// </summary>
        protected internal int FindIdColumnIndex() {
            if (this.statementKind == StatementKind.Delete || this.statementKind == StatementKind.Update)
            {
                FieldIterator keys = this.ColumnIdMap.L();
                while (keys.aU())
                {
                    string key = (string) keys.al();
                    if (key.ToLower().Equals("id"))
                    {
                        return ValueHelper.kc((string) this.ColumnIdMap.t(key));
                    }
                }
            }
            else if (this.Query.E() == StatementKind.Insert)
            {
                ColumnCollection<ColumnEntry> columns = this.Query.S().wT();
                using (ColumnEnumerator<ColumnEntry> entries = columns.H())
                {
                    while (entries.MoveNext())
                    {
                        ColumnEntry entry = entries.Current;
                        if (entry.n().ToLower().Equals("id"))
                        {
                            try {
                                return entry.X().u(-1);
                            }
                            catch (Exception) {
                            }
                        }
                    }
                }
            }

            return -1;
        }

        protected internal WorkbookReader.RowBlock GetRowBlock(int rowId) {
            return this.BuildRowBlock(null, null, rowId);
        }

        /// <summary>
        /// Called with headers and row for row-driven updates, or with both null to build one block
        /// from the translator's pending update values.
        /// </summary>
        protected internal WorkbookReader.RowBlock BuildRowBlock(HeaderSet headers, global::RowData row, int rowIndex) {
            bool hasValues = false;
            CellList<WorkbookReader.CellValue> cells = new CellList<WorkbookReader.CellValue>();
            // An "Id" value in the row overrides rowIndex only when headers and row are both
            // given; a value that fails to convert becomes -1.
            int rowId = row != null && headers != null && row.cI("Id") > -1 ? ValueHelper.IN(row.cp(row.cI("Id")), -1) : rowIndex;
            ColumnNameGenerator values = this.SqlBuilder.BuildUpdateValues();
            FieldDescriptor[] columns = this.TableSchema.G();
            foreach (FieldDescriptor column in columns)
            {
                // Values are removed from the map as they are used, so the loop stops once
                // values.o() reaches 0; columns after that point get no cell at all.
                if (values.o() == 0)
                {
                    break;
                }

                string value = null;
                // Lookups use the uppercased column name, so keys in the update-value map must
                // match that form.
                string name = column.f().ToUpper();
                int headerIndex = this.FindHeaderIndex(headers, name);
                // Id columns never become cells; Id only selects the target row.
                if (NameUtil.k(name, "Id"))
                {
                    continue;
                }

                int columnIndex;
                // With a header row the schema's other:ColumnIndex is used (1 as its fallback),
                // shifted by the UsedRange start row minus one; without one, the column name is
                // read as column letters.
                if (this.HasHeaderRow())
                {
                    columnIndex = ValueHelper.IN(column.pU("other:ColumnIndex"), 1);
                    if (this.UsedRange != null)
                    {
                        columnIndex += this.UsedRange.GetStartRow() - 1;
                    }
                }
                else 
                {
                    columnIndex = RangeAddress.ColumnLettersToIndex(name) - 1;
                }

                if (values.ContainsKey(name))
                {
                    // When the row and headers are given and the header matches, the row's value
                    // at that position wins over the update value, but the update value is still
                    // removed and counted.
                    value = headers != null && row != null && headerIndex > -1 ? row.cp(headerIndex) : (string) values.t(name);
                    values.Remove(name);
                    hasValues = true;
                }

                // Columns without a pending value still get a cell with a null value, which
                // FormatJsonValue writes as null, so the block spans every visited column in
                // schema order.
                cells.Add(new WorkbookReader.CellValue(columnIndex, value, column));
            }

            // For row-driven calls a block with no matched values gets an empty cell list, which
            // leaves its column bounds at -1. Otherwise a non-positive row id falls back to
            // HeaderRowIndex + 1.
            return row != null && headers != null ? new WorkbookReader.RowBlock(rowId, hasValues ? cells : new CellList<WorkbookReader.CellValue>()) : new WorkbookReader.RowBlock(rowId > 0 ? rowId : this.HeaderRowIndex + 1, cells);
        }

        /// <summary>
        /// Returns the first position in headers.K that matches the name under ValueHelper.Iv, or
        /// -1 when there are no headers or no match.
        /// </summary>
        private int FindHeaderIndex(HeaderSet headers, string name) {
            if (headers == null)
            {
                return -1;
            }

            for (int i = 0; i < headers.K.Length; i++)
            {
                if (ValueHelper.Iv(headers.K[i], name))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Zero and negative ids always throw. With a UsedRange only the lower bound is enforced:
        /// the range's start column index, raised by HeaderRowIndex under a header row; the end
        /// column index appears only in the message. For example start index 1 and HeaderRowIndex 1
        /// give a minimum of 2, so id 1 throws.
        /// </summary>
        protected internal void ValidateRowId(int rowId) {
            if (rowId <= 0)
            {
                throw ErrorMessages.CreateError("500", "[{0}] parameter must be an integer greater than 0", new object[] { "ID" });
            }

            if (this.UsedRange != null)
            {
                int min = this.UsedRange.GetStartColumnIndex();
                int max = this.UsedRange.GetEndColumnIndex();
                if (this.HasHeaderRow())
                {
                    min = this.HeaderRowIndex + min;
                }

                if (rowId < min)
                {
                    throw ErrorMessages.CreateError("500", "ID out of range. ID must be an integer equal or greater than {0} and equal or lower than {1}", new object[] { min, max });
                }
            }
            else if (this.HasHeaderRow() && rowId < this.HeaderRowIndex)
            {
                throw ErrorMessages.CreateError("500", "ID out of range. ID must be an integer greater than {0}", new object[] { (this.HeaderRowIndex - 1).ToString() });
            }

        }

        public static bool IsRetryableError(string message, int statusCode, RowData request) {
            return WorkbookReader.IsRetryableErrorWithPatterns(message, statusCode, request, null);
        }

        /// <summary>
        /// Two conditions must both hold: the IgnoreWorksheetsErrors request setting, with true as
        /// its fallback, and a retryable error. Status 501 or 403 or one of the built-in message
        /// phrases counts as retryable; caller patterns are tried only when none of these matched,
        /// stopping at the first hit.
        /// </summary>
        public static bool IsRetryableErrorWithPatterns(string message, int statusCode, RowData request, string[] patterns) {
            bool retryEnabled = ValueHelper.IP(request.lB(SheetsRequestBuilder.IgnoreWorksheetsErrors), true);
            bool retryable = statusCode == 501 || statusCode == 403 || ValueHelper.C(message, "workbook cannot be opened", true) || ValueHelper.C(message, "gateway timeout", true) || ValueHelper.C(message, "service unavailable", true) || ValueHelper.C(message, "OpenWorkbookTooLarge", true) || ValueHelper.C(message, "FileCorruptTryRepair", true) || ValueHelper.C(message, "UnknownError", true) || ValueHelper.C(message, "[accessDenied] There has been an error authenticating the request", true);
            if (!retryable && patterns != null && patterns.Length > 0)
            {
                for (int i = 0; i < patterns.Length; i++)
                {
                    retryable = ValueHelper.C(message, patterns[i], true);
                    if (retryable)
                    {
                        break;
                    }
                }
            }

            return retryEnabled && retryable;
        }

        /// <summary>
        /// Walks backwards so removing entry i does not shift the entries still to be visited.
        /// </summary>
        internal void RemoveNonWorkbooks(ItemList<RowData> items, bool remote) {
            for (int i = items.hJ() - 1; i >= 0; i--)
            {
                RowData item = items.BU(i);
                if (this.IsWorkbookFile(item, remote))
                {
                    items.q(i);
                }
            }

        }

        /// <summary>
        /// Returns true, which marks the entry for removal by RemoveNonWorkbooks, when the mimetype
        /// value is null or the name ends in neither ".xlsx" nor ".xlsm". For example a
        /// "Report.XLSX" entry with a mimetype is kept. The remote flag switches to the remoteItem
        /// mimetype key used for items shared from elsewhere.
        /// </summary>
        internal bool IsWorkbookFile(RowData item, bool remote) {
            string key = remote ? "remoteItem_file_mimetype" : "file_mimetype";
            return item.lB(key) == null || !item.lB("name").ToLower().EndsWith(".xlsx") && !item.lB("name").ToLower().EndsWith(".xlsm");
        }

        /// <summary>
        /// Emits one inner array per row from the range's start row to its end row, so the result
        /// is a complete rectangle. For example rows 3 and 5 in the map give three arrays, the
        /// middle one all nulls spanning the range's column bounds.
        /// </summary>
        protected internal string BuildRangeValues(WorkbookReader.RangeTracker tracker) {
            TextWriter json = new TextWriter();
            SortedMap<int, WorkbookReader.RowBlock> rows = tracker.GetRows();
            for (int row = tracker.GetRange().GetStartRow(); row <= tracker.GetRange().GetEndRow(); row++)
            {
                if (json.A() > 0)
                {
                    json.Us(",");
                }

                if (rows.ContainsKey(row))
                {
                    json.Us(this.BuildRowJson(rows.wQ(row)));
                }
                else 
                {
                    json.Us(this.BuildEmptyRowJson(tracker.GetRange().GetStartColumnIndex(), tracker.GetRange().GetEndColumnIndex()));
                }
            }

            json.Fs(0, "[").Us("]");
            return json.ToString();
        }

        /// <summary>
        /// A row with no "excel:_" entries counts as empty; the first entry that passes the kV
        /// check makes the row non-empty.
        /// </summary>
        protected internal bool AreAllColumnsEmpty(RowData row) {
            int count = row.lp("excel:_");
            for (int i = 0; i < count; i++)
            {
                string value = row.DZ("excel:_", i);
                if (!ValueHelper.kV(value))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The value render option picks the element in the repeat path, so FormattedValue turns it
        /// into "/json/text[i]".
        /// </summary>
        protected internal void ConfigureRequest() {
            this.RequestNode.FT("useIndexParentNodes", "true");
            this.RequestNode.FT("repeatelementxpath", "/json");
            this.RequestNode.FT("repeatelementxpath", "/json/" + WorkbookReader.ResolveValueRender(this.ValueRenderOption) + "[i]");
            this.RequestNode.FT("pushprefix", "excel");
            this.RequestNode.FT("requesttype", "GET");
            this.RequestNode.FT("usevectoritem", "true");
        }

        /// <summary>
        /// Maps the positional "excel:_" cells onto named columns through each column's numeric
        /// other:ColumnIndex and returns whether the row should be kept. Values that are empty
        /// after formatting are not written. With a header, Id is rowId when positive and otherwise
        /// position + offset, and rows with no values are dropped.
        /// </summary>
        protected internal bool FillRowRequest(RowData row, int position, int rowId, int offset) {
            bool allEmpty = true;
            bool keep = true;
            if (this.HasHeader)
            {
                for (int i = 0; i < this.TableSchema.X(); i++)
                {
                    FieldDescriptor column = this.TableSchema.V(i);
                    string columnIndex = column.pU("other:ColumnIndex");
                    if (ValueHelper.WD(columnIndex) && ValueHelper.kc(columnIndex) > -1)
                    {
                        string raw = row.DZ("excel:_", ValueHelper.kc(columnIndex));
                        string formatted = this.FormatCellValue(column, raw);
                        if (!ValueHelper.kV(formatted))
                        {
                            formatted = this.ConvertCellValue(column, formatted);
                            row.FT(column.f(), formatted);
                            allEmpty = false;
                        }
                    }
                }

                int id = rowId > 0 ? rowId : position + offset;
                row.FT("Id", ValueHelper.kQ(id));
                keep = !allEmpty;
            }
            else 
            {
                // Without a header, columns lacking a valid index are set to null explicitly, so
                // every schema column appears in the row.
                for (int i = 0; i < this.TableSchema.X(); i++)
                {
                    FieldDescriptor column = this.TableSchema.V(i);
                    string columnIndex = column.pU("other:ColumnIndex");
                    if (ValueHelper.WD(columnIndex) && ValueHelper.kc(columnIndex) > -1)
                    {
                        string raw = row.DZ("excel:_", ValueHelper.kc(columnIndex));
                        string formatted = this.FormatCellValue(column, raw);
                        if (!ValueHelper.kV(formatted))
                        {
                            formatted = this.ConvertCellValue(column, formatted);
                            row.FT(column.f(), formatted);
                            allEmpty = false;
                        }
                    }
                    else 
                    {
                        row.FT(column.f(), (string) null);
                    }
                }

                if (allEmpty)
                {
                    keep = false;
                }
                else if (position >= offset)
                {
                    row.FT("Id", position.ToString());
                }
                else if (rowId > 0 && !this.HasDefinedRange)
                {
                    row.FT("Id", rowId.ToString());
                }
                else if (this.HasDefinedRange)
                {
                    row.FT("Id", (position - 1 + offset).ToString());
                }
                else 
                {
                    keep = false;
                }
            }

            return keep;
        }

        /// <summary>
        /// Type code 6 selects the date-time format and 7 the number format; text columns whose
        /// OTHER:COLUMNFORMAT is "General" skip the formatter and return the raw value.
        /// </summary>
        private string FormatCellValue(FieldDescriptor column, string value) {
            string formatType = ExcelFormatter.FormatTypeNames.TextType;
            if (column.m() == 6)
            {
                formatType = ExcelFormatter.FormatTypeNames.DateTimeType;
            }
            else if (column.m() == 7)
            {
                formatType = ExcelFormatter.FormatTypeNames.NumberType;
            }

            if (ValueHelper.Iv(formatType, ExcelFormatter.FormatTypeNames.TextType) && ValueHelper.Iv(column.pU("OTHER:COLUMNFORMAT"), "General"))
            {
                return value;
            }

            return ExcelFormatter.FormatValue(formatType, column.pU("OTHER:COLUMNFORMAT"), value, false);
        }

        /// <summary>
        /// Only one conversion applies per column: type 5 as a serial date, type 17 as a time,
        /// otherwise Currency columns through ValueHelper.kY.
        /// </summary>
        private string ConvertCellValue(FieldDescriptor column, string value) {
            if (column.m() == 5)
            {
                value = this.ConvertSerialDate(value);
            }
            else if (column.m() == 17)
            {
                value = this.ConvertTime(value);
            }
            else if (!ValueHelper.kV(value) && ValueHelper.Iv(column.pU("other:CalculatedDataType"), "Currency"))
            {
                value = ValueHelper.kY(value);
            }

            return value;
        }

        /// <summary>
        /// Only whole-number text is converted; input such as "45000.5" raises FormatException and
        /// is returned unchanged. The day count is applied to a fixed base DateValue.
        /// </summary>
        private string ConvertSerialDate(string value) {
            int days;
            try {
                days = int.Parse(value);
            }
            catch (FormatException) {
                return value;
            }

            DateValue date = DateValue.q("1899-12-30");
            date.k(days);
            return date.ToString();
        }

        /// <summary>
        /// Text accepted by DateValue.n is returned as it is. Otherwise the value is read as a
        /// fraction of a day; a result of -1 or a ConnectorException gives null. Hours are not
        /// reduced modulo 24 and get no leading zero: 0.25 gives "6:00:00.000" and 1.25 gives
        /// "30:00:00.000".
        /// </summary>
        private string ConvertTime(string value) {
            try {
                DateValue.n(value, "");
                DateValue.n(value, "");
                return value;
            }
            catch (ConnectorException) {
                double days;
                try {
                    days = ValueHelper.C(value, -1d);
                    if (days == -1d)
                    {
                        return null;
                    }
                }
                catch (ConnectorException) {
                    return null;
                }

                double hours = days * 24d;
                double minutes = 60d * (hours % 1d);
                double seconds = 60d * (minutes % 1d);
                double milliseconds = 1000d * (seconds % 1d);
                // Milliseconds that round up to "1000", for example 999.6, raise the seconds by
                // one and drop the millisecond text.
                string fraction = string.Format("{0:000}", milliseconds);
                if (ValueHelper.Ik(fraction, "1000"))
                {
                    seconds++;
                    fraction = "";
                }

                return string.Concat(new object[] {
                    (int) hours, ":",
                    minutes < 10d ? "0" : "", (int) minutes, ":",
                    seconds < 10d ? "0" : "", (int) seconds, ".",
                    fraction
                });
            }

        }

        /// <summary>
        /// Both branches share the same logic except the last fallback, which starts at
        /// HeaderRowIndex with a header and at A1 without one. A positive row addresses one row
        /// from column a, for example row 5 with endColumn "D" gives Range(address='a5:D5'); an
        /// empty endColumn uses the letters of the column's other:columncount (1 as its fallback).
        /// An explicit address is lowercased.
        /// </summary>
        protected internal void AppendRangeAddress(TextWriter url, string address, int row, string endColumn, string endRow, FieldDescriptor column) {
            string lastColumn;
            if (this.HasHeader)
            {
                if (row > 0)
                {
                    if (!ValueHelper.kV(endColumn))
                    {
                        url.Us("/Range(address='").Us("a").Us(row).Us(":").Us(endColumn).Us(row).Us("')");
                    }
                    else 
                    {
                        lastColumn = RangeAddress.ToColumnLetters(ValueHelper.IN(column.pU("other:columncount"), 1));
                        url.Us("/Range(address='").Us("a").Us(row).Us(":").Us(lastColumn).Us(row).Us("')");
                    }
                }
                else if (!ValueHelper.kV(address))
                {
                    url.Us("/Range(address='").Us(address.ToLower()).Us("')");
                }
                else 
                {
                    url.Us("/Range(address='").Us("A").Us(this.HeaderRowIndex).Us(":").Us(endColumn).Us(endRow).Us("')");
                }
            }
            else 
            {
                if (row > 0)
                {
                    if (!ValueHelper.kV(endColumn))
                    {
                        url.Us("/Range(address='").Us("a").Us(row).Us(":").Us(endColumn).Us(row).Us("')");
                    }
                    else 
                    {
                        lastColumn = RangeAddress.ToColumnLetters(ValueHelper.IN(column.pU("other:columncount"), 1));
                        url.Us("/Range(address='").Us("a").Us(row).Us(":").Us(lastColumn).Us(row).Us("')");
                    }
                }
                else if (!ValueHelper.kV(address))
                {
                    url.Us("/Range(address='").Us(address.ToLower()).Us("')");
                }
                else 
                {
                    url.Us("/Range(address='").Us("A1:").Us(endColumn).Us(endRow).Us("')");
                }
            }

        }

        /// <summary>
        /// The tenant comes from the sheet's other:tenantId when a sheet is given, otherwise from
        /// the request's externalTenantId; when it fails the kV check, externalToken is set to
        /// null.
        /// </summary>
        protected internal void SetExternalToken(RowData request, SchemaInfo sheet) {
            string tenantId = sheet != null ? sheet.pU("other:tenantId") : request.lB("externalTenantId");
            string token = !ValueHelper.kV(tenantId) ? this.GetExternalToken(tenantId) : null;
            request.FT("externalToken", token);
        }

        protected internal string GetExternalToken(string tenantId) {
            return this.GetOrCreateToken(tenantId, null, false);
        }

        /// <summary>
        /// Cached tokens are held under "externalIdToData" in the settings from QueryRewriter.La
        /// when shared is set, else QueryRewriter.LK. The key joins tenant and scope with ":". Each
        /// entry holds the access token, the time it was received and its expires_in value, and
        /// only the access token is returned.
        /// </summary>
        protected internal string GetOrCreateToken(string tenantId, string scope, bool shared) {
            tenantId = ValueHelper.Ig(tenantId, "common");
            scope = ValueHelper.Ig(scope, "");
            string key = tenantId + ":" + scope;
            ConnectionSettings settings = shared ? QueryRewriter.La(this.Context) : QueryRewriter.LK(this.Context);
            ColumnNameGenerator cache = (ColumnNameGenerator) QueryRewriter.DW(settings, "externalIdToData");
            if (cache == null)
            {
                cache = new ColumnNameGenerator();
            }

            string[] token;
            if (!cache.ContainsKey(key))
            {
                token = this.RequestToken(tenantId, scope);
            }
            else 
            {
                token = (string[]) cache.t(key);
                token = this.RefreshIfExpired(tenantId, token, scope);
            }

            // The cache is written back on every call so a newly created cache and refreshed
            // entries persist for later calls.
            cache.o(key, token);
            QueryRewriter.u(settings, "externalIdToData", cache);
            return token[0];
        }

        /// <summary>
        /// The stored time is rebuilt from entry 1, adjusted by the integer in entry 2 and compared
        /// with DateValue.o(); a negative comparison fetches a new token for the same tenant and
        /// scope.
        /// </summary>
        private string[] RefreshIfExpired(string tenantId, string[] token, string scope) {
            DateValue expiry = DateValue.q(token[1]);
            expiry.f(int.Parse(token[2]));
            if (expiry.z(DateValue.o()) < 0)
            {
                token = this.RequestToken(tenantId, scope);
            }

            return token;
        }

        /// <summary>
        /// Needs a client id, plus either a client secret or a BYOB grant type, plus a refresh
        /// token unless a client-credential grant is configured; otherwise it throws, naming the
        /// missing properties. With BYOBGrantType set, a signed JWT assertion replaces the client
        /// secret.
        /// </summary>
        private string[] RequestToken(string tenantId, string scope) {
            HttpRequest http = QueryRewriter.Lb(this.Connection);
            http.WP(ValueHelper.mW(AzureADAuth.TokenUrlTemplates[1], new string[] { tenantId }));
            http.kD("application/x-www-form-urlencoded");
            http.sL("client_id,client_secret,refresh_token");
            http.kP(true);
            http.sV("access_token,refresh_token");
            http.kE(true);
            TokenRequest request = new TokenRequest(http);
            RowData settings = this.Context.aY();
            QueryRewriter.o(settings, (IDataProvider) this.Connection);
            if (ValueHelper.IP(settings.lB("IsEvdeFenApp"), false))
            {
                settings.FT("UseEvdeFenCallback", "true");
            }

            OAuthDefaults.o(this.Connection, settings, SheetsRequestBuilder.ProtectedClientKey, SheetsRequestBuilder.ProtectedSecretKey, "http://localhost:33333");
            string clientId = settings.lB("client_id");
            string clientSecret = settings.lB("client_secret");
            string grantType = this.Connection.DQ("BYOBGrantType");
            string refreshToken = settings.lB("refresh_token");
            bool clientCredentials = ValueHelper.Iv(this.Connection.DQ("oauthgranttype"), "CLIENT") || ValueHelper.Iv(this.Connection.DQ("BYOBGrantType"), "azureServicePrincipal");
            bool valid = !ValueHelper.kV(clientId) && (!ValueHelper.kV(clientSecret) || !ValueHelper.kV(grantType)) && (clientCredentials || !ValueHelper.kV(refreshToken));
            if (!valid)
            {
                throw ErrorMessages.CreateError("500", "The connection properties [{0}] are required to preform this operation.", new object[] { clientCredentials ? "OAuthClientId, OAuthClientSecret" : "OAuthClientId, OAuthClientSecret, OAuthRefreshToken" });
            }

            request.X("client_id", clientId);
            if (clientCredentials)
            {
                request.X("grant_type", "client_credentials");
            }
            else 
            {
                request.X("prompt", "select_account");
                request.X("grant_type", "refresh_token");
                request.X("refresh_token", refreshToken);
            }

            if (ValueHelper.kV(grantType))
            {
                request.X("client_secret", clientSecret);
            }
            else 
            {
                request.X("client_assertion_type", "urn:ietf:params:oauth:client-assertion-type:jwt-bearer");
                request.X("client_assertion", this.BuildClientAssertion(clientId, tenantId));
            }

            if (!ValueHelper.kV(scope))
            {
                request.X("scope", scope);
            }

            string response = "";
            try {
                response = new HttpSender().A(request, "POST");
            }
            catch (ConnectorException ex) {
                throw new ConnectorException("500", ValueHelper.Wg(ex));
            }
            finally {
                // The request is cleared in finally, so it runs after both success and failure.
                request.X();
            }

            JsonReader reader = new JsonReader();
            reader.j("StringProcessingOptions=3");
            reader.L(response);
            reader.d("/json/access_token");
            string accessToken = reader.R();
            // The issue time is taken when the response is parsed, so expiry is counted from
            // receipt. The refresh token in the response is not kept, since only three values are
            // returned.
            string issuedAt = Convert.ToString(DateValue.o());
            reader.d("/json/expires_in");
            string expiresIn = reader.R();
            return new string[] { accessToken, issuedAt, expiresIn };
        }

        /// <summary>
        /// Fails early unless the request node gives a certificate store, a subject and a positive
        /// store type. The assertion is the three-part header.payload.signature form, with the
        /// signature computed over the two encoded parts joined by a period.
        /// </summary>
        private string BuildClientAssertion(string clientId, string tenantId) {
            int storeType = ValueHelper.Wt(RequestNode.lB("jwt_cert_store_type"));
            string store = RequestNode.lB("jwt_cert_store");
            string storePassword = RequestNode.lB("jwt_cert_store_password");
            string subject = RequestNode.lB("jwt_cert_subject");
            if (ValueHelper.kV(store) || ValueHelper.kV(subject) || storeType <= 0)
            {
                throw ErrorFactory.n("OAuthException", "The OAuth JWT Store Path, OAuth JWT Store Password, OAuth JWT Scope properties must be specified.", new object[0]);
            }

            string header = ValueHelper.go(this.BuildJwtHeader());
            string payload = ValueHelper.go(this.BuildJwtPayload(clientId, tenantId));
            string signature = ValueHelper.gz(WorkbookReader.SignJwt(header + "." + payload, storeType, store, storePassword, subject));
            return header + "." + payload + "." + signature;
        }

        /// <summary>
        /// Declares RS256 and carries the thumbprint of the connection's certificate as x5t so the
        /// token endpoint can match the signing key.
        /// </summary>
        private string BuildJwtHeader() {
            JwtClaims header = new JwtClaims();
            header.j("json/typ", "JWT", ClaimKind<gqg>.M);
            header.j("json/alg", "RS256", ClaimKind<gqg>.M);
            header.j("json/x5t", CertThumbprint.A(this.Connection), ClaimKind<gqg>.M);
            return header.ToString();
        }

        /// <summary>
        /// The audience is the tenant's token endpoint, issuer and subject are both the client id,
        /// exp is iat plus 3600, and jti comes from ValueHelper.y() for each assertion. nbf reads
        /// the clock a second time instead of reusing iat.
        /// </summary>
        private string BuildJwtPayload(string clientId, string tenantId) {
            JwtClaims claims = new JwtClaims();
            long issuedAt = DateValue.o().NX();
            long expires = issuedAt + 3600L;
            claims.j("json/aud", "https://login.microsoftonline.com/" + tenantId + "/oauth2/token", ClaimKind<gqg>.M);
            claims.j("json/iss", clientId, ClaimKind<gqg>.M);
            claims.j("json/iat", issuedAt.ToString(), ClaimKind<gqg>.cur);
            claims.j("json/exp", expires.ToString(), ClaimKind<gqg>.cur);
            claims.j("json/sub", clientId, ClaimKind<gqg>.M);
            claims.j("json/nbf", DateValue.o().NX().ToString(), ClaimKind<gqg>.M);
            claims.j("json/jti", ValueHelper.y(), ClaimKind<gqg>.M);
            return claims.ToString();
        }

        /// <summary>
        /// Configures a JwtSigner from the certificate store type, path, password and subject, and
        /// returns the raw signature bytes that BuildClientAssertion then encodes.
        /// </summary>
        private static byte[] SignJwt(string content, int storeType, string store, string storePassword, string subject) {
            JwtSigner signer = new JwtSigner((SigningKey) null, new object());
            signer.q(2);
            signer.G(storeType, store, storePassword, subject);
            signer.L(ValueHelper.so(content));
            signer.W();
            return signer.q();
        }

        /// <summary>
        /// Derives the rectangle covered by a set of row blocks: rows come from the first and last
        /// map keys, columns from the widest cell bounds of any block.
        /// </summary>
        public sealed class RangeTracker {
            private RangeAddress range;
            private SortedMap<int, WorkbookReader.RowBlock> rows;
            public RangeTracker(SortedMap<int, WorkbookReader.RowBlock> rows) {
                this.rows = rows;
                this.ComputeRange(rows);
            }

            public RangeAddress GetRange() {
                return this.range;
            }

            /// <summary>
            /// For example row 2, count 3 and end column D give "A2:D5"; the end row is row +
            /// count.
            /// </summary>
            public string FormatAddress(int row, int count) {
                return "A" + row + ":" + this.range.GetEndColumnLetters() + (row + count);
            }

            public SortedMap<int, WorkbookReader.RowBlock> GetRows() {
                return this.rows;
            }

            /// <summary>
            /// An empty map leaves the default RangeAddress. A single entry sets start and end row
            /// to the same key.
            /// </summary>
            private void ComputeRange(SortedMap<int, WorkbookReader.RowBlock> rows) {
                int position = 0;
                int count = rows.k();
                this.range = new RangeAddress();
                foreach (int rowIndex in rows.Keys)
                {
                    WorkbookReader.RowBlock block = rows.wQ(rowIndex);
                    if (position == 0)
                    {
                        this.range.SetStartRow(rowIndex);
                        this.range.SetStartColumnIndex(block.GetMinRow());
                        this.range.SetEndColumnIndex(block.GetMaxRow());
                    }

                    if (position == count - 1)
                    {
                        this.range.SetEndRow(rowIndex);
                    }

                    // Blocks after the first can only widen the column span, never narrow it.
                    if (block.GetMinRow() < this.range.GetStartColumnIndex())
                    {
                        this.range.SetStartColumnIndex(block.GetMinRow());
                    }

                    if (block.GetMaxRow() > this.range.GetEndColumnIndex())
                    {
                        this.range.SetEndColumnIndex(block.GetMaxRow());
                    }

                    position++;
                }

            }

        }

        /// <summary>
        /// Holds one target row and its cells. Despite their names, GetMinRow and GetMaxRow return
        /// the column bounds, taken from the first and last cell's Index, so cells must be in
        /// ascending column order; both stay -1 for an empty list.
        /// </summary>
        public sealed class RowBlock {
            private int rowIndex;
            private CellList<WorkbookReader.CellValue> cells;
            private int minColumn = -1;
            private int maxColumn = -1;
            public RowBlock(int rowIndex, CellList<WorkbookReader.CellValue> cells) {
                this.rowIndex = rowIndex;
                this.cells = cells;
                this.ComputeBounds(cells);
            }

            public int GetRowIndex() {
                return this.rowIndex;
            }

            public CellList<WorkbookReader.CellValue> GetCells() {
                return this.cells;
            }

            public int GetMinRow() {
                return this.minColumn;
            }

            public int GetMaxRow() {
                return this.maxColumn;
            }

            private void ComputeBounds(CellList<WorkbookReader.CellValue> cells) {
                if (cells.n() > 0)
                {
                    this.minColumn = cells.n(0).Index;
                    this.maxColumn = cells.n(cells.n() - 1).Index;
                }

            }
        }

        /// <summary>
        /// Index is the target column position and Column supplies the type code FormatJsonValue
        /// uses; a null Value is written as the JSON literal null.
        /// </summary>
        public sealed class CellValue {
            public int Index;
            public string Value;
            public FieldDescriptor Column;
            public CellValue(int index, string value, FieldDescriptor column) {
                this.Index = index;
                this.Value = value;
                this.Column = column;
            }
        }

        /// <summary>
        /// Read-only holder of an access token, refresh token and expiry text, set once by the
        /// constructor.
        /// </summary>
        public sealed class AccessTokenSet {
            private string accessToken;
            private string refreshToken;
            private string expiresIn;
            public AccessTokenSet(string accessToken, string refreshToken, string expiresIn) {
                this.accessToken = accessToken;
                this.refreshToken = refreshToken;
                this.expiresIn = expiresIn;
            }

            public string GetExpiresIn() {
                return this.expiresIn;
            }

            public string GetAccessToken() {
                return this.accessToken;
            }

            public string GetRefreshToken() {
                return this.refreshToken;
            }
        }
    }
}
