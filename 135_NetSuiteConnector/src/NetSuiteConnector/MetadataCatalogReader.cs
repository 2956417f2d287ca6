/*
 * Builds the column catalog for one table, drawing on up to four sources: a bundled
 * "<tablename>_internal.rsd" resource, a sample scan of the table's rows, SuiteQL queries against
 * customfield, and a customizations request. LoadMetadata drives the whole run. ScanTableRows and
 * the custom-field query loop call FetchPage repeatedly, and the pager is given this instance.
 * HandleField gets each returned row and, depending on the scanningRows and
 * usingCustomizationRequest flags, either records sample values or adds a column. Column
 * definitions go through AddColumnDefinition or AddColumnDefinitionFromRecord. Both write the
 * column's fields to Context, and addedColumns, nameMap and keyIndex carry state between the
 * stages.
 */
using System.ComponentModel;
using System.Data.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using System.Security;
using System.Drawing;
using System.Data.Odbc;
using System.Collections.Specialized;
namespace NetSuiteConnector
{
    internal class MetadataCatalogReader : NetSuiteRequest, IRecordHandler, IResultSink, dkB
    {
        /// <summary>
        /// Context key under which a column's script id is written when label-based column names
        /// are in use; the static constructor sets it to "other:internalid".
        /// </summary>
        public static string InternalIdField;
        /// <summary>
        /// Rows still to be scanned by ScanTableRows; FetchNextPage lowers it by pageSize per full
        /// page, or sets it to zero to end the scan.
        /// </summary>
        private int rowsRemaining;
        /// <summary>
        /// Page size used in request URLs and by FetchNextPage to advance rowOffset; it is clamped
        /// to the range 1 to 1000 before use.
        /// </summary>
        private int pageSize;
        /// <summary>
        /// Rebuilt by both ScanTableRows and the custom-field query loop in LoadMetadata, each time
        /// with this instance passed in.
        /// </summary>
        private dPL pager;
        /// <summary>
        /// Shared by FetchNextPage and both paging loops, which read IsComplete and GetRowCount
        /// from it after each FetchPage.
        /// </summary>
        private QueryResponseReader queryReader;
        public string GetText() {
            string text = "";
            return text;
        }
        protected override void OnInitialize(ConfigSource context) {
            return;
        }
        /// <summary>
        /// The order matters: settings first, then the resource and row scan (which fill keyIndex
        /// and the sample tables), then the custom-field query or customization request, and last
        /// AddSampledColumns, which skips every name already in addedColumns.
        /// </summary>
        public void LoadMetadata(ConfigSource context) {
            this.Initialize(context);
            string customFieldType = null;
            string recordType = null;
            // Decides whether ENTITY and EVENT custom fields are fetched with RequestCustomFields
            // or only taken from sampled rows.
            bool hasTokenSecret = !StringUtil.Ot(this.Connection.DD("oauthaccesstokensecret"));
            bool includeCustomFields = this.Connection.Wz(ProviderConstants2.IncludeCustomFieldColumnsSetting, true);
            bool internalNamesSetting = this.Connection.Wz(ProviderConstants2.UseInternalNamesForCustomizationsSetting, true);
            // The value "none" for this setting turns off internal names even if it would
            // otherwise read as true.
            if (StringUtil.yW(this.Connection.DD(ProviderConstants2.UseInternalNamesForCustomizationsSetting), "none")) {
                internalNamesSetting = false;
            }
            string customizationMode = this.Connection.DD(ProviderConstants2.UseInternalNamesForCustomizationsSetting);
            // Label-based column names are used when labels are bypassed without internal names,
            // or when the mode is "TablesAndColumns"; AddColumnDefinition then renames custom
            // columns from their descriptions.
            if ((!internalNamesSetting && this.Connection.Wz("LabelBypass", false)) || StringUtil.yW("TablesAndColumns", customizationMode)) {
                this.useInternalNames = false;
            }
            try {
                AuthRequestHandler handler = new AuthRequestHandler(this.Connection, null);
                // Only a table with a bundled resource gets its rows scanned here; any exception
                // inside this try, including a failed scan, sets loadCustomFields to false and
                // ends the method early.
                object resource = handler.M(context.nn("tablename") + "_internal.rsd");
                if (resource != null) {
                    this.ScanTableRows(context);
                    ItemList<SearchRow> rows = handler.b(handler.M(context.nn("tablename") + "_internal.rsd"));
                    StringEnumerator<SearchRow> enumerator = rows.C();
                    try {
                        while (enumerator.MoveNext()) {
                            SearchRow row = enumerator.Current;
                            // Resource rows with other:isinternal set describe the table itself
                            // and supply the custom field type and record type used later; rows
                            // with a datatype describe columns.
                            if (!StringUtil.Ot(row.Fa("other:isinternal"))) {
                                customFieldType = row.Fa("other:customfieldtype");
                                recordType = row.Fa("other:recordtype");
                                this.tableName = row.Fa("info:name");
                                // Three tables use a different suffix for the "appliesto" field
                                // that HandleField checks, e.g. supportcase reads "appliestocase";
                                // every other table uses its own name.
                                if (this.tableName.Equals("calendarevent")) {
                                    this.appliesToSuffix = "event";
                                } else if (this.tableName.Equals("supportcase")) {
                                    this.appliesToSuffix = "case";
                                } else if (this.tableName.Equals("searchcampaign")) {
                                    this.appliesToSuffix = "campaign";
                                } else {
                                    this.appliesToSuffix = this.tableName;
                                }
                            } else if (!StringUtil.Ot(row.Fa("info:datatype"))) {
                                string columnName = row.Fa("info:name");
                                // Once a row scan has produced keyIndex, resource columns that did
                                // not appear in the scanned rows are left out.
                                if (this.keyIndex != null && !this.keyIndex.ContainsKey(columnName.ToLower())) {
                                    continue;
                                }
                                // Added before the definition is written because
                                // AddColumnDefinitionFromRecord does not record the name itself.
                                this.addedColumns.Add(columnName.ToLower());
                                this.AddColumnDefinitionFromRecord(this.tableName, row.Fa("info:name"), row.Fa("info:description"), row.Fa("other:internaltype"), row.Fa("info:datatype"), row.Fa("info:scale"), row.Fa("info:precision"), row.Fa("info:columnsize"), StringUtil.yV(row.Fa("info:iskey"), false));
                            }
                        }
                    } finally {
                        if (enumerator != null) {
                            ((IDisposable) enumerator).Dispose();
                        }
                    }
                }
            } catch (Exception) {
                // Any failure here skips every later stage, including custom fields and sampled
                // columns.
                this.loadCustomFields = false;
            }
            if (!this.loadCustomFields) {
                return;
            }
            string query = "";
            bool isCustomList = false;
            // With no custom field type from the resource, the table's record metadata gives the
            // record type id, and custom fields are queried by recordtype.
            if (StringUtil.Ot(customFieldType)) {
                RecordMetadata metadata = TypeMapper.p((Connection) this.Connection, context.nn("tablename"), true);
                string scriptId = metadata.go(TableCatalogExtractor.ScriptIdKey);
                this.tableName = metadata.J();
                // If the metadata has no internal id, the query uses the literal "null".
                string recordTypeId = StringUtil.yh(metadata.go(TableCatalogExtractor.InternalIdKey), "null");
                query = "{\"q\":" + StringUtil.Om("SELECT fieldvaluetype, name, scriptid FROM customfield " + "WHERE isstored='T' AND recordtype=" + recordTypeId) + "}";
                // Custom lists get their fixed column set and no customfield query, but
                // AddSampledColumns still runs at the end.
                if (StringUtil.XN(scriptId, "customlist", true)) {
                    this.AddCustomListColumns(this.tableName);
                    isCustomList = true;
                } else {
                    this.AddStandardColumns(this.tableName);
                }
            } else {
                // With the IncludeCustomFieldColumns setting off, resource-backed tables stop
                // after their resource columns, with no sampled columns added.
                if (!includeCustomFields) {
                    return;
                }
                bool isEntityOrEvent = customFieldType.Equals("ENTITY") || customFieldType.Equals("EVENT");
                // ENTITY and EVENT fields are read through the customizations request when a token
                // secret is set; otherwise only sampled columns are added. Either way the SuiteQL
                // query below is skipped.
                if (isEntityOrEvent && hasTokenSecret) {
                    this.RequestCustomFields(customFieldType);
                    this.AddSampledColumns();
                    return;
                }
                if (isEntityOrEvent) {
                    this.AddSampledColumns();
                    return;
                }
                // Single quotes in the field type are doubled for the SQL literal, and the
                // recordtype filter is added only when the resource supplied a record type.
                query = "{\"q\":" + StringUtil.Om("SELECT fieldvaluetype, name, scriptid FROM customfield " + "WHERE isstored='T' AND fieldtype='" + customFieldType.Replace("'", "''") + "'" + (StringUtil.Ot(recordType) ? "" : " AND recordtype=" + recordType)) + "}";
            }
            if (!isCustomList) {
                Connection connection = (Connection) context.nB("connection");
                this.pager = new dPL(connection, (dkB) this);
                QueryHelpers.ConfigureRequest(this.Record, (Connection) this.Connection, query);
                this.queryReader = new QueryResponseReader();
                this.pageSize = this.Connection.LY(ProviderConstants2.PageSizeSetting, 1000);
                // Example: a page size of 0 or 2500 becomes 1000.
                if (this.pageSize <= 0 || this.pageSize > 1000) {
                    this.pageSize = 1000;
                }
                int offset = 0;
                bool hasMore = true;
                // Each pass requests the next page at offset, offset plus pageSize, and so on; the
                // loop ends when the reader reports no further results or an empty page.
                while (hasMore) {
                    this.Record.qB("url", QueryHelpers.BuildSuiteQlUrl(this.Connection.DD(ProviderConstants2.AccountIdSetting), this.pageSize, offset));
                    this.FetchPage();
                    if (this.queryReader.IsComplete() && this.queryReader.GetRowCount() > 0) {
                        offset += this.pageSize;
                    } else {
                        hasMore = false;
                    }
                }
            }
            // Runs after the column queries so that columns already defined take precedence over
            // guessed types.
            this.AddSampledColumns();
        }
        /// <summary>
        /// Adds columns found in the scanned rows but not yet defined, guessing each column's type
        /// from its sampled values. It does nothing when no row scan produced keyIndex.
        /// </summary>
        private void AddSampledColumns() {
            if (this.keyIndex == null) {
                return;
            }
            // Maps a field name to the FieldTypeInfo built from its samples.
            LookupTable<string, FieldTypeInfo> detectedTypes = new LookupTable<string, FieldTypeInfo>();
            string[] fieldNames = StringUtil.ht(this.fieldValues);
            string[] fieldSamples = StringUtil.ht(this.fieldTypes);
            FieldTypeInfo typeInfo = null;
            for (int i = 0; i < fieldSamples.Length; i++) {
                // Each sample key has the form name + "+_+" + value, as built in HandleField, so
                // parts[0] is the field name and parts[1] is the sampled value.
                string[] parts = StringUtil.fo(fieldSamples[i], "+_+");
                if (this.addedColumns.Contains(parts[0].ToLower())) {
                    continue;
                }
                DateParseOptions options = new DateParseOptions();
                typeInfo = new FieldTypeInfo(parts[0], options);
                options.r();
                options.J = true;
                options.V = true;
                options.y = true;
                options.C = true;
                options.l = true;
                options.S = new string[] {"yyyy-MM-dd'T'HH:mm:ss.fffzzz"};
                typeInfo.C(parts[1]);
                // If the field already has an entry and its T() differs from this sample's, the
                // entry is replaced after e("string"), so samples that disagree for one field
                // settle on "string"; an entry that agrees is left as it is.
                if (detectedTypes.l(typeInfo)) {
                    string knownType = detectedTypes.w(parts[0]).T();
                    if (!StringUtil.yW(knownType, typeInfo.T())) {
                        typeInfo.e("string");
                        detectedTypes.J(parts[0], typeInfo);
                    }
                } else {
                    detectedTypes.J(parts[0], typeInfo);
                }
            }
            for (int i = 0; i < fieldNames.Length; i++) {
                string fieldName = fieldNames[i];
                // Skips "links" and the three customfield query columns.
                if (StringUtil.yW(fieldName, "links") || StringUtil.yW(fieldName, "name") || StringUtil.yW(fieldName, "fieldvaluetype") || StringUtil.yW(fieldName, "scriptid")) {
                    continue;
                }
                if (!this.addedColumns.Contains(fieldName.ToLower())) {
                    // The Q() value serves as both the column name and the script id, so under
                    // label naming AddColumnDefinition renames the column from its empty
                    // description.
                    this.AddColumnDefinition(this.tableName, detectedTypes.w(fieldName).Q(), "", detectedTypes.w(fieldName).T(), false, detectedTypes.w(fieldName).Q());
                }
            }
        }
        /// <summary>
        /// Runs a "SELECT *" on the table page by page to collect sample values. scanningRows
        /// routes each returned row to the sampling branch of HandleField.
        /// </summary>
        private void ScanTableRows(ConfigSource context) {
            Connection connection = (Connection) context.nB("connection");
            this.pager = new dPL(connection, (dkB) this);
            // The scan depth defaults to 1000 rows and is capped at 100000.
            this.rowsRemaining = Convert.ToInt32(this.Connection.LY(ProviderConstants2.RowScanDepthSetting, 1000));
            this.queryReader = new QueryResponseReader();
            if (this.rowsRemaining > 100000) {
                this.rowsRemaining = 100000;
            }
            string query = "{\"q\":" + StringUtil.Om("SELECT * FROM " + context.nn("tablename")) + " }";
            QueryHelpers.ConfigureRequest(this.Record, (Connection) this.Connection, query);
            this.pageSize = Convert.ToInt32(this.Connection.LY(ProviderConstants2.PageSizeSetting, 1000));
            // A page is never larger than the scan depth. For example, a depth of 250 with a page
            // size of 1000 gives 250-row pages. A depth of 0 leaves pageSize at 0, which the next
            // check raises to 1000, but then no page is fetched.
            if (this.pageSize > this.rowsRemaining) {
                this.pageSize = this.rowsRemaining;
            }
            if (this.pageSize <= 0 || this.pageSize > 1000) {
                this.pageSize = 1000;
            }
            this.Record.qB("url", QueryHelpers.BuildSuiteQlUrl(this.Connection.DD(ProviderConstants2.AccountIdSetting), 1000, 0));
            this.scanningRows = true;
            // After this point only FetchNextPage changes rowsRemaining, so the loop ends once
            // enough full pages have arrived or a page comes back incomplete or empty.
            while (this.rowsRemaining > 0) {
                this.Record.qB("url", QueryHelpers.BuildSuiteQlUrl(this.Connection.DD(ProviderConstants2.AccountIdSetting), this.pageSize, this.rowOffset));
                if (this.keyIndex != null) {
                    // Stored under "keyindex", the key QueryResponseReader.PostQuery reads to
                    // configure its page reader.
                    context.qD("keyindex", this.keyIndex);
                }
                this.FetchPage();
            }
            // Cleared so that rows from the later custom-field stages become column definitions,
            // not samples.
            this.scanningRows = false;
        }
        /// <summary>
        /// Runs one request through the pager. Errors of type Fu are wrapped using
        /// StringUtil.kl(ex), and any other exception is wrapped directly, so callers only see
        /// ConnectorException.
        /// </summary>
        private void FetchPage() {
            try {
                this.pager.RB();
                ItemList<Fu> errors = this.pager.p();
                // The collected errors are thrown only when there are more of them than
                // MaximumRequestRetries allows; with the default of 4, a fifth error throws the
                // first one.
                if (errors.cc() > this.Connection.LY(ProviderConstants2.MaximumRequestRetriesSetting, 4)) {
                    throw errors.qP(0);
                }
            } catch (Fu ex) {
                throw new ConnectorException(StringUtil.kl(ex));
            } catch (Exception ex) {
                throw new ConnectorException(ex);
            }
        }
        /// <summary>
        /// Fixed columns for ordinary custom record tables; only id is marked as a key.
        /// </summary>
        public void AddStandardColumns(string table) {
            this.AddColumnDefinition(table, "externalid", "The external id of the record.", "string", false, null);
            this.AddColumnDefinition(table, "id", "The id of the record.", "Integer Number", true, null);
            this.AddColumnDefinition(table, "name", "Name of the record.", "string", false, null);
            this.AddColumnDefinition(table, "created", "The created date.", "Date/Time", false, null);
            this.AddColumnDefinition(table, "lastmodified", "The last modified date.", "Date/Time", false, null);
            this.AddColumnDefinition(table, "isinactive", "Indicates if the record is inactive.", "Check Box", false, null);
            this.AddColumnDefinition(table, "owner", "The owner id of the record.", "Integer Number", false, null);
            return;
        }
        /// <summary>
        /// Fixed columns for custom lists, with both externalid and id marked as keys.
        /// </summary>
        public void AddCustomListColumns(string table) {
            this.AddColumnDefinition(table, "externalid", "The external id of the record.", "string", true, null);
            this.AddColumnDefinition(table, "id", "The id of the record.", "Integer Number", true, null);
            this.AddColumnDefinition(table, "isinactive", "Indicates if the record is inactive.", "Check Box", false, null);
            this.AddColumnDefinition(table, "name", "Name of the record.", "string", false, null);
            this.AddColumnDefinition(table, "recordid", "The owner id of the record.", "Integer Number", false, null);
            this.AddColumnDefinition(table, "scriptid", "The script id of the record.", "string", false, null);
            return;
        }
        /// <summary>
        /// Writes one column definition to Context and records its lowercase name in addedColumns.
        /// Columns with certain types return early and are never recorded.
        /// </summary>
        public void AddColumnDefinition(string table, string columnName, string description, string dataType, bool isKey, string scriptId) {
            // These field types never become columns.
            if (StringUtil.yW("Document", dataType) || StringUtil.yW("_document", dataType) || StringUtil.yW("Help", dataType) || StringUtil.yW("_help", dataType) || StringUtil.yW("Image", dataType) || StringUtil.yW("_image", dataType) || StringUtil.yW("Inline HTML", dataType) || StringUtil.yW("_inlineHTML", dataType) || StringUtil.yW("Password", dataType) || StringUtil.yW("_password", dataType) || StringUtil.yW("Time Of Day", dataType) || StringUtil.yW("_timeOfDay", dataType)) {
                return;
            }
            // Long and rich text are added only when IncludeLongTextColumns is set;
            // ExcludeLongTextField marks their names in addedColumns so sampling does not add them
            // back either.
            if (!this.Connection.Wz("IncludeLongTextColumns", false)) {
                if (StringUtil.yW("Long Text", dataType) || StringUtil.yW("_longText", dataType) || StringUtil.yW("Rich Text", dataType) || StringUtil.yW("_richText", dataType)) {
                    return;
                }
            }
            // Under label naming, a column with no script id keeps its name, which is entered in
            // nameMap. A custom column instead takes a name derived by QueryHelpers.UniqueName
            // from its description and the names already in nameMap.
            if (!this.useInternalNames && StringUtil.Ot(scriptId)) {
                this.nameMap.J(columnName.ToLower(), "");
            } else if (!this.useInternalNames) {
                columnName = QueryHelpers.UniqueName(this.nameMap, description);
            }
            string systemType = this.MapSystemDataType(dataType);
            this.Context.qY("BaseCatalogName", this.Connection.az());
            this.Context.qY("BaseSchemaName", this.Connection.DY());
            this.Context.qY("IsKey", isKey ? "true" : "false");
            this.Context.qY("TableName", table);
            this.Context.qY("ColumnName", columnName);
            // The script id is stored alongside the label-based name so the column's internal name
            // is still available.
            if (!this.useInternalNames && !StringUtil.Ot(scriptId)) {
                this.Context.qY(MetadataCatalogReader.InternalIdField, scriptId);
            }
            this.Context.qY("Description", description);
            this.Context.qY("SystemDataType", systemType);
            // Currency gets precision 17 and scale 5, and "Decimal Number" gets 20 and 9. The
            // DefaultDecimalPrecision and DefaultDecimalScale settings are applied afterwards to
            // any decimal column when they are set.
            if (StringUtil.yW("Currency", dataType)) {
                this.Context.qY("NumericPrecision", "17");
                this.Context.qY("NumericScale", "5");
            } else if (StringUtil.yW("Decimal Number", dataType)) {
                this.Context.qY("NumericPrecision", "20");
                this.Context.qY("NumericScale", "9");
            }
            if (StringUtil.yW(systemType, "decimal")) {
                if (!StringUtil.Ot(this.Connection.DD("DefaultDecimalPrecision"))) {
                    this.Context.qY("NumericPrecision", this.Connection.DD("DefaultDecimalPrecision"));
                }
                if (!StringUtil.Ot(this.Connection.DD("DefaultDecimalScale"))) {
                    this.Context.qY("NumericScale", this.Connection.DD("DefaultDecimalScale"));
                }
            }
            this.addedColumns.Add(columnName.ToLower());
            this.Context.Pc();
        }
        /// <summary>
        /// Writes a column taken from the resource definition, using its data type, scale,
        /// precision and size as given. The caller records the name in addedColumns.
        /// </summary>
        public void AddColumnDefinitionFromRecord(string table, string columnName, string description, string internalType, string dataType, string scale, string precision, string columnSize, bool isKey) {
            // Under label naming, resource column names are entered in nameMap so that later
            // UniqueName calls take them into account.
            if (!this.useInternalNames) {
                this.nameMap.J(columnName.ToLower(), "");
            }
            this.Context.qY("BaseCatalogName", this.Connection.az());
            this.Context.qY("BaseSchemaName", this.Connection.DY());
            this.Context.qY("IsKey", isKey ? "true" : "false");
            this.Context.qY("TableName", table);
            this.Context.qY("ColumnName", columnName);
            this.Context.qY("Description", description);
            this.Context.qY("SystemDataType", dataType);
            if (!StringUtil.Ot(scale)) {
                this.Context.qY("NumericScale", scale);
            }
            if (!StringUtil.Ot(precision)) {
                this.Context.qY("NumericPrecision", precision);
            }
            // The "Decimal Number" defaults of 20 and 9 apply only when the resource gives no
            // column size.
            if (!StringUtil.Ot(columnSize)) {
                this.Context.qY("ColumnSize", columnSize);
            } else if (StringUtil.yW("Decimal Number", internalType)) {
                this.Context.qY("NumericPrecision", "20");
                this.Context.qY("NumericScale", "9");
            }
            // A "datetime" internal type sets SystemDataType a second time, after the resource
            // data type.
            if (StringUtil.yW("datetime", internalType)) {
                this.Context.qY("SystemDataType", internalType);
            }
            if (StringUtil.yW(dataType, "decimal")) {
                if (!StringUtil.Ot(this.Connection.DD("DefaultDecimalPrecision"))) {
                    this.Context.qY("NumericPrecision", this.Connection.DD("DefaultDecimalPrecision"));
                }
                if (!StringUtil.Ot(this.Connection.DD("DefaultDecimalScale"))) {
                    this.Context.qY("NumericScale", this.Connection.DD("DefaultDecimalScale"));
                }
            }
            this.Context.Pc();
            return;
        }
        /// <summary>
        /// Receives each row that a request returns. While scanning, it records sample values.
        /// After a customfield query, it adds the column a row describes. After a customizations
        /// request, it adds only fields that apply to this table and store a value.
        /// </summary>
        public void HandleField(SearchRow row) {
            if (this.scanningRows) {
                // Replaced by each scanned row, so keyIndex ends up taken from the last row seen.
                this.keyIndex = (ConnectionStringDictionary) (object) row.Pn();
                try {
                    ConnectionStringCursor cursor = StringUtil.CS(this.keyIndex);
                    while (cursor.Ea()) {
                        string key = (string) cursor.EL();
                        if (!StringUtil.Ot(row.Fa(key))) {
                            this.fieldValues.J(key, row.Fa(key));
                            // Field values are kept once per name, and once per name and value
                            // pair for type detection; fields whose values fail the StringUtil.Ot
                            // check are not recorded, and any exception in this loop is ignored.
                            this.fieldTypes.J(key + "+_+" + row.Fa(key), row.Fa(key));
                        }
                    }
                } catch (Exception) {
                }
            } else if (!this.usingCustomizationRequest) {
                // Must run before AddColumnDefinition, which returns before recording long text
                // columns in addedColumns.
                this.ExcludeLongTextField(row);
                // The lowercase script id becomes the column name and the field's display name
                // becomes the description, which label naming turns into the name.
                this.AddColumnDefinition(this.tableName, row.Fa("scriptid").ToLower(), row.Fa("name"), row.Fa("fieldvaluetype"), false, row.Fa("scriptid"));
            } else if (StringUtil.yV(row.Fa("appliesto" + this.appliesToSuffix), false) && StringUtil.yV(row.Fa("storevalue"), false)) {
                // The column name comes from the "internalidmap" table in Context, looked up by
                // the row's searchrow_internalid.
                LookupTable<string, string> internalIdMap = (LookupTable<string, string>) this.Context.nB("internalidmap");
                string internalId = row.Fa("searchrow_internalid");
                string columnName = internalIdMap.w(internalId);
                this.AddColumnDefinition(this.tableName, columnName.ToLower(), row.Fa("label"), row.Fa("fieldtype"), false, row.Fa("scriptid"));
            }
        }
        /// <summary>
        /// Marks a long or rich text custom field as added when long text columns are off, so
        /// AddSampledColumns does not add it from the scanned rows.
        /// </summary>
        private void ExcludeLongTextField(SearchRow row) {
            string valueType = row.Fa("fieldvaluetype");
            if (this.Connection.Wz("IncludeLongTextColumns", false)) {
                return;
            }
            if (valueType != null && (StringUtil.yW("Long Text", valueType) || StringUtil.yW("_longText", valueType) || StringUtil.yW("Rich Text", valueType) || StringUtil.yW("_richText", valueType))) {
                this.addedColumns.Add(row.Fa("scriptid").ToLower());
            }
        }
        /// <summary>
        /// Maps field types to system type names; any value not listed, including null, maps to
        /// "string". For example, "_percent" becomes "double" and "List/Record" becomes "long".
        /// </summary>
        public string MapSystemDataType(string dataType) {
            string systemType = "string";
            if (StringUtil.yW(dataType, "Check Box") || StringUtil.yW(dataType, "_checkBox") || StringUtil.yW(dataType, "boolean")) {
                systemType = "boolean";
            } else if (StringUtil.yW(dataType, "Currency") || StringUtil.yW(dataType, "_currency") || StringUtil.yW(dataType, "Decimal Number") || StringUtil.yW(dataType, "_decimalNumber")) {
                systemType = "decimal";
            } else if (StringUtil.yW(dataType, "Date") || StringUtil.yW(dataType, "_date")) {
                systemType = "date";
            } else if (StringUtil.yW(dataType, "Integer Number") || StringUtil.yW(dataType, "_integerNumber") || StringUtil.yW(dataType, "List/Record") || StringUtil.yW(dataType, "_listRecord") || StringUtil.yW(dataType, "integer")) {
                systemType = "long";
            } else if (StringUtil.yW(dataType, "Percent") || StringUtil.yW(dataType, "_percent")) {
                systemType = "double";
            } else if (StringUtil.yW(dataType, "Date/Time") || StringUtil.yW(dataType, "_datetime")) {
                systemType = "datetime";
            }
            return systemType;
        }
        /// <summary>
        /// ENTITY fields use the "entityCustomField" customization type and every other type, EVENT
        /// included, uses "crmCustomField".
        /// </summary>
        public void RequestCustomFields(string customFieldType) {
            if (customFieldType.Equals("ENTITY")) {
                customFieldType = "entityCustomField";
            } else {
                customFieldType = "crmCustomField";
            }
            string accountId = this.Connection.DD(ProviderConstants2.AccountIdSetting);
            if (!StringUtil.Ot(accountId)) {
                // Example: an account id "123456_SB1" gives the host prefix "123456-sb1".
                accountId = accountId.ToLower().Replace('_', '-');
            }
            // Set before the request so that HandleField handles the returned rows in its
            // customization branch.
            this.usingCustomizationRequest = true;
            this.Record.qB("customizationtype", customFieldType);
            this.Record.qB("includeinactives", "false");
            this.Record.qB("webservicesurl", "https://" + accountId + ".suitetalk.api.netsuite.com");
            this.ExecuteSync(new GetCustomizationsRequest(), this.Context, this.Record, this);
            return;
        }
        /// <summary>
        /// Runs the current queryReader, then moves the scan on by one page or ends it. For
        /// example, a depth of 1000 with 300-row pages leaves 700, 400, 100 and then -200 rows,
        /// which stops the scan after four pages.
        /// </summary>
        public void FetchNextPage() {
            this.ExecuteSync(this.queryReader, this.Context, this.Record, this);
            if (this.queryReader.IsComplete() && this.queryReader.GetRowCount() > 0) {
                this.rowOffset += this.pageSize;
                this.rowsRemaining -= this.pageSize;
            } else {
                this.rowsRemaining = 0;
            }
        }
        public ItemList<SearchRow> GetPendingRows() {
            ItemList<SearchRow> rows = null;
            return rows;
        }
        /// <summary>
        /// Current table name, taken from the resource or record metadata and used for every column
        /// definition.
        /// </summary>
        private string tableName;
        /// <summary>
        /// Suffix of the "appliesto" field checked in the customization branch of HandleField.
        /// </summary>
        private string appliesToSuffix;
        /// <summary>
        /// Set by RequestCustomFields and never cleared.
        /// </summary>
        private bool usingCustomizationRequest;
        /// <summary>
        /// True unless the settings call for label-based column names.
        /// </summary>
        private bool useInternalNames;
        private bool scanningRows;
        /// <summary>
        /// Cleared when the resource stage fails, which stops LoadMetadata before the custom-field
        /// stages.
        /// </summary>
        private bool loadCustomFields;
        /// <summary>
        /// Null until a scanned row arrives; while null, no resource columns are filtered and no
        /// sampled columns are added.
        /// </summary>
        private ConnectionStringDictionary keyIndex;
        /// <summary>
        /// Sample values by field name.
        /// </summary>
        private ConnectionStringDictionary fieldValues;
        /// <summary>
        /// Sample values keyed by field name, "+_+" and the value, so each distinct value is kept
        /// once.
        /// </summary>
        private ConnectionStringDictionary fieldTypes;
        /// <summary>
        /// Lowercase names of the columns already defined or deliberately excluded.
        /// </summary>
        private ItemList<string> addedColumns;
        /// <summary>
        /// Names already in use, which QueryHelpers.UniqueName takes into account when it derives
        /// label-based names.
        /// </summary>
        private LookupTable<string, string> nameMap;
        /// <summary>
        /// Offset of the next scan page, advanced by FetchNextPage.
        /// </summary>
        private int rowOffset;
        public MetadataCatalogReader() {
            this.tableName = null;
            this.appliesToSuffix = null;
            this.usingCustomizationRequest = false;
            this.useInternalNames = true;
            this.scanningRows = false;
            this.loadCustomFields = true;
            this.keyIndex = null;
            this.fieldValues = new ConnectionStringDictionary();
            this.fieldTypes = new ConnectionStringDictionary();
            this.addedColumns = new ItemList<string>();
            this.nameMap = new LookupTable<string, string>();
            this.rowOffset = 0;
            return;
        }
        static MetadataCatalogReader() {
            MetadataCatalogReader.InternalIdField = "other:internalid";
            return;
        }
    }
}
