/*
 * Translates parsed SQL statement metadata into NetSuite SOAP search XML fragments: a columns
 * block, a criteria block, a comma-separated join map, a count mode, last-modified bounds and an
 * internal-id value. Callers first register column collections and search metadata under
 * lowercased paths, may load connection settings, and then call Prepare, or call Translate to run
 * Prepare as a dry run that turns any exception into Unsupported. Prepare runs BuildColumns,
 * SetCountMode and BuildCriteria in that order, and the results are read back through the getters.
 * The column and criteria builders read the same two registered tables and share the
 * columnMappings alias table. While the validating flag is set, most unsupported constructs throw;
 * otherwise they are skipped. Separate public entry points build record-ref join columns, period
 * criteria, last-modified bounds and a SearchRow request from the same statement objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
namespace NetSuiteConnector {
    internal partial class SearchQueryBuilder {
        /// <summary>
        /// Passed to FormatDateValue as the first parse flag for date filter values, so it decides
        /// how a literal date is parsed before it is formatted as a UTC-style timestamp.
        /// </summary>
        private bool convertDateTimeToGmt = false;
        /// <summary>
        /// Chooses whether the memorized element that AppendCriteria writes for TransactionAdvanced
        /// searches carries "true" or "false".
        /// </summary>
        private bool requestMemorizedTransactions = false;
        /// <summary>
        /// True only while Translate runs. AddFilter, AppendCriteria and the column builders test
        /// it to decide between throwing on an unsupported construct and skipping that construct,
        /// and Translate relies on those throws to report Unsupported.
        /// </summary>
        private bool validating = false;
        /// <summary>
        /// Overwritten by Translate with statement.IsJoin() and by LoadSettings with the connection
        /// setting. It is passed on as the strict flag of AppendBasicColumns and of the criteria
        /// BuildJoinMap call, so whichever of the two assignments ran last is in effect.
        /// </summary>
        private bool useSelectedColumns = false;
        /// <summary>
        /// Latched to true when a star column appears in the select list, inside a function
        /// argument, or as the lone column of a record-ref join. Nothing here sets it back to false
        /// except SetCountQuery.
        /// </summary>
        private bool countQuery = false;
        /// <summary>
        /// When true, AppendCriteria refuses enum multi-select filters other than the implicit
        /// type, subType and costingMethod filters. It throws while validating and drops the filter
        /// otherwise.
        /// </summary>
        private bool supportEnhancedSql = true;
        /// <summary>
        /// Set by AddFilter from an "internalid = value" comparison and cleared at the end of every
        /// non-negated compound node that AddFilter visits, so it keeps a value only when no such
        /// node is processed after the comparison.
        /// </summary>
        private String internalIdFilter = "";
        /// <summary>
        /// Stays "" until SetCountMode sees a count function, which then sets it to "CountOnly" or
        /// "InlineCount".
        /// </summary>
        private String countMode = "";
        /// <summary>
        /// Written by BuildCriteria, BuildJoin, SetCriteriaXml and BuildPeriodCriteria. In the
        /// period-name case it holds a "periodname:" prefixed marker rather than XML.
        /// </summary>
        private String criteriaXml = "";
        /// <summary>
        /// Fallback returned by GetSearchName when a record's metadata has no other:searchname
        /// attribute. It therefore affects search-kind detection for every table without its own
        /// search name.
        /// </summary>
        private String defaultSearchName = "";
        /// <summary>
        /// Bounds filled by ApplyLastModified from lastmodified or lastmodifieddate comparisons.
        /// Both stay "" when no such comparison parses to a non-empty formatted date.
        /// </summary>
        private String lastModifiedBefore = "";
        private String lastModifiedAfter = "";
        /// <summary>
        /// Split join map that Prepare stores for join statements. Each entry has the form
        /// "table=joinName", and the driving table comes first as "table=basic".
        /// </summary>
        private String[] joinColumns = null;
        /// <summary>
        /// Final columns XML: the wrapped platformSearch:columns block from BuildColumns, the
        /// unwrapped flag elements from BuildRecordColumns, or "" when nothing was emitted.
        /// </summary>
        private String columnsXml = "";
        /// <summary>
        /// Version passed to NetSuiteRequest.FindTableByPath when the predefined date names are
        /// loaded. LoadSettings replaces it only when the connection property is non-empty.
        /// </summary>
        private String netSuiteVersion = "2021_2";
        /// <summary>
        /// Loaded lazily by LoadPredefinedDates on the first BuildCriteria call and kept after
        /// that. FormatDateValue reads it, so BuildCriteria must run before any date value is
        /// formatted.
        /// </summary>
        private ItemList2<String> predefinedDates = null;
        /// <summary>
        /// Column collections keyed by lowercased record path. RegisterRecordType lowercases on
        /// insert, and every lookup here lowercases the table name, so matching ignores case on
        /// both sides.
        /// </summary>
        private LookupTable<String, ColumnCollection> recordTypes = new LookupTable<String, ColumnCollection>();
        /// <summary>
        /// Search metadata keyed by lowercased record path. Its attributes (searchname, searchtype,
        /// iscustomtable, internalid, listname, the join type and name lists) decide search kinds,
        /// implicit filters and which joins are allowed.
        /// </summary>
        private LookupTable<String, RecordMetadata> searchMetadata = new LookupTable<String, RecordMetadata>();
        /// <summary>
        /// Maps "TableName.lowercasedcolumn" to the distinct output aliases requested for that
        /// column. AddColumnMapping fills it and GetSelectedColumns hands it to callers.
        /// </summary>
        private LookupTable<String, ItemList<String>> columnMappings = new LookupTable<String, ItemList<String>>();
        /// <summary>
        /// Runs Prepare in validating mode so that any construct the builders reject raises an
        /// exception, which is caught and reported as Unsupported. validating is cleared after the
        /// try/catch, so later Prepare calls go back to skipping unsupported parts. The dry run
        /// still leaves columnsXml, criteriaXml, columnMappings and countMode filled as side
        /// effects, and it overwrites useSelectedColumns with statement.IsJoin().
        /// </summary>
        public TranslationResult Translate(StatementMetadata statement) {
            validating = true;
            this.useSelectedColumns = statement.IsJoin();
            TranslationResult result = TranslationResult.Supported;
            try {
                this.Prepare(statement);
            } catch(Exception) {
                result = TranslationResult.Unsupported;
            }
            validating = false;
            return result;
        }
        /// <summary>
        /// The order of steps matters. BuildColumns fills columnMappings and may set countQuery,
        /// SetCountMode derives the count mode from the select list, and BuildCriteria loads the
        /// predefined dates before any date filter is formatted. Exceptions from any step propagate
        /// to the caller.
        /// </summary>
        public void Prepare(StatementMetadata statement) {
            this.BuildColumns(statement);
            this.SetCountMode(statement);
            this.BuildCriteria(statement);
            if(statement is JoinStatement) {
                // The join map is rebuilt here with strict checks and split on commas. For
                // example, a driving table Sales joined to alias customer gives
                // "Sales=basic,Customer=customerJoin" when the metadata lists a join name
                // "customerJoin".
                this.joinColumns = StringUtil.Split(this.BuildJoinMap((JoinStatement)statement, "other:joincolumntypes", "other:joincolumnnames", "searchrowbasic", true), ',');
            }
        }
        /// <summary>
        /// Alternate path for record-reference statements. Columns become boolean flag elements for
        /// _internalid columns, and criteria become recordRef lists, so neither columnsXml nor
        /// criteriaXml comes from the search-row builders.
        /// </summary>
        public void BuildJoin(JoinStatement statement) {
            this.BuildRecordColumns(statement);
            this.criteriaXml = BuildRecordRefCriteria(statement);
        }
        /// <summary>
        /// Walks the WHERE tree for last-modified bounds. A null WHERE matches none of the type
        /// tests in CollectLastModified, so nothing is set.
        /// </summary>
        public void ApplyLastModified(StatementMetadata statement) {
            CollectLastModified(statement, statement.GetWhere());
        }
        /// <summary>
        /// The row is put into search mode before the values are added. Selected column values go
        /// in first and WHERE equality values after them, both keyed by lowercased column name.
        /// </summary>
        public SearchRow CreateRequest(StatementMetadata statement, ConfigSource context) {
            SearchRow row = context.CreateSearchRow();
            row.SetSearchMode(true);
            this.AddColumnValues(row, statement);
            this.AddFilterValues(row, statement.GetWhere());
            return row;
        }
        /// <summary>
        /// Lowercasing the key lets BuildColumns and the criteria builders find the collection
        /// regardless of how the table name is cased in the statement.
        /// </summary>
        public void RegisterRecordType(String path, ColumnCollection columns) {
            this.recordTypes.Put(path.ToLower(), columns);
        }
        public void RegisterSearchMetadata(String path, RecordMetadata metadata) {
            this.searchMetadata.Put(path.ToLower(), metadata);
        }
        public String GetColumnsXml() {
            return columnsXml;
        }
        public String GetCriteriaXml() {
            return criteriaXml;
        }
        public String GetCountMode() {
            return countMode;
        }
        public String GetLastModifiedAfter() {
            return lastModifiedAfter;
        }
        public String GetLastModifiedBefore() {
            return lastModifiedBefore;
        }
        public String[] GetJoinColumns() {
            return joinColumns;
        }
        public String GetInternalIdFilter() {
            return internalIdFilter;
        }
        public Boolean IsCountQuery() {
            return countQuery;
        }
        public LookupTable<String, ItemList<String>> GetSelectedColumns() {
            return columnMappings;
        }
        /// <summary>
        /// Must run before Prepare for the settings to take effect. The version string is only
        /// replaced when the connection supplies a non-empty value, and the two flags default to
        /// false and true when the settings are absent.
        /// </summary>
        public void LoadSettings(DataConnection connection) {
            convertDateTimeToGmt = connection.GetBoolSetting("convertdatetimetogmt", false);
            requestMemorizedTransactions = connection.GetBoolSetting(ProviderConstants2.RequestMemorizedTransactionsSetting, false);
            netSuiteVersion = !StringUtil.IsNullOrEmptyText(connection.GetStringProperty(ProviderConstants2.VersionSetting)) ? connection.GetStringProperty(ProviderConstants2.VersionSetting) : netSuiteVersion;
            useSelectedColumns = connection.GetBoolSetting(ProviderConstants2.UseSelectedColumnsSetting, false);
            supportEnhancedSql = connection.GetBoolSetting("supportenhancedsql", true);
        }
        public void SetCriteriaXml(String xml) {
            criteriaXml = xml;
        }
        public void SetDefaultSearchName(String name) {
            defaultSearchName = name;
        }
        public void SetCountQuery(Boolean value) {
            countQuery = value;
        }
        /// <summary>
        /// Builds columnsXml. A single-table statement collects the selected names and hands them
        /// to AppendBasicColumns for one "basic" block. A JoinStatement collects lowercased column
        /// names per table, groups the tables by their join name from the join map, and writes one
        /// platformSearch element per join name. Unsupported join columns from every group are
        /// reported together at the end, and the whole result is wrapped in platformSearch:columns
        /// only when something was emitted.
        /// </summary>
        private void BuildColumns(StatementMetadata statement) {
            String result = "";
            PathTracker columns = new PathTracker();
            PathTracker unsupported = new PathTracker();
            Boolean isCustomTable = false;
            RecordMetadata metadata = null;
            String recordTypeXml = "";
            if(!statement.IsJoin()) {
                ColumnCollection recordColumns = null;
                try {
                    // Lookup failures from either table are rethrown as ConnectorException2 with
                    // code "500" and the original message.
                    recordColumns = this.recordTypes.Get(statement.GetTable().GetName().ToLower());
                    metadata = this.searchMetadata.Get(statement.GetTable().GetName().ToLower());
                } catch(Exception ex) {
                    throw new ConnectorException2("500", StringUtil.GetMessage(ex));
                }
                // A missing iscustomtable attribute counts as false, so no recType element is
                // added for that table.
                isCustomTable = StringUtil.ToBool(metadata.GetAttribute("other:iscustomtable"), false);
                recordTypeXml = "";
                if(isCustomTable) {
                    // Custom record searches need the record type's internal id inside the basic
                    // block. It falls back to an empty id when the metadata has none.
                    recordTypeXml = String.Format("        <platformCommon:recType platformCore:internalId=\"{0}\"/>\r\n", StringUtil.Coalesce(metadata.GetAttribute("other:internalid"), ""));
                }
                ItemList<String> selected = new ItemList<String>();
                foreach(Formula column in statement.GetColumns()) {
                    if(column is FunctionCall) {
                        FunctionCall function = (FunctionCall)column;
                        // While validating, the only function allowed is count with exactly one
                        // argument that is a ColumnReference. Any other function, or count with
                        // other arguments, throws before its columns are collected.
                        if(this.validating && !(StringUtil.EqualsIgnoreCase(column.GetName(), "count") && function.GetArguments().Count() == 1 && function.GetArguments().Get(0) is ColumnReference)) {
                            throw new ConnectorException2("NetsuiteSelect", "Invalid Query. Unrecognized formula selected.");
                        }
                        CollectFunctionColumns(selected, function, statement.GetTable(), statement.IsJoin());
                    }
                    else if(column is StarColumn) {
                        this.countQuery = true;
                    }
                    else if(column is ColumnReference) {
                        selected.Add(column.GetName());
                        // For a single table the mapping key is "Table.column" with the column
                        // name lowercased, and the value is the column's alias without any table
                        // prefix.
                        this.AddColumnMapping(statement.GetTable().GetName() + "." + column.GetName().ToLower(), column.GetAlias());
                    }
                    else if(this.validating) {
                        throw new ConnectorException2("NetsuiteSelect", "Invalid Query. Unrecognized column " + column.GetName() + ".");
                    }
                }
                // The strict flag is useSelectedColumns. When it is set, unselectable columns
                // throw. When it is not, AppendBasicColumns drops the whole basic block if any
                // selected column cannot be emitted.
                AppendBasicColumns(columns, recordColumns, selected, recordTypeXml, "basic", this.useSelectedColumns);
            }
            else if(statement is JoinStatement) {
                // Sorted by lowercased table name. Each list holds that table's distinct
                // lowercased column names.
                SortedDictionary<String, ItemList<String>> tableColumns = new SortedDictionary<String, ItemList<String>>();
                foreach(Formula column in statement.GetColumns()) {
                    if(column is FunctionCall) {
                        if(this.validating) {
                            throw new ConnectorException2("NetsuiteSelect", "Invalid Query. Formulas not available on joins.");
                        }
                        CollectJoinFunctionColumns(statement, tableColumns, (FunctionCall)column, statement.IsJoin());
                    }
                    else if(column is StarColumn) {
                        if(column.GetTable() == null) {
                            // An unqualified * in a join expands to the searchable columns of
                            // every registered record type, with each key resolved to the
                            // statement's table through FindTable.
                            ConnectionStringCursor keys = this.recordTypes.Keys();
                            while(keys.MoveNext()) {
                                String key = (String)keys.Current();
                                this.AddAllSearchColumns(tableColumns, statement.FindTable(key).GetName(), statement.IsJoin(), key);
                            }
                        }
                        else {
                            this.AddAllSearchColumns(tableColumns, column.GetTable().GetName(), statement.IsJoin(), column.GetTable().GetAlias());
                        }
                    }
                    else if(column is ColumnReference && column.GetTable() != null) {
                        // Lowercased names keep the table keys and column entries consistent with
                        // the later recordTypes and tableColumns lookups.
                        String tableName = column.GetTable().GetName().ToLower();
                        if(!tableColumns.ContainsKey(tableName)) {
                            tableColumns.Add(tableName, new ItemList<String>());
                        }
                        if(!tableColumns[tableName].Contains(column.GetName().ToLower())) {
                            tableColumns[tableName].Add(column.GetName().ToLower());
                        }
                        // In joins the mapping value is table-qualified, as "Table.alias", so that
                        // columns from different tables stay apart.
                        this.AddColumnMapping(column.GetTable().GetName() + "." + column.GetName().ToLower(), column.GetTable().GetName() + "." + column.GetAlias());
                    }
                    else if(this.validating) {
                        throw new ConnectorException2("NetsuiteSelect", "Invalid Query. Unrecognized column " + column.GetName() + ".");
                    }
                }
                // Same strict join map as in Prepare. It is rebuilt here because the column
                // grouping below needs the join name of every table.
                String[] joinMap = StringUtil.Split(this.BuildJoinMap((JoinStatement)statement, "other:joincolumntypes", "other:joincolumnnames", "searchrowbasic", true), ',');
                SortedDictionary<String, ItemList<String>> tablesByJoin = new SortedDictionary<String, ItemList<String>>();
                // Each "table=joinName" entry is split at its first '=' and the table is appended
                // under its join name. For example, "S=basic,C=customerJoin,D=customerJoin" groups
                // into basic:[S] and customerJoin:[C,D].
                for(int i = 0; i < joinMap.Length; i++) {
                    String table = joinMap[i].Substring(0, joinMap[i].IndexOf('='));
                    String joinName = joinMap[i].Substring(joinMap[i].IndexOf('=') + 1);
                    ItemList<String> tables = null;
                    if(tablesByJoin.ContainsKey(joinName)) {
                        tables = tablesByJoin[joinName];
                    }
                    else {
                        tables = new ItemList<String>();
                        tablesByJoin.Add(joinName, tables);
                    }
                    tables.Add(table);
                }
                // Join names are visited in SortedDictionary order, so the position of the "basic"
                // block among the join blocks follows the sort of the key strings.
                foreach(String joinName in tablesByJoin.Keys) {
                    ItemList<String> tables = tablesByJoin[joinName];
                    PathTracker joinXml = new PathTracker();
                    SearchKind kind = SearchKind.None;
                    ItemList<String> standardColumns = new ItemList<String>();
                    ItemList<String> customColumns = new ItemList<String>();
                    for(int i = 0; i < tables.Count(); i++) {
                        String table = tables.Get(i);
                        isCustomTable = false;
                        metadata = null;
                        try {
                            metadata = this.searchMetadata.Get(table.ToLower());
                            isCustomTable = StringUtil.ToBool(metadata.GetAttribute("other:iscustomtable"), false);
                        }
                        catch(Exception ex) {
                            throw new ConnectorException2("500", StringUtil.GetMessage(ex));
                        }
                        String searchName = this.GetSearchName(metadata);
                        // The search kind of a join group comes from the first table in the group
                        // that has a search name, and it is only switched for the two advanced
                        // search names checked here.
                        if((kind == SearchKind.None) && !StringUtil.IsNullOrEmptyText(searchName)) {
                            if(searchName.Equals("TransactionSearchAdvanced")) {
                                kind = SearchKind.TransactionAdvanced;
                            }
                            else if(searchName.Equals("ItemSearchAdvanced")) {
                                kind = SearchKind.ItemAdvanced;
                            }
                        }
                        Boolean includeColumns = true;
                        recordTypeXml = "";
                        // The driving table, if custom, gets its recType line added to the
                        // standard columns. A joined custom table instead gets a fixed
                        // customizationRef block with a CustomRecordSearchRowBasic row, and its
                        // own columns are not collected.
                        if(isCustomTable) {
                            if(table.Equals(statement.GetTable().GetName())) {
                                recordTypeXml = String.Format("        <platformCommon:recType platformCore:internalId=\"{0}\"/>\r\n", StringUtil.Coalesce(metadata.GetAttribute("other:internalid"), ""));
                            }
                            else {
                                joinXml.Append("      <platformSearch:" + joinName + ">\r\n");
                                joinXml.Append(String.Format("        <platformCommon:customizationRef platformCore:scriptId=\"{0}\"/>\r\n", StringUtil.Coalesce(metadata.GetAttribute("other:internalid"), ""), StringUtil.Coalesce(metadata.GetAttribute("other:internalid"), "")));
                                joinXml.Append("        <platformCommon:searchRowBasic type=\"platformCommon:CustomRecordSearchRowBasic\"/>\r\n");
                                joinXml.Append("      </platformSearch:" + joinName + ">\r\n");
                                includeColumns = false;
                            }
                        }
                        // Columns are collected only when the query named columns for this table
                        // and a column collection is registered for it. Otherwise the table
                        // contributes nothing beyond a possible customization block.
                        if(includeColumns && tableColumns.ContainsKey(table.ToLower()) && this.recordTypes.ContainsKey(table.ToLower())) {
                            // standardColumns and customColumns are shared by all tables of this
                            // join group. A failure in CollectJoinColumns clears both lists,
                            // including lines added by earlier tables of the same group.
                            CollectJoinColumns(this.recordTypes.Get(table.ToLower()), tableColumns[table.ToLower()], joinName, true, standardColumns, customColumns, unsupported, table);
                            if(!StringUtil.IsNullOrEmptyText(recordTypeXml)) {
                                standardColumns.Add(recordTypeXml);
                            }
                        }
                    }
                    // Transaction and item advanced join blocks always request the type column,
                    // added once when it was not already among the standard lines.
                    if(((kind == SearchKind.TransactionAdvanced) || kind == SearchKind.ItemAdvanced) && !standardColumns.Contains("        <platformCommon:type/>\r\n")) {
                        standardColumns.Add("        <platformCommon:type/>\r\n");
                    }
                    // The opening tag is written lazily before the first line, so a group with no
                    // lines and no customization block produces no element at all.
                    foreach(String line in standardColumns) {
                        if(joinXml.Length() == 0) {
                            joinXml.Append("      <platformSearch:" + joinName + ">\r\n");
                        }
                        joinXml.Append(line);
                    }
                    for(int i = 0; i < customColumns.Count(); i++) {
                        String line = customColumns.Get(i);
                        if(joinXml.Length() == 0) {
                            joinXml.Append("      <platformSearch:" + joinName + ">\r\n");
                        }
                        // Custom field lines are wrapped in a single customFieldList, opened
                        // before the first line and closed after the last one.
                        if(i == 0) {
                            joinXml.Append("        <platformCommon:customFieldList>\r\n");
                        }
                        joinXml.Append(line);
                    }
                    if(customColumns.Count() > 0) {
                        joinXml.Append("        </platformCommon:customFieldList>\r\n");
                    }
                    if(joinXml.Length() > 0) {
                        joinXml.Append("      </platformSearch:" + joinName + ">\r\n");
                    }
                    columns.Append(joinXml);
                }
            }
            // Raised whether or not validating is set, listing every "table.Column" that
            // CollectJoinColumns could not emit across all join groups.
            if(unsupported.Length() > 0) {
                throw ErrorMessages2.CreateException("500", "The columns [{0}] may not be selected in a join query.", unsupported.ToString());
            }
            if(columns.Length() > 0) {
                result = "    <platformSearch:columns>\r\n" + columns.ToString() + "    </platformSearch:columns>";
            }
            this.columnsXml = result;
        }
        /// <summary>
        /// Registers every column of the record that has a non-empty other:searchcolumn attribute
        /// under the lowercased table key, skipping names already listed. When prefixTable is true
        /// the alias is "Table_Column", so Customer.Email maps key "Customer.email" to alias
        /// "Customer_Email". The alias parameter is not read in the body.
        /// </summary>
        private void AddAllSearchColumns(SortedDictionary<String, ItemList<String>> tableColumns, String tableName, Boolean prefixTable, String alias) {
            String key = tableName.ToLower();
            ColumnCollection columns = this.recordTypes.Get(key);
            int i = 0;
            for(; i < columns.Count(); i++) {
                ColumnDefinition2 column = columns.Get(i);
                String name = column.GetName().ToLower();
                if(!StringUtil.IsNullOrEmptyText(column.GetAttribute("other:searchcolumn"))) {
                    if(!tableColumns.ContainsKey(key)) {
                        tableColumns.Add(key, new ItemList<String>());
                    }
                    if(!tableColumns[key].Contains(name)) {
                        tableColumns[key].Add(name);
                    }
                    AddColumnMapping(tableName + "." + name, (prefixTable ? tableName + "_" : "") + column.GetName());
                }
            }
        }
        /// <summary>
        /// Creates the alias list on first use and ignores duplicate aliases. The same column
        /// selected twice under one alias is recorded once, while under two different aliases both
        /// are kept.
        /// </summary>
        private void AddColumnMapping(String key, String alias) {
            ItemList<String> aliases = null;
            if(this.columnMappings.ContainsKey(key)) {
                aliases = this.columnMappings.Get(key);
            }
            else {
                aliases = new ItemList<String>();
                this.columnMappings.Put(key, aliases);
            }
            if(!aliases.Contains(alias)) {
                aliases.Add(alias);
            }
        }
        /// <summary>
        /// Recurses through nested function calls, so COUNT(UPPER(Name)) still adds Name to the
        /// selected list. A star argument sets countQuery. With prefixTable the mapped alias is
        /// "Table.alias"; note the dot here, unlike the underscore used by AddAllSearchColumns. The
        /// selected list may receive the same name more than once.
        /// </summary>
        private void CollectFunctionColumns(ItemList<String> selected, FunctionCall function, ColumnDescriptor table, Boolean prefixTable) {
            for(int i = 0; i < function.GetArguments().Count(); i++) {
                if(function.GetArguments().Get(i) is FunctionCall) {
                    this.CollectFunctionColumns(selected, (FunctionCall)function.GetArguments().Get(i), table, prefixTable);
                }
                else if(function.GetArguments().Get(i) is StarColumn) {
                    this.countQuery = true;
                }
                else if(function.GetArguments().Get(i) is ColumnReference) {
                    ColumnReference column = (ColumnReference)function.GetArguments().Get(i);
                    selected.Add(column.GetName());
                    this.AddColumnMapping(table.GetName() + "." + column.GetName().ToLower(), (prefixTable ? table.GetName() + "." : "") + column.GetAlias());
                }
            }
        }
        /// <summary>
        /// Join counterpart of CollectFunctionColumns. Only column references that carry a table
        /// are collected, keyed by the table name as returned. The alias mapping is recorded only
        /// the first time a column appears for that table.
        /// </summary>
        private void CollectJoinFunctionColumns(StatementMetadata statement, SortedDictionary<String, ItemList<String>> tableColumns, FunctionCall function, Boolean prefixTable) {
            for(int i = 0; i < function.GetArguments().Count(); i++) {
                if(function.GetArguments().Get(i) is FunctionCall) {
                    this.CollectJoinFunctionColumns(statement, tableColumns, (FunctionCall)function.GetArguments().Get(i), prefixTable);
                }
                else if(function.GetArguments().Get(i) is ColumnReference) {
                    Formula column = (Formula)function.GetArguments().Get(i);
                    if(column.GetTable() != null) {
                        String tableName = column.GetTable().GetName();
                        if(!tableColumns.ContainsKey(tableName)) {
                            tableColumns.Add(tableName, new ItemList<String>());
                        }
                        String columnName = column.GetName().ToLower();
                        if(!tableColumns[tableName].Contains(columnName)) {
                            tableColumns[tableName].Add(columnName);
                            this.AddColumnMapping(column.GetTable().GetName() + "." + column.GetName().ToLower(), (prefixTable ? column.GetTable().GetName() + "." : "") + column.GetAlias());
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Writes one platformSearch element named searchName. Each selected name is resolved with
        /// TypeMapper.FindColumn. Standard columns become empty platformCommon elements named after
        /// their search column, and custom ones become customField entries collected separately and
        /// appended after them. Names that resolve to no column are ignored. If any resolved column
        /// cannot be emitted, strict mode throws with the list of names, and otherwise everything
        /// written to output is discarded with SetLength(0).
        /// </summary>
        private static void AppendBasicColumns(PathTracker output, ColumnCollection columns, ItemList<String> selected, String recordTypeXml, String searchName, Boolean strict) {
            ItemList2<String> added = new ItemList2<String>();
            PathTracker customFields = new PathTracker();
            Boolean allIncluded = true;
            ItemList<String> unselectable = new ItemList<String>();
            foreach(String name in selected) {
                ColumnDefinition2 column = TypeMapper.FindColumn(name, columns);
                if(column != null) {
                    string searchColumn = column.GetAttribute("other:searchcolumn");
                    bool isCustom = StringUtil.ToBool(column.GetAttribute("other:iscustom"), false);
                    // Reached when the column has no search column or when its lowercased name is
                    // already in added. A non-empty search column that is already in added is
                    // skipped with no effect.
                    if(StringUtil.IsNullOrEmptyText(searchColumn) || added.Contains(column.GetName().ToLower())) {
                        if(!StringUtil.IsNullOrEmptyText(searchColumn) && added.Contains(searchColumn)) {
                            continue;
                        }
                        // The unselectable names are deduplicated and thrown together after the
                        // loop. allIncluded is cleared in both modes, so a non-strict call ends by
                        // discarding the block.
                        if(strict) {
                            if(!unselectable.Contains(column.GetName())) {
                                unselectable.Add(column.GetName());
                            }
                        }
                        allIncluded = false;
                    }
                    else {
                        // The opening tag and the optional recType line are written lazily before
                        // the first emitted column, so a selection with nothing emitted leaves
                        // output empty.
                        if(output.Length() == 0) {
                            output.Append("      <platformSearch:" + searchName + ">\r\n");
                            output.Append(recordTypeXml);
                        }
                        if(isCustom) {
                            string selectType = StringUtil.Coalesce(column.GetAttribute("other:selecttype"), "");
                            string internalId = searchColumn;
                            if(customFields.Length() == 0) {
                                customFields.Append("        <platformCommon:customFieldList>\r\n");
                            }
                            // For custom fields the search column value is used as the internalId,
                            // and the other:selecttype attribute, or "" when absent, becomes the
                            // xsi:type suffix.
                            customFields.Append(String.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"/>\r\n", internalId, selectType));
                            added.Add(searchColumn);
                        }
                        else {
                            output.Append(String.Format("        <platformCommon:{0}/>\r\n", searchColumn));
                            added.Add(searchColumn);
                        }
                    }
                }
            }
            // The names are joined with commas, for example "[Foo,Bar]", and raised with code
            // "500" even when not validating.
            if(unselectable.Count() > 0) {
                PathTracker names = new PathTracker();
                foreach(String name in unselectable) {
                    names.Append(((names.Length() > 0) ? "," : "") + name);
                }
                throw ErrorMessages2.CreateException("500", "The column(s) [{0}] may not be selected from NetSuite.", names.ToString());
            }
            // The custom field list is closed and appended after the standard elements, then the
            // element is closed, but only when something was opened.
            if(allIncluded) {
                if(customFields.Length() > 0) {
                    customFields.Append("        </platformCommon:customFieldList>\r\n");
                }
                output.Append(customFields.ToString());
                if(output.Length() > 0) {
                    output.Append("      </platformSearch:" + searchName + ">\r\n");
                }
            }
            else {
                output.SetLength(0);
            }
        }
        /// <summary>
        /// Walks every column of the record in collection order rather than the selected names. An
        /// empty selected list therefore means every standard search column of the table. Standard
        /// lines and custom lines are appended to the caller's shared lists with exact-text
        /// deduplication. A selected column that cannot be emitted is reported as "table.Column"
        /// when report is true, and both shared lists are then cleared.
        /// </summary>
        private static void CollectJoinColumns(ColumnCollection columns, ItemList<String> selected, String joinName, Boolean report, ItemList<String> standardLines, ItemList<String> customLines, PathTracker unsupported, String table) {
            ItemList2<String> added = new ItemList2<String>();
            Boolean allIncluded = true;
            for(int i = 0; i < columns.Count(); i++) {
                ColumnDefinition2 column = columns.Get(i);
                string searchColumn = column.GetAttribute("other:searchcolumn");
                // Falls into the first branch when the column has no search column, is custom, is
                // not selected (with a non-empty selection), or its search column was already
                // added. Only the remaining case, a standard selected column, goes to the else
                // branch below.
                if(StringUtil.IsNullOrEmptyText(searchColumn) || StringUtil.ToBool(column.GetAttribute("other:iscustom"), false) || ((selected.Count() != 0) && !selected.Contains(column.GetName().ToLower())) || added.Contains(searchColumn)) {
                    // A selected custom column with a search column not yet added becomes a
                    // customField line. The search column value is the internalId and
                    // other:selecttype is the xsi:type suffix.
                    if(!StringUtil.IsNullOrEmptyText(searchColumn) && selected.Contains(column.GetName().ToLower()) && StringUtil.ToBool(column.GetAttribute("other:iscustom"), false) && !added.Contains(searchColumn)) {
                        string selectType = StringUtil.Coalesce(column.GetAttribute("other:selecttype"), "");
                        string line = String.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"/>\r\n", searchColumn, selectType);
                        if(!(customLines.Contains(line))) {
                            customLines.Add(line);
                        }
                        added.Add(searchColumn);
                    }
                    else {
                        // A search column already emitted for this table is a repeat, so the
                        // column is neither reported nor counted as a failure.
                        if(!StringUtil.IsNullOrEmptyText(searchColumn) && added.Contains(searchColumn)) {
                            continue;
                        }
                        // Only columns the query actually named count as failures. Unselected
                        // columns without search columns are ignored.
                        if(selected.Contains(column.GetName().ToLower())) {
                            if(report) {
                                if(unsupported.Length() > 0) {
                                    unsupported.Append(", ");
                                }
                                unsupported.Append(table + "." + column.GetName());
                            }
                            allIncluded = false;
                        }
                    }
                }
                else {
                    string line = String.Format("        <platformCommon:{0}/>\r\n", searchColumn);
                    if(!(standardLines.Contains(line))) {
                        standardLines.Add(line);
                    }
                    added.Add(searchColumn);
                }
            }
            // All-or-nothing per call: one unsupported selected column clears both shared lists,
            // so the group falls back to whatever the later tables add.
            if(!(allIncluded)) {
                standardLines.Clear();
                customLines.Clear();
            }
        }
        /// <summary>
        /// Returns "" when the statement has no joins. Otherwise the driving table's metadata must
        /// hold two comma lists of equal length, join types and join names, read from the attribute
        /// names passed in (the column or the criteria variants). The result starts with
        /// "Table=basic" and adds "JoinedTable=joinName" for each LEFT OUTER or CROSS join whose
        /// alias matches an entry. In strict mode child tables, custom record joins and unmatched
        /// joins throw, while non-strict calls leave unmatched joins out.
        /// </summary>
        private String BuildJoinMap(JoinStatement statement, String typesAttribute, String namesAttribute, String suffix, Boolean strict) {
            String map = "";
            if(statement.GetJoins().Count() > 0) {
                RecordMetadata metadata = null;
                try {
                    metadata = this.searchMetadata.Get(statement.GetTable().GetName().ToLower());
                }
                catch(Exception ex) {
                    throw new ConnectorException2("500", StringUtil.GetMessage(ex));
                }
                // Metadata with a non-empty other:listname marks the table as a child table.
                // Strict callers reject it as the driving table, and the same check is applied to
                // each joined table below.
                if(strict && (!StringUtil.IsNullOrEmptyText(metadata.GetAttribute("other:listname")))) {
                    throw ErrorMessages2.CreateException("500", "Joining with a child table is not supported.");
                }
                String[] joinTypes = StringUtil.Split(metadata.GetAttribute(typesAttribute), ',');
                String[] joinNames = StringUtil.Split(metadata.GetAttribute(namesAttribute), ',');
                // A missing list on either side, or an empty one, means the table cannot be joined
                // at all.
                if((((joinTypes == null) || (joinNames == null)) || (joinTypes.Length == 0)) || (joinNames.Length == 0)) {
                    throw ErrorMessages2.CreateException("500", "Joins are not supported for the table {0}.", statement.GetTableName());
                }
                // The two lists are read in parallel by index, so lists of different length are
                // treated as broken metadata.
                if(joinTypes.Length != joinNames.Length) {
                    throw ErrorMessages2.CreateException("500", "There was a problem retrieving join metadata for the {0} table.", statement.GetTableName());
                }
                // Map entries use table names, not aliases, so a table joined twice under two
                // aliases yields two entries with the same table key.
                map += statement.GetTable().GetName() + "=basic";
                foreach(JoinClause join in statement.GetJoins()) {
                    // Any other join type throws even in non-strict mode.
                    if((join.GetJoinType() != JoinType.LeftOuter) && (join.GetJoinType() != JoinType.Cross)) {
                        throw ErrorMessages2.CreateException("500", "Only LEFT OUTER joins or CROSS joins are supported by NetSuite.");
                    }
                    String joinTable = join.GetTable().GetName();
                    String joinAlias = join.GetTable().GetAlias();
                    string joinName = "";
                    RecordMetadata joinMetadata = null;
                    try {
                        joinMetadata = this.searchMetadata.Get(joinTable.ToLower());
                    }
                    catch(Exception ex) {
                        throw new ConnectorException2("500", StringUtil.GetMessage(ex));
                    }
                    if(strict && (!StringUtil.IsNullOrEmptyText(joinMetadata.GetAttribute("other:listname")))) {
                        throw ErrorMessages2.CreateException("500", "Joining with a child table is not supported.");
                    }
                    if(strict && (!StringUtil.IsNullOrEmptyText(joinMetadata.GetAttribute("other:iscustomtable"))) && StringUtil.ToBool(joinMetadata.GetAttribute("other:iscustomtable"), false)) {
                        throw ErrorMessages2.CreateException("500", "Joining to a custom record table is not currently supported.");
                    }
                    for(int i = 0; i < joinTypes.Length; i++) {
                        // Matching is case-insensitive on the alias. With alias "customer" and
                        // suffix "searchrowbasic", an entry matches when its type is
                        // "customersearchrowbasic" or its name is "customerjoin", and the first
                        // matching index wins.
                        if(joinTypes[i].ToLower().Equals(joinAlias.ToLower() + suffix) || joinNames[i].ToLower().Equals(joinAlias.ToLower() + "join")) {
                            joinName = joinNames[i];
                            break;
                        }
                        else if((joinTypes[i].ToLower().Equals("transaction" + suffix) || joinTypes[i].ToLower().Equals("item" + suffix)) && (joinMetadata != null)) {
                            String searchName = this.GetSearchName(joinMetadata);
                            if((searchName.Equals("ItemSearchAdvanced") && joinTypes[i].ToLower().Equals("item" + suffix)) || (searchName.Equals("TransactionSearchAdvanced") && joinTypes[i].ToLower().Equals("transaction" + suffix))) {
                                joinName = joinNames[i];
                                break;
                            }
                        }
                    }
                    if(!joinName.Equals("")) {
                        map = map + "," + joinTable + "=" + joinName;
                    }
                    else {
                        if(strict) {
                            throw ErrorMessages2.CreateException("500", "Unable to find a way to join the {0} table to the {1} table.", statement.GetTableName(), joinAlias);
                        }
                    }
                }
            }
            return map;
        }
        /// <summary>
        /// Any count function in the select list makes this a count query. COUNT(Id) alone gives
        /// "CountOnly", while COUNT(Id), Name gives "InlineCount" because the other column sets
        /// hasOther.
        /// </summary>
        public void SetCountMode(StatementMetadata statement) {
            Boolean hasCount = false;
            Boolean hasOther = false;
            foreach(Formula column in statement.GetColumns()) {
                if((column is FunctionCall) && column.GetName().ToLower().Equals("count")) {
                    hasCount = true;
                }
                else {
                    hasOther = true;
                }
            }
            if(hasCount) {
                this.countMode = ((hasCount && hasOther) == true) ? "InlineCount" : "CountOnly";
            }
        }
        /// <summary>
        /// Predefined date names are loaded first because FormatDateValue, reached from
        /// AppendCriteria, reads them. Plain selects, statements with no columns and joins without
        /// join clauses use the single-record criteria; real joins use per-join criteria.
        /// </summary>
        private void BuildCriteria(StatementMetadata statement) {
            LoadPredefinedDates();
            if((statement is SelectStatement) || statement.GetColumns().Count() == 0 || ((statement is JoinStatement) && ((JoinStatement)statement).GetJoins().Count() == 0)) {
                this.criteriaXml = this.BuildBasicCriteria(statement);
            }
            else if(statement is JoinStatement) {
                this.criteriaXml = this.BuildJoinCriteria((JoinStatement)statement);
            }
        }
        /// <summary>
        /// Builds criteria for the driving table. The search kind comes from the search name.
        /// Implicit filters such as type, costingMethod, subType and recType are added first, and
        /// WHERE comparisons are merged on top. AppendCriteria then writes the elements, and the
        /// advanced kinds are wrapped in a platformSearch:criteria element. The metadata lookup is
        /// not wrapped, so its exceptions reach the caller unchanged.
        /// </summary>
        private String BuildBasicCriteria(StatementMetadata statement) {
            PathTracker result = new PathTracker();
            SortedDictionary<String, SearchFilter> filters = new SortedDictionary<String, SearchFilter>();
            RecordMetadata metadata = this.searchMetadata.Get(statement.GetTable().GetName().ToLower());
            SearchKind kind = this.GetSearchKind(this.GetSearchName(metadata));
            AddImplicitFilters(filters, kind, metadata, statement);
            SortedDictionary<String, SearchFilter> customFilters = new SortedDictionary<String, SearchFilter>();
            PathTracker criteria = new PathTracker();
            // Only search kinds that take field criteria process the WHERE clause here; None and
            // GetAll are handled below.
            if((kind != SearchKind.None) && (kind != SearchKind.GetAll)) {
                // A plain select on a TransactionSearchAdvanced table always adds mainLine = true.
                // This runs after AddImplicitFilters, which never uses the "mainLine" key, so the
                // Add cannot hit a duplicate.
                if((statement is SelectStatement) && StringUtil.EqualsIgnoreCase("TransactionSearchAdvanced", StringUtil.Coalesce(metadata.GetAttribute("other:searchname"), ""))) {
                    SearchFilter mainLine = new SearchFilter("mainLine", "SearchBooleanField", "");
                    mainLine.Values.Add("true");
                    filters.Add("mainLine", mainLine);
                }
                if(statement.GetWhere() != null) {
                    AddFilter(statement.GetWhere(), filters, customFilters, this.recordTypes.Get(statement.GetTable().GetName().ToLower()), statement, false);
                }
                AppendCriteria(criteria, filters, customFilters, kind, "basic");
            }
            else if(kind == SearchKind.GetAll) {
                // With GetAll the WHERE clause is only passed through AddInternalIdFilters, which
                // throws on unsupported shapes while validating.
                if(statement.GetWhere() != null) {
                    AddInternalIdFilters(statement, statement.GetWhere(), filters, statement.GetColumns());
                }
            }
            else if((statement.GetWhere() != null) && validating) {
                throw new ConnectorException2("500", "Invalid query");
            }
            if(criteria.Length() > 0) {
                switch(kind) {
                    case SearchKind.Advanced:
                    case SearchKind.TransactionAdvanced:
                    case SearchKind.ItemAdvanced:
                        // Advanced searches need the criteria element around the search block,
                        // while a Basic search writes its field elements directly.
                        result.Append("    <platformSearch:criteria>\r\n" + criteria + "    </platformSearch:criteria>\r\n");
                        break;
                    case SearchKind.Basic:
                        result.Append(criteria);
                        break;
                }
            }
            return result.ToString();
        }
        /// <summary>
        /// Builds per-join criteria. Comparisons are grouped by the table their column belongs to,
        /// and the criteria join map is built with useSelectedColumns as the strict flag. One
        /// SearchJoinTarget is made per join name, so tables sharing a join name merge their
        /// filters. Each target gets the implicit filters for its table plus that table's
        /// comparisons. The targets are written in join-name order inside a single
        /// platformSearch:criteria element, or the result is "" when nothing was written.
        /// </summary>
        private String BuildJoinCriteria(JoinStatement statement) {
            String result = "";
            PathTracker criteria = new PathTracker();
            SortedDictionary<String, ItemList<FilterComparison>> filtersByTable = new SortedDictionary<String, ItemList<FilterComparison>>();
            if(statement.GetWhere() != null) {
                GroupFiltersByTable(statement, filtersByTable, statement.GetWhere());
            }
            String[] joinMap = StringUtil.Split(this.BuildJoinMap(statement, "other:joincriteriatypes", "other:joincriterianames", "searchbasic", this.useSelectedColumns), ',');
            // The check runs only when more tables carry filters than the join map has entries.
            // For example, filters on three tables with a two-entry map make it search for the
            // table with no entry and throw for it.
            if(filtersByTable.Count > joinMap.Length) {
                foreach(String table in filtersByTable.Keys) {
                    Boolean found = false;
                    for(int i = 0; i < joinMap.Length; i++) {
                        String mappedTable = joinMap[i].Substring(0, joinMap[i].IndexOf('='));
                        if(table.Equals(mappedTable)) {
                            found = true;
                            break;
                        }
                    }
                    if(!found) {
                        throw ErrorMessages2.CreateException("NetSuiteProviderQueryValidation", "Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.", table, statement.GetTableName());
                    }
                }
            }
            SortedDictionary<String, SearchJoinTarget> targets = new SortedDictionary<String, SearchJoinTarget>();
            for(int i = 0; i < joinMap.Length; i++) {
                String table = joinMap[i].Substring(0, joinMap[i].IndexOf('='));
                String joinName = joinMap[i].Substring(joinMap[i].IndexOf('=') + 1);
                RecordMetadata metadata = null;
                try {
                    metadata = this.searchMetadata.Get(table.ToLower());
                }
                catch(Exception ex) {
                    throw new ConnectorException2("500", StringUtil.GetMessage(ex));
                }
                String searchName = this.GetSearchName(metadata);
                if(!StringUtil.IsNullOrEmptyText(searchName)) {
                    SearchJoinTarget target = null;
                    if(targets.ContainsKey(joinName)) {
                        target = targets[joinName];
                    }
                    else {
                        target = new SearchJoinTarget();
                        target.TargetName = joinName;
                        targets.Add(joinName, target);
                    }
                    // Unlike GetSearchKind, any search name that is not transaction or item
                    // advanced is treated here as a generic Advanced search.
                    if(searchName.EndsWith("TransactionSearchAdvanced")) {
                        target.Kind = SearchKind.TransactionAdvanced;
                    }
                    else if(searchName.EndsWith("ItemSearchAdvanced")) {
                        target.Kind = SearchKind.ItemAdvanced;
                    }
                    else {
                        target.Kind = SearchKind.Advanced;
                    }
                    // AddImplicitFilters compares the statement's table name with this table's
                    // metadata name, so only the driving table's custom record type gets a recType
                    // filter.
                    this.AddImplicitFilters(target.Filters, target.Kind, metadata, (StatementMetadata)statement);
                    // The grouping keys are lowercased table names. Only comparisons whose column
                    // side belongs to this table are merged into this target, and
                    // target.JoinFilters receives the custom field filters.
                    if(filtersByTable.ContainsKey(table.ToLower())) {
                        ItemList<FilterComparison> comparisons = filtersByTable[table.ToLower()];
                        if(statement.GetWhere() != null) {
                            foreach(FilterComparison comparison in comparisons) {
                                this.AddFilter(comparison, target.Filters, target.JoinFilters, this.recordTypes.Get(table.ToLower()), statement, false);
                            }
                        }
                    }
                }
            }
            foreach(String joinName in targets.Keys) {
                SearchJoinTarget target = targets[joinName];
                PathTracker targetXml = new PathTracker();
                this.AppendCriteria(targetXml, target.Filters, target.JoinFilters, target.Kind, target.TargetName);
                criteria.Append(targetXml);
            }
            if(criteria.Length() > 0) {
                result = "    <platformSearch:criteria>\r\n" + criteria + "    </platformSearch:criteria>\r\n";
            }
            return result;
        }
        /// <summary>
        /// Adds filters implied by the table's metadata rather than by the WHERE clause.
        /// Transaction or item advanced searches with a search type get it added to an "type" anyOf
        /// filter. Item searches also add the comma-separated costing methods (deduplicated) and
        /// the subtype. A custom table that is the statement's own table gets a recType RecordRef
        /// holding its internal id. Filters already present under these keys are reused, so two
        /// tables sharing one join target both add their search types to one type filter.
        /// </summary>
        private void AddImplicitFilters(SortedDictionary<String, SearchFilter> filters, SearchKind kind, RecordMetadata metadata, StatementMetadata statement) {
            if((kind == SearchKind.TransactionAdvanced || kind == SearchKind.ItemAdvanced) && !StringUtil.IsNullOrEmptyText(this.GetSearchType(metadata))) {
                SearchFilter typeFilter = null;
                if(filters.ContainsKey("type")) {
                    typeFilter = filters["type"];
                }
                else {
                    typeFilter = new SearchFilter("type","SearchEnumMultiSelectField","anyOf");
                    filters.Add("type", typeFilter);
                }
                typeFilter.Values.Add(this.GetSearchType(metadata));
                if(kind == SearchKind.ItemAdvanced) {
                    if(!StringUtil.IsNullOrEmptyText(metadata.GetAttribute("other:costingmethod"))) {
                        SearchFilter costingFilter = null;
                        if(filters.ContainsKey("costingMethod")) {
                            costingFilter = filters["costingMethod"];
                        }
                        else {
                            costingFilter = new SearchFilter("costingMethod","SearchEnumMultiSelectField","anyOf");
                            filters.Add("costingMethod", costingFilter);
                        }
                        // Each comma-separated costing method becomes one anyOf value, skipping
                        // values already present.
                        string[] methods = StringUtil.Split(StringUtil.Coalesce(metadata.GetAttribute("other:costingmethod"), ""), ',');
                        for(int i = 0; i < methods.Length; i++) {
                            if(!costingFilter.Values.Contains(methods[i])) {
                                costingFilter.Values.Add(methods[i]);
                            }
                        }
                    }
                    if(!StringUtil.IsNullOrEmptyText(metadata.GetAttribute("other:subtype"))) {
                        SearchFilter subTypeFilter = null;
                        if(filters.ContainsKey("subType")) {
                            subTypeFilter = filters["subType"];
                        }
                        else {
                            subTypeFilter = new SearchFilter("subType","SearchEnumMultiSelectField","anyOf");
                            filters.Add("subType", subTypeFilter);
                        }
                        subTypeFilter.Values.Add(StringUtil.Coalesce(metadata.GetAttribute("other:subtype"), ""));
                    }
                }
            }
            Boolean isCustomTable = false;
            if(!StringUtil.IsNullOrEmptyText(metadata.GetAttribute("other:iscustomtable"))) {
                isCustomTable = StringUtil.ToBool(metadata.GetAttribute("other:iscustomtable"), false);
            }
            String tableName = statement.GetTableName();
            // The name comparison limits recType to the table the statement selects from; a joined
            // custom table does not get one.
            if(TextSlicer.AreEqual(tableName, metadata.GetName()) && isCustomTable) {
                SearchFilter recordTypeFilter = null;
                if(filters.ContainsKey("recType")) {
                    recordTypeFilter = filters["recType"];
                }
                else {
                    recordTypeFilter = new SearchFilter("recType", "RecordRef", "");
                    filters.Add("recType", recordTypeFilter);
                }
                recordTypeFilter.InternalIds.Add(StringUtil.Coalesce(metadata.GetAttribute("other:internalid"), ""));
            }
        }
        /// <summary>
        /// Turns a WHERE subtree into SearchFilter entries keyed by lowercased field name, in the
        /// standard dictionary or the custom one. AND nodes recurse into both children, NOT nodes
        /// flip negate, and each comparison must pair a column with a literal or a list. The
        /// column's criteria attributes give the field name, type and reference kind. Repeated
        /// comparisons on one field merge into a multi-value, two-operator or range filter. Every
        /// rejection throws while validating and otherwise returns, leaving that comparison out.
        /// </summary>
        private void AddFilter(NetSuiteConnector.SearchFilter filter, SortedDictionary<String, SearchFilter> standardFilters, SortedDictionary<String, SearchFilter> customFilters, ColumnCollection columns, StatementMetadata statement, Boolean negate) {
            if(filter is CompoundFilterNode) {
                // A negated compound node returns before its children are added and before
                // internalIdFilter is cleared.
                if(negate) {
                    if(this.validating) {
                        throw new ConnectorException2("500", "Invalid Query. Using NOT (a AND b) is not supported.");
                    }
                    return;
                }
                CompoundFilterNode node = (CompoundFilterNode)filter;
                if(node.GetOperator() == BoolOperator.And) {
                    if(node.GetLeft() != null) {
                        AddFilter(node.GetLeft(), standardFilters, customFilters, columns, statement, negate);
                    }
                    if(node.GetRight() != null) {
                        AddFilter(node.GetRight(), standardFilters, customFilters, columns, statement, negate);
                    }
                }
                else if(this.validating) {
                    throw new ConnectorException2("500", "Invalid Query. Using OR in the filter is not supported.");
                }
                this.internalIdFilter = "";
            }
            else if(filter is UnaryExpression) {
                // Each unary expression flips negate, so NOT NOT x is handled like x.
                AddFilter(((UnaryExpression)filter).GetOperand(), standardFilters, customFilters, columns, statement, !negate);
            }
            else if(filter is FilterComparison) {
                FilterComparison comparison = (FilterComparison)filter;
                SearchOperand left = new SearchOperand();
                SearchOperand right = new SearchOperand();
                if(comparison.GetLeft() is ColumnReference) {
                    left = this.ToOperand(statement, (ColumnReference)comparison.GetLeft());
                }
                else if(comparison.GetLeft() is ReferenceValue) {
                    left = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetLeft(), new SearchOperand());
                }
                if(comparison.GetRight() is ColumnReference) {
                    right = this.ToOperand(statement, (ColumnReference)comparison.GetRight());
                }
                else if(comparison.GetRight() is ReferenceValue) {
                    right = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetRight(), new SearchOperand());
                }
                else if(comparison.GetRight() is ValueList) {
                    right = (SearchOperand)TypeMapper.FromList((ValueList)comparison.GetRight(), new SearchOperand());
                }
                Boolean supported = false;
                // The accepted shapes are column op literal, column op list, and literal op
                // column. Column op column, and anything involving other expressions, is
                // unsupported.
                if((((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ReferenceValue)) || ((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ValueList))) || ((comparison.GetRight() is ColumnReference) && (comparison.GetLeft() is ReferenceValue))) {
                    supported = true;
                }
                ComparisonOperator op = comparison.GetOperator();
                // A literal on the left is swapped to the right so the column is always the left
                // operand, and the ordering operators are remapped with the table below before the
                // search operator is chosen.
                if(((comparison.GetRight() is ColumnReference) && (comparison.GetLeft() is ReferenceValue))) {
                    SearchOperand swap = left;
                    left = right;
                    right = swap;
                    if(op == ComparisonOperator.GreaterThan) {
                        op = ComparisonOperator.LessThanOrEqual;
                    }
                    else if(op == ComparisonOperator.LessThan) {
                        op = ComparisonOperator.GreaterThanOrEqual;
                    }
                    else if(op == ComparisonOperator.LessThanOrEqual) {
                        op = ComparisonOperator.GreaterThan;
                    }
                    else if(op == ComparisonOperator.GreaterThanOrEqual) {
                        op = ComparisonOperator.LessThan;
                    }
                }
                // Records the value of an internalid equality. This happens before the later field
                // checks, so the value is kept even when the comparison is rejected further down.
                if((supported && op == ComparisonOperator.Equal && left.Kind == TypeMapper.OperandKind.Column && StringUtil.EqualsIgnoreCase(left.Value, "internalid"))) {
                    this.internalIdFilter = right.Value;
                }
                if(supported == false) {
                    if(this.validating) {
                        throw new ConnectorException2("500", "Unsupported query.");
                    }
                    return;
                }
                ColumnDefinition2 column = null;
                // A failure to resolve the column name against the table's columns is treated as
                // an unsupported filter rather than propagated.
                try {
                    column = TypeMapper.FindColumn(left.Value, columns);
                }
                catch(Exception) {
                    if(this.validating) {
                        throw new ConnectorException2("500", "Invalid Query.");
                    }
                    return;
                }
                String fieldName = "";
                // Custom fields are addressed by their internal column name and standard fields by
                // their criteria column name. Both default to "" and are rejected below when
                // empty.
                Boolean isCustom = StringUtil.ToBool(column.GetAttribute("other:iscustom"), false);
                if(isCustom == true) {
                    fieldName = StringUtil.Coalesce(column.GetAttribute("other:internalcolumnname"), "");
                }
                else {
                    fieldName = StringUtil.Coalesce(column.GetAttribute("other:criteriacolumnname"), "");
                }
                String fieldType = StringUtil.Coalesce(column.GetAttribute("other:criteriatype"), ""), refField = "";
                SortedDictionary<String, SearchFilter> target;
                if(isCustom) {
                    fieldName = fieldName.ToLower();
                    target = customFilters;
                    // Custom multi-select names may carry a reference suffix. ".internalid" and
                    // ".externalid" are 11 characters and ".typeid" is 7; the suffix is stripped
                    // and selects the reference kind. Without a suffix the values are matched by
                    // name, so "custentity_x.externalid" becomes field "custentity_x" with
                    // refField "externalid".
                    if(TextSlicer.AreEqual(fieldType, "SearchMultiSelectCustomField")) {
                        if(fieldName.ToLower().EndsWith(".internalid")) {
                            fieldName = TextSlicer.Substring(fieldName, 0, fieldName.Length - 11);
                            refField = "internalid";
                        }
                        else if(fieldName.ToLower().EndsWith(".externalid")) {
                            fieldName = TextSlicer.Substring(fieldName, 0, fieldName.Length - 11);
                            refField = "externalid";
                        }
                        else if(fieldName.ToLower().EndsWith(".typeid")) {
                            fieldName = TextSlicer.Substring(fieldName, 0, fieldName.Length - 7);
                            refField = "typeid";
                        }
                        else {
                            refField = "name";
                        }
                    }
                }
                else {
                    target = standardFilters;
                    // A standard criteria name may hold the reference kind after a comma or a dot.
                    // For example "entity.externalId" becomes field "entity" with refField
                    // "externalId". Without either separator the kind defaults to internalId.
                    if(fieldName.IndexOf(',') > 0) {
                        refField += TextSlicer.Substring(fieldName, fieldName.IndexOf(',') + 1);
                        fieldName = TextSlicer.Substring(fieldName, 0, fieldName.IndexOf(','));
                    }
                    if(fieldName.IndexOf('.') > 0) {
                        refField += TextSlicer.Substring(fieldName, fieldName.IndexOf('.') + 1);
                        fieldName = TextSlicer.Substring(fieldName, 0, fieldName.IndexOf('.'));
                    }
                    if(refField.Equals("")) {
                        refField = "internalId";
                    }
                }
                // A column without a criteria type or field name cannot be filtered on.
                if(StringUtil.IsNullOrEmptyText(fieldType) || StringUtil.IsNullOrEmptyText(fieldName)) {
                    if(this.validating) {
                        throw new ConnectorException2("500", "Invalid Query. The column " + fieldName + " may not be used in the filter.");
                    }
                    return;
                }
                // While validating, an addressLabel filter is refused when customer address book
                // metadata is registered, because the response would need further filtering.
                if(TextSlicer.AreEqual(fieldName, "addressLabel") && this.validating && this.searchMetadata.ContainsKey("customer_addressbooklist")) {
                    throw new ConnectorException2("500", "While address label can be supported, the response is a superset and must be filtered.");
                }
                SearchFilter searchFilter = null;
                // A second comparison on the same boolean or string field cannot be merged and is
                // rejected. Any other field type reuses the existing filter so that multi-values,
                // ranges or second operators accumulate.
                if(target.ContainsKey(fieldName.ToLower())) {
                    if(TextSlicer.AreEqual(fieldType, "SearchBooleanField") || TextSlicer.AreEqual(fieldType, "SearchStringField")) {
                        supported = false;
                    }
                    else {
                        searchFilter = target[fieldName.ToLower()];
                    }
                }
                else {
                    searchFilter = new SearchFilter();
                }
                if(supported == false) {
                    if(this.validating) {
                        throw new ConnectorException2("500", "Invalid Query. Criteria is not supported.");
                    }
                    return;
                }
                // Numeric and date fields need a non-empty value. For a list, checking stops at
                // the first empty entry and supported then stays false.
                if(right.Values != null) {
                    foreach(String value in right.Values) {
                        if(supported == true) {
                            supported = HasRequiredValue(fieldType, value);
                        }
                    }
                }
                else {
                    supported = HasRequiredValue(fieldType, right.Value);
                }
                if(StringUtil.IsNullOrEmptyText(searchFilter.FieldName)) {
                    searchFilter.FieldName = fieldName;
                }
                // Range comparisons on internalId are rewritten to the numeric internalIdNumber
                // field as a SearchLongField, since only that field takes ordering operators.
                if(StringUtil.EqualsIgnoreCase(fieldName, "internalId")) {
                    if(op == ComparisonOperator.GreaterThan || op == ComparisonOperator.GreaterThanOrEqual || op == ComparisonOperator.LessThan || op == ComparisonOperator.LessThanOrEqual) {
                        searchFilter.FieldName = "internalIdNumber";
                        searchFilter.FieldType = fieldType = "SearchLongField";
                    }
                }
                // An empty operator means the field type has no mapping for this comparison.
                // "boolean" is a marker meaning the element takes no operator attribute.
                String searchOperator = GetSearchOperator(fieldType, op, right.Value, searchFilter.FieldName, negate);
                if(searchOperator.Equals("")) {
                    supported = false;
                }
                else if(searchOperator.Equals("boolean")) {
                    searchOperator = "";
                }
                if(supported == false) {
                    if(validating) {
                        throw new ConnectorException2("500", "Invalid Query. Criteria is not supported.");
                    }
                    return;
                }
                // FieldType must be set here, before the Add calls below, because
                // SearchFilter.AddValues decides from FieldType whether to split comma-separated
                // values.
                searchFilter.FieldType = fieldType;
                String value1 = right.Value;
                // For LIKE and CONTAINS, one leading and one trailing percent sign are removed:
                // "%abc%" becomes "abc" and "abc%" becomes "abc". A lone "%" is kept because of
                // the length checks. The contains or startsWith choice was already made from the
                // original value.
                if((((comparison.GetOperator() == ComparisonOperator.Like) || (comparison.GetOperator() == ComparisonOperator.Contains)))) {
                    if(((value1.IndexOf('%') == 0 && value1.Length > 1))) {
                        value1 = TextSlicer.Substring(value1, 1);
                    }
                    if(((value1.LastIndexOf('%') == (value1.Length - 1) && value1.Length > 1))) {
                        value1 = TextSlicer.Substring(value1, 0, value1.Length - 1);
                    }
                }
                // Every comparison on one multi-select field must use the same operator. The
                // mismatch error is raised even outside validating mode.
                if(TextSlicer.AreEqual(fieldType, "SearchEnumMultiSelectField") || TextSlicer.AreEqual(fieldType, "SearchMultiSelectField") || TextSlicer.AreEqual(fieldType, "SearchEnumMultiSelectCustomField") || TextSlicer.AreEqual(fieldType, "SearchMultiSelectCustomField")) {
                    if(!StringUtil.IsNullOrEmptyText(searchFilter.Operator) && !searchFilter.Operator.Equals(searchOperator)) {
                        throw ErrorMessages2.CreateException("NetSuiteProviderQueryValidation", "Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.", fieldName);
                    }
                    searchFilter.Operator = searchOperator;
                    if(fieldType.Equals("SearchEnumMultiSelectField") || TextSlicer.AreEqual(fieldType, "SearchEnumMultiSelectCustomField")) {
                        if(right.Values == null) {
                            searchFilter.Values.Add(right.Value);
                        }
                        else {
                            // An IN list replaces the whole value list, including any values
                            // already placed there by implicit filters.
                            searchFilter.Values = right.Values;
                        }
                    }
                    else if(right.Values != null) {
                        foreach(String value in right.Values) {
                            // List values are routed by reference kind into internal ids, external
                            // ids, type ids or names. An unknown kind marks the filter
                            // unsupported.
                            if(TextSlicer.AreEqual(refField, "internalId")) {
                                searchFilter.InternalIds.Add(value);
                            }
                            else if(TextSlicer.AreEqual(refField, "externalId")) {
                                searchFilter.ExternalIds.Add(value);
                            }
                            else if(TextSlicer.AreEqual(refField, "type") || TextSlicer.AreEqual(refField, "typeId")) {
                                searchFilter.TypeIds.Add(value);
                            }
                            else if(TextSlicer.AreEqual(refField, "name")) {
                                searchFilter.Names.Add(value);
                            }
                            else {
                                supported = false;
                            }
                        }
                    }
                    else {
                        // A single value goes through the Add methods, which split a
                        // comma-separated value for multi-select types. For example "1,2" becomes
                        // two internal ids.
                        if(TextSlicer.AreEqual(refField, "internalId")) {
                            searchFilter.AddInternalId(value1);
                        }
                        else if(TextSlicer.AreEqual(refField, "externalId")) {
                            searchFilter.AddExternalId(value1);
                        }
                        else if(TextSlicer.AreEqual(refField, "type") || TextSlicer.AreEqual(refField, "typeId")) {
                            searchFilter.AddTypeId(value1);
                        }
                        else if(TextSlicer.AreEqual(refField, "name")) {
                            searchFilter.AddName(value1);
                        }
                        else {
                            supported = false;
                        }
                    }
                }
                else {
                    // Scalar fields hold at most two comparisons, one primary and one secondary
                    // operator with one value each. A third comparison marks the filter
                    // unsupported.
                    if(StringUtil.IsNullOrEmptyText(searchFilter.Operator)) {
                        searchFilter.Operator = searchOperator;
                        searchFilter.Values.Add(value1);
                    }
                    else if(StringUtil.IsNullOrEmptyText(searchFilter.SecondaryOperator)) {
                        searchFilter.SecondaryOperator = searchOperator;
                        searchFilter.Values.Add(value1);
                    }
                    else {
                        supported = false;
                    }
                }
                if(!StringUtil.IsNullOrEmptyText(searchFilter.SecondaryOperator)) {
                    // Two numeric comparisons in opposite directions become "between", with the
                    // values sorted ascending. For example Amount < 100 AND Amount >= 10 first
                    // holds lessThan and greaterThanOrEqualTo with [100, 10], then becomes between
                    // [10, 100]. Two comparisons in the same direction are unsupported.
                    if(TextSlicer.AreEqual(fieldType, "SearchLongField") || TextSlicer.AreEqual(fieldType, "SearchLongCustomField") || TextSlicer.AreEqual(fieldType, "SearchTextNumberField") || TextSlicer.AreEqual(fieldType, "SearchTextNumberCustomField") || TextSlicer.AreEqual(fieldType, "SearchDoubleField") || TextSlicer.AreEqual(fieldType, "SearchDoubleCustomField")) {
                        if((((searchFilter.Operator.Equals("greaterThan") || searchFilter.Operator.Equals("greaterThanOrEqualTo")) && (searchFilter.SecondaryOperator.Equals("lessThan") || searchFilter.SecondaryOperator.Equals("lessThanOrEqualTo"))) || ((searchFilter.Operator.Equals("lessThan") || searchFilter.Operator.Equals("lessThanOrEqualTo")) && (searchFilter.SecondaryOperator.Equals("greaterThan") || searchFilter.SecondaryOperator.Equals("greaterThanOrEqualTo"))))) {
                            searchFilter.Operator = "between";
                            Double first = Double.Parse(searchFilter.Values.Get(0));
                            Double second = Double.Parse(searchFilter.Values.Get(1));
                            if(first > second) {
                                searchFilter.Values.Set(0, "" + second);
                                searchFilter.Values.Set(1, "" + first);
                            }
                        }
                        else {
                            supported = false;
                        }
                    }
                    else if(TextSlicer.AreEqual(fieldType, "SearchDateField") || TextSlicer.AreEqual(fieldType, "SearchDateCustomField")) {
                        // Two date comparisons in opposite directions become "within". An
                        // exclusive "after" bound is moved one day later and an exclusive "before"
                        // bound one day earlier, so "after day D" starts at day D+1. Unshifted
                        // texts out of order are swapped back, and shifted dates are rewritten in
                        // ascending order with the fixed timestamp format.
                        if((((searchFilter.Operator.Equals("after") || searchFilter.Operator.Equals("onOrAfter")) && (searchFilter.SecondaryOperator.Equals("before") || searchFilter.SecondaryOperator.Equals("onOrBefore"))) || ((searchFilter.Operator.Equals("before") || searchFilter.Operator.Equals("onOrBefore")) && (searchFilter.SecondaryOperator.Equals("after") || searchFilter.SecondaryOperator.Equals("onOrAfter"))))) {
                            String firstText = searchFilter.Values.Get(0);
                            String secondText = searchFilter.Values.Get(1);
                            DateTimeValue first = DateTimeValue.Parse(firstText, false, true).ToDate();
                            DateTimeValue second = DateTimeValue.Parse(secondText, false, true).ToDate();
                            Boolean shifted = false;
                            if(searchFilter.Operator.Equals("after")) {
                                first.AddDays(1);
                                shifted = true;
                            }
                            else if(searchFilter.Operator.Equals("before")) {
                                first.AddDays(-1);
                                shifted = true;
                            }
                            if(searchFilter.SecondaryOperator.Equals("after")) {
                                second.AddDays(1);
                                shifted = true;
                            }
                            else if(searchFilter.SecondaryOperator.Equals("before")) {
                                second.AddDays(-1);
                                shifted = true;
                            }
                            searchFilter.Operator = "within";
                            if((shifted == false && StringUtil.Compare(first.GetTicks(), second.GetTicks()) > 0)) {
                                searchFilter.Values.Set(0, secondText);
                                searchFilter.Values.Set(1, firstText);
                            }
                            else if((shifted == true && StringUtil.Compare(first.GetTicks(), second.GetTicks()) > 0)) {
                                searchFilter.Values.Set(0, second.Format("yyyy-MM-dd'T'HH:mm:ssZ"));
                                searchFilter.Values.Set(1, first.Format("yyyy-MM-dd'T'HH:mm:ssZ"));
                            }
                            else if((shifted == true && StringUtil.Compare(first.GetTicks(), second.GetTicks()) <= 0)) {
                                searchFilter.Values.Set(0, first.Format("yyyy-MM-dd'T'HH:mm:ssZ"));
                                searchFilter.Values.Set(1, second.Format("yyyy-MM-dd'T'HH:mm:ssZ"));
                            }
                        }
                        else {
                            supported = false;
                        }
                    }
                }
                // New filters are stored only when supported. A filter reused from the dictionary
                // was modified in place above and stays there either way.
                if(supported == true && !target.ContainsKey(fieldName.ToLower())) {
                    target.Add(fieldName.ToLower(), searchFilter);
                }
            }
            else if(this.validating) {
                throw new ConnectorException2("500", "Invalid query.");
            }
        }
        /// <summary>
        /// Resolves the column's table alias through the statement and falls back to the raw alias
        /// when that gives nothing. The operand value is the name of the matching statement column
        /// when one is found, otherwise the reference's own name.
        /// </summary>
        private SearchOperand ToOperand(StatementMetadata statement, ColumnReference column) {
            SearchOperand operand = new SearchOperand();
            operand.Kind = TypeMapper.OperandKind.Column;
            if(column.GetTable() != null) {
                operand.AliasName = statement.ResolveTable(column.GetTableAlias());
                if(StringUtil.IsNullOrEmptyText(operand.AliasName)) {
                    operand.AliasName = column.GetTableAlias();
                }
            }
            Formula match = statement.FindColumn(operand.AliasName, column.GetName());
            if(match != null) {
                operand.Value = match.GetName();
            }
            else {
                operand.Value = column.GetName();
            }
            return operand;
        }
        /// <summary>
        /// Writes the standard filters in key order, then the custom filters inside one
        /// customFieldList. The search element is opened lazily for the advanced and Search kinds,
        /// with a memorized element for TransactionAdvanced, and closed at the end for every kind
        /// except Basic. Filters that lack required reference ids are left out, or throw while
        /// validating.
        /// </summary>
        private void AppendCriteria(PathTracker output, SortedDictionary<String, SearchFilter> standardFilters, SortedDictionary<String, SearchFilter> customFilters, SearchKind kind, String searchName) {
            foreach(KeyValuePair<String, SearchFilter> entry in standardFilters) {
                String key = entry.Key;
                SearchFilter filter = standardFilters[key];
                String fieldType = filter.FieldType;
                // The implicit type, subType and costingMethod filters are exempt. Any other enum
                // multi-select filter is skipped when supportEnhancedSql is on.
                if(supportEnhancedSql && (TextSlicer.AreEqual(fieldType, "SearchEnumMultiSelectField") && !(filter.FieldName.Equals("type") || filter.FieldName.Equals("subType") || filter.FieldName.Equals("costingMethod")))) {
                    if(this.validating) {
                        throw new ConnectorException2("500", "Unable to support enumerations in the filter with SupportEnhancedSQL set to true.");
                    }
                    continue;
                }
                PathTracker fieldXml = new PathTracker();
                Boolean include = true;
                if(output.Length() == 0) {
                    if(kind == SearchKind.Advanced || kind == SearchKind.TransactionAdvanced || kind == SearchKind.ItemAdvanced || kind == SearchKind.Search) {
                        output.Append("      <platformSearch:" + searchName + ">\r\n");
                        if(kind == SearchKind.TransactionAdvanced) {
                            output.Append("        <platformCommon:memorized>\r\n          <platformCore:searchValue>" + ((requestMemorizedTransactions == true) ? "true" : "false") + "</platformCore:searchValue>\r\n        </platformCommon:memorized>\r\n");
                        }
                    }
                }
                // Boolean fields take no operator attribute. RecordRef fields write their own
                // opening tag in the value loop below.
                if(TextSlicer.AreEqual(fieldType, "SearchBooleanField")) {
                    fieldXml.Append(String.Format("        <platformCommon:{0}>\r\n", filter.FieldName));
                }
                else if(!TextSlicer.AreEqual(fieldType, "RecordRef")) {
                    fieldXml.Append(String.Format("        <platformCommon:{0} platformCommon:operator=\"{1}\">\r\n", filter.FieldName, filter.Operator));
                }
                if((TextSlicer.AreEqual(fieldType, "SearchBooleanField") || TextSlicer.AreEqual(fieldType, "SearchStringField") || TextSlicer.AreEqual(fieldType, "SearchEnumMultiSelectField"))) {
                    for(int i = 0; i < filter.Values.Count(); i++) {
                        Object value = filter.Values.Get(i);
                        // Each value is XML-escaped, and a null entry becomes an empty searchValue
                        // element.
                        if(value != null) {
                            fieldXml.Append(String.Format("          <platformCore:searchValue>{0}</platformCore:searchValue>\r\n", StringUtil.EscapeXml(filter.Values.Get(i))));
                        }
                        else {
                            fieldXml.Append("          <platformCore:searchValue/>\r\n");
                        }
                    }
                }
                else if(TextSlicer.AreEqual(fieldType, "SearchMultiSelectField")) {
                    // The number of searchValue elements is the larger of the internal and
                    // external id counts, with type ids and names paired by index. For example,
                    // two internal ids and one external id give two elements, the second without
                    // an external id. A count of zero excludes the filter. While validating, more
                    // type ids or names than that count also exclude it.
                    int count = ((filter.ExternalIds.Count() > filter.InternalIds.Count()) ? filter.ExternalIds.Count() : filter.InternalIds.Count());
                    if(!(count > 0 && (count >= filter.TypeIds.Count() || !this.validating) && (count >= filter.Names.Count() || !this.validating))) {
                        include = false;
                    }
                    for(int i = 0; i < count; i++) {
                        String internalId = ((filter.InternalIds.Count() > i) ? "platformCore:internalId=\"" + StringUtil.EscapeXml(filter.InternalIds.Get(i)) + "\" " : "");
                        String externalId = ((filter.ExternalIds.Count() > i) ? "platformCore:externalId=\"" + StringUtil.EscapeXml(filter.ExternalIds.Get(i)) + "\" " : "");
                        String typeId = ((filter.TypeIds.Count() > i) ? "platformCore:type=\"platformCoreTyp:" + StringUtil.EscapeXml(filter.TypeIds.Get(i)) + "\" " : "");
                        String name = ((filter.Names.Count() > i) ? "<platformCore:name>" + StringUtil.EscapeXml(filter.Names.Get(i)) + "</platformCore:name>" : "");
                        fieldXml.Append(String.Format("            <platformCore:searchValue {0}{1}{2}>{3}</platformCore:searchValue>\r\n", internalId, externalId, typeId, name));
                    }
                }
                else if(TextSlicer.AreEqual(fieldType, "RecordRef")) {
                    int count = ((filter.ExternalIds.Count() > filter.InternalIds.Count()) ? filter.ExternalIds.Count() : filter.InternalIds.Count());
                    if(!(count > 0 && (count >= filter.TypeIds.Count() || !this.validating) && (count >= filter.Names.Count() || !this.validating))) {
                        include = false;
                    }
                    for(int i = 0; i < count; i++) {
                        String internalId = ((filter.InternalIds.Count() > i) ? "platformCore:internalId=\"" + StringUtil.EscapeXml(filter.InternalIds.Get(i)) + "\" " : "");
                        String externalId = ((filter.ExternalIds.Count() > i) ? "platformCore:externalId=\"" + StringUtil.EscapeXml(filter.ExternalIds.Get(i)) + "\" " : "");
                        String typeId = ((filter.TypeIds.Count() > i) ? "platformCore:type=\"platformCoreTyp:" + StringUtil.EscapeXml(filter.TypeIds.Get(i)) + "\" " : "");
                        String name = ((filter.Names.Count() > i) ? "<platformCore:name>" + StringUtil.EscapeXml(filter.Names.Get(i)) + "</platformCore:name>" : "");
                        // A RecordRef filter is written as the field element itself, carrying the
                        // reference attributes and an optional name. The common closing tag below
                        // closes it.
                        fieldXml.Append(String.Format("        <platformCommon:{0} {1}{2}{3}>{4}", filter.FieldName, internalId, externalId, typeId, name));
                    }
                }
                else if(filter.Values.Count() > 2 && this.validating) {
                    throw new ConnectorException("There cannot be more than two values specified for " + filter.FieldName);
                }
                else {
                    for(int i = 0; i < filter.Values.Count(); i++) {
                        String value = filter.Values.Get(i);
                        // empty and notEmpty operators need no value, so empty or "NULL"
                        // placeholders are not written.
                        if((StringUtil.IsNullOrEmptyText(value) || value.Equals("NULL")) && (filter.Operator.Equals("empty") || filter.Operator.Equals("notEmpty"))) {
                            continue;
                        }
                        Boolean predefined = false;
                        // Date values are formatted first. AdjustDateOperator then rewrites the
                        // operator already written into this field's opening tag, and a "predef="
                        // result is written as a predefinedSearchValue element.
                        if(TextSlicer.AreEqual(fieldType, "SearchDateField")) {
                            value = FormatDateValue(value, filter.Operator, this.convertDateTimeToGmt);
                            AdjustDateOperator(fieldXml, filter);
                            if(value.StartsWith("predef=")) {
                                value = TextSlicer.Substring(value, 7);
                                predefined = true;
                            }
                        }
                        // The second value's element carries the suffix "2", so a range writes
                        // searchValue then searchValue2.
                        fieldXml.Append(String.Format("          <platformCore:" + (predefined ? "predefinedSearchValue" : "searchValue") + "{0}>{1}</platformCore:" + (predefined ? "predefinedSearchValue" : "searchValue") + "{0}>\r\n", ((i > 0) ? "" + (i + 1) : ""), StringUtil.EscapeXml(value)));
                    }
                }
                fieldXml.Append(String.Format("        </platformCommon:{0}>\r\n", filter.FieldName));
                if(include) {
                    output.Append(fieldXml);
                }
                else if(this.validating) {
                    throw new ConnectorException("Either the ExternalId or InternalId must be specified when filtering by record references.");
                }
            }
            // Counts the custom filters emitted, so that the customFieldList wrapper is opened in
            // the first filter's XML and closed once after the loop.
            Int32 customCount = 0;
            foreach(KeyValuePair<String, SearchFilter> entry in customFilters) {
                String key = entry.Key;
                SearchFilter filter = customFilters[key];
                PathTracker fieldXml = new PathTracker();
                Boolean include = true;
                if(output.Length() == 0) {
                    if(kind == SearchKind.Advanced || kind == SearchKind.TransactionAdvanced || kind == SearchKind.ItemAdvanced || kind == SearchKind.Search) {
                        output.Append("      <platformSearch:" + searchName + ">\r\n");
                        if(kind == SearchKind.TransactionAdvanced) {
                            output.Append("        <platformCommon:memorized>\r\n          <platformCore:searchValue>" + ((requestMemorizedTransactions == true) ? "true" : "false") + "</platformCore:searchValue>\r\n        </platformCommon:memorized>\r\n");
                        }
                    }
                }
                String fieldType = filter.FieldType;
                if(customCount == 0) {
                    fieldXml.Append("        <platformCommon:customFieldList>\r\n");
                }
                if(TextSlicer.AreEqual(fieldType, "SearchBooleanCustomField")) {
                    fieldXml.Append(String.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\">\r\n", filter.FieldName, filter.FieldType));
                }
                else {
                    fieldXml.Append(String.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\" platformCommon:operator=\"{2}\">\r\n", filter.FieldName, filter.FieldType, filter.Operator));
                }
                if(TextSlicer.AreEqual(fieldType, "SearchBooleanCustomField") || TextSlicer.AreEqual(fieldType, "SearchStringCustomField") || TextSlicer.AreEqual(fieldType, "SearchEnumMultiSelectCustomField")) {
                    for(int i = 0; i < filter.Values.Count(); i++) {
                        fieldXml.Append(String.Format("            <platformCore:searchValue>{0}</platformCore:searchValue>\r\n", StringUtil.EscapeXml(filter.Values.Get(i))));
                    }
                }
                else if(TextSlicer.AreEqual(fieldType, "SearchMultiSelectCustomField")) {
                    int count = ((filter.ExternalIds.Count() > filter.InternalIds.Count()) ? filter.ExternalIds.Count() : filter.InternalIds.Count());
                    if(!(count > 0 && (count >= filter.TypeIds.Count() || !this.validating) && (count >= filter.Names.Count() || !this.validating))) {
                        include = false;
                        // Together with the increment below this leaves customCount unchanged for
                        // an excluded filter.
                        customCount--;
                    }
                    for(int i = 0; i < count; i++) {
                        String internalId = ((filter.InternalIds.Count() > i) ? "platformCore:internalId=\"" + StringUtil.EscapeXml(filter.InternalIds.Get(i)) + "\" " : "");
                        String externalId = ((filter.ExternalIds.Count() > i) ? "platformCore:externalId=\"" + StringUtil.EscapeXml(filter.ExternalIds.Get(i)) + "\" " : "");
                        String typeId = ((filter.TypeIds.Count() > i) ? "platformCore:typeId=\"" + StringUtil.EscapeXml(filter.TypeIds.Get(i)) + "\" " : "");
                        String name = ((filter.Names.Count() > i) ? "<platformCore:name>" + StringUtil.EscapeXml(filter.Names.Get(i)) + "</platformCore:name>" : "");
                        fieldXml.Append(String.Format("            <platformCore:searchValue {0}{1}{2}>{3}</platformCore:searchValue>\r\n", internalId, externalId, typeId, name));
                    }
                }
                else if(filter.Values.Count() > 2 && this.validating) {
                    throw new ConnectorException("There cannot be more than two values specified for " + filter.FieldName);
                }
                else {
                    for(int i = 0; i < filter.Values.Count(); i++) {
                        String value = filter.Values.Get(i);
                        if((StringUtil.IsNullOrEmptyText(value) || value.Equals("NULL")) && (filter.Operator.Equals("empty") || filter.Operator.Equals("notEmpty"))) {
                            continue;
                        }
                        Boolean predefined = false;
                        if(TextSlicer.AreEqual(fieldType, "SearchDateCustomField")) {
                            value = FormatDateValue(value, filter.Operator, this.convertDateTimeToGmt);
                            AdjustDateOperator(fieldXml, filter);
                            if(value.StartsWith("predef=")) {
                                value = TextSlicer.Substring(value, 7);
                                predefined = true;
                            }
                        }
                        fieldXml.Append(String.Format("            <platformCore:" + (predefined ? "predefinedSearchValue" : "searchValue") + "{0}>{1}</platformCore:" + (predefined ? "predefinedSearchValue" : "searchValue") + "{0}>\r\n", ((i > 0) ? "" + (i + 1) : ""), StringUtil.EscapeXml(value)));
                    }
                }
                fieldXml.Append(String.Format("          </platformCore:customField>\r\n", filter.FieldName));
                customCount++;
                if(include) {
                    output.Append(fieldXml);
                }
                else if(this.validating) {
                    throw new ConnectorException("Either the ExternalId or InternalId must be specified when filtering by record references.");
                }
            }
            // A transaction advanced search always gets its search element with the memorized
            // flag, even when no filter was written.
            if(output.Length() == 0) {
                if(kind == SearchKind.TransactionAdvanced) {
                    output.Append("      <platformSearch:" + searchName + ">\r\n");
                    output.Append("        <platformCommon:memorized>\r\n          <platformCore:searchValue>" + ((requestMemorizedTransactions == true) ? "true" : "false") + "</platformCore:searchValue>\r\n        </platformCommon:memorized>\r\n");
                }
            }
            if(customCount > 0) {
                output.Append("        </platformCommon:customFieldList>\r\n");
            }
            if(output.Length() != 0 && kind != SearchKind.Basic) {
                output.Append("      </platformSearch:" + searchName + ">\r\n");
            }
        }
        /// <summary>
        /// Groups column-versus-literal comparisons by the lowercased name of the column's table
        /// and walks both children of every compound node whatever its operator. A comparison is
        /// dropped when it has an unusable shape, an alias-less column, or a column with no table.
        /// Two columns from the same table are also dropped, and two columns from different tables
        /// leave tableName empty, so they are dropped too.
        /// </summary>
        private void GroupFiltersByTable(StatementMetadata statement, SortedDictionary<String, ItemList<FilterComparison>> filtersByTable, NetSuiteConnector.SearchFilter filter) {
            if(filter is CompoundFilterNode) {
                this.GroupFiltersByTable(statement, filtersByTable, ((CompoundFilterNode)filter).GetLeft());
                this.GroupFiltersByTable(statement, filtersByTable, ((CompoundFilterNode)filter).GetRight());
            }
            else if(filter is FilterComparison) {
                FilterComparison comparison = (FilterComparison)filter;
                Boolean usable = true;
                if((!(comparison.GetLeft() is ColumnReference) && !(comparison.GetLeft() is ReferenceValue))) {
                    usable = false;
                }
                else if((!(comparison.GetRight() is ColumnReference) && !(comparison.GetRight() is ReferenceValue) && !(comparison.GetRight() is ValueList))) {
                    usable = false;
                }
                else if(((comparison.GetLeft() is ReferenceValue) && (comparison.GetRight() is ReferenceValue))) {
                    usable = false;
                }
                String leftTable = "";
                if((comparison.GetLeft() is ColumnReference)) {
                    ColumnReference column = (ColumnReference)comparison.GetLeft();
                    if(StringUtil.IsNullOrEmptyText(column.GetTableAlias())) {
                        usable = false;
                    }
                    else {
                        ColumnDescriptor table = column.GetTable();
                        if(table == null) {
                            usable = false;
                        }
                        else {
                            leftTable = table.GetName();
                        }
                    }
                }
                String rightTable = "";
                if((comparison.GetRight() is ColumnReference)) {
                    ColumnReference column = (ColumnReference)comparison.GetRight();
                    if(StringUtil.IsNullOrEmptyText(column.GetTableAlias())) {
                        usable = false;
                    }
                    else {
                        ColumnDescriptor table = column.GetTable();
                        if(table == null) {
                            usable = false;
                        }
                        else {
                            rightTable = table.GetName();
                        }
                    }
                }
                String tableName = "";
                if((!leftTable.Equals("") && !rightTable.Equals(""))) {
                    if(TextSlicer.AreEqual(leftTable, rightTable)) {
                        usable = false;
                    }
                }
                else if((!leftTable.Equals("") && rightTable.Equals(""))) {
                    tableName = leftTable;
                }
                else if((leftTable.Equals("") && !rightTable.Equals(""))) {
                    tableName = rightTable;
                }
                if(!(tableName.Equals("")) && usable) {
                    if(!(filtersByTable.ContainsKey(tableName.ToLower()))) {
                        filtersByTable.Add(tableName.ToLower(), new ItemList<FilterComparison>());
                    }
                    filtersByTable[tableName.ToLower()].Add(comparison);
                }
            }
        }
        /// <summary>
        /// Collects internalid comparisons for GetAll searches into one "internalid" filter.
        /// Literals on either side are added one at a time and IN lists value by value. AND nodes
        /// recurse, while OR nodes and other shapes throw only while validating. A column operand
        /// other than internalid makes the comparison unsupported.
        /// </summary>
        private void AddInternalIdFilters(StatementMetadata statement, NetSuiteConnector.SearchFilter filter, SortedDictionary<String, SearchFilter> filters, ExpressionList<Formula> columns) {
            if(filter is CompoundFilterNode) {
                CompoundFilterNode node = (CompoundFilterNode)filter;
                if(node.GetOperator() == BoolOperator.And) {
                    if(node.GetLeft() != null) {
                        AddInternalIdFilters(statement, node.GetLeft(), filters, columns);
                    }
                    if(node.GetRight() != null) {
                        AddInternalIdFilters(statement, node.GetRight(), filters, columns);
                    }
                }
                else {
                    if(this.validating) {
                        throw new ConnectorException2("500", "Invalid Query. The OR condition is not available.");
                    }
                }
            }
            else if(filter is FilterComparison) {
                FilterComparison comparison = (FilterComparison)filter;
                Boolean supported = false;
                if(((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ReferenceValue))) {
                    supported = true;
                }
                else if(((comparison.GetRight() is ColumnReference) && (comparison.GetLeft() is ReferenceValue))) {
                    supported = true;
                }
                else if(((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ValueList) && comparison.GetOperator() == ComparisonOperator.In)) {
                    supported = true;
                }
                if(supported) {
                    SearchOperand left = new SearchOperand();
                    SearchOperand right = new SearchOperand();
                    if(comparison.GetLeft() is ColumnReference) {
                        left = this.ToOperand(statement, (ColumnReference)comparison.GetLeft());
                    }
                    else if(comparison.GetLeft() is ReferenceValue) {
                        left = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetLeft(), new SearchOperand());
                    }
                    if(comparison.GetRight() is ColumnReference) {
                        right = this.ToOperand(statement, (ColumnReference)comparison.GetRight());
                    }
                    else if(comparison.GetRight() is ReferenceValue) {
                        right = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetRight(), new SearchOperand());
                    }
                    else if(comparison.GetOperator() == ComparisonOperator.In && comparison.GetRight() is ValueList) {
                        right = (SearchOperand)TypeMapper.FromList((ValueList)comparison.GetRight(), new SearchOperand());
                    }
                    if((left.Kind == TypeMapper.OperandKind.Column && !StringUtil.EqualsIgnoreCase(left.Value, "internalid"))) {
                        supported = false;
                    }
                    if((right.Kind == TypeMapper.OperandKind.Column && !StringUtil.EqualsIgnoreCase(right.Value, "internalid"))) {
                        supported = false;
                    }
                    if(supported == false) {
                        if(this.validating) {
                            throw new ConnectorException2("500", "Invalid query.");
                        }
                        return;
                    }
                    SearchFilter internalIdFilter = null;
                    if(filters.ContainsKey("internalid")) {
                        internalIdFilter = filters["internalid"];
                    }
                    else {
                        internalIdFilter = new SearchFilter();
                        filters.Add("internalid", internalIdFilter);
                    }
                    if(left.Kind == TypeMapper.OperandKind.Literal) {
                        internalIdFilter.AddInternalId(left.Value);
                    }
                    else if(right.Kind == TypeMapper.OperandKind.Literal) {
                        internalIdFilter.AddInternalId(right.Value);
                    }
                    else if(right.Kind == TypeMapper.OperandKind.List) {
                        foreach(String value in right.Values) {
                            internalIdFilter.InternalIds.Add(value);
                        }
                    }
                }
            }
            else {
                if(this.validating) {
                    throw new ConnectorException2("500", "Invalid query");
                }
            }
        }
        /// <summary>
        /// Maps a comparison operator to a NetSuite search operator name for one field type. When
        /// negate is set, the equality pairs are flipped first, and the ordering operators keep
        /// their direction but get their "not" forms below. An empty value with an equality
        /// operator becomes empty or notEmpty. Boolean fields return the "boolean" marker, and
        /// unmapped cases return "".
        /// </summary>
        private static String GetSearchOperator(String fieldType, ComparisonOperator op, String value, String fieldName, Boolean negate) {
            String result = "";
            if(negate) {
                if(op == ComparisonOperator.Equal) {
                    op = ComparisonOperator.NotEqual;
                }
                else if(op == ComparisonOperator.NotEqual) {
                    op = ComparisonOperator.Equal;
                }
                else if(op == ComparisonOperator.Is) {
                    op = ComparisonOperator.IsNot;
                }
                else if(op == ComparisonOperator.IsNot) {
                    op = ComparisonOperator.Is;
                }
            }
            if((TextSlicer.AreEqual(fieldType, "SearchStringField") || TextSlicer.AreEqual(fieldType, "SearchStringCustomField"))) {
                // A value that ends with % and does not start with % gives startsWith, and
                // otherwise contains is used. So "abc%" gives startsWith, while "%abc%" and "abc"
                // give contains; the negated forms follow the same rule.
                if(((op == ComparisonOperator.Like) || (op == ComparisonOperator.Contains)) && !negate) {
                    result = "contains";
                    if(((value.LastIndexOf('%') == (value.Length - 1)) && value.IndexOf('%') != 0)) {
                        result = "startsWith";
                    }
                }
                else if(((op == ComparisonOperator.Like) || (op == ComparisonOperator.Contains)) && negate) {
                    result = "doesNotContain";
                    if(((value.LastIndexOf('%') == (value.Length - 1)) && value.IndexOf('%') != 0)) {
                        result = "doesNotStartWith";
                    }
                }
                else if((((op == ComparisonOperator.Is && (value == null || value.Equals(""))) || (op == ComparisonOperator.Equal && (value == null || value.Equals("")))))) {
                    result = "empty";
                }
                else if(((op == ComparisonOperator.Is) || (op == ComparisonOperator.Equal))) {
                    result = "is";
                }
                else if((((op == ComparisonOperator.IsNot && (value == null || value.Equals(""))) || (op == ComparisonOperator.NotEqual && (value == null || value.Equals("")))))) {
                    result = "notEmpty";
                }
                else if(((op == ComparisonOperator.IsNot) || (op == ComparisonOperator.NotEqual))) {
                    result = "isNot";
                }
            }
            else if((TextSlicer.AreEqual(fieldType, "SearchLongField") || TextSlicer.AreEqual(fieldType, "SearchTextNumberField") || TextSlicer.AreEqual(fieldType, "SearchDoubleField") || TextSlicer.AreEqual(fieldType, "SearchLongCustomField") || TextSlicer.AreEqual(fieldType, "SearchDoubleCustomField"))) {
                if((((op == ComparisonOperator.Is) || (op == ComparisonOperator.Equal)) && StringUtil.IsNullOrEmptyText(value))) {
                    result = "empty";
                }
                else if((((op == ComparisonOperator.IsNot) || (op == ComparisonOperator.NotEqual)) && StringUtil.IsNullOrEmptyText(value))) {
                    result = "notEmpty";
                }
                else if(op == ComparisonOperator.Equal) {
                    result = "equalTo";
                }
                else if(op == ComparisonOperator.NotEqual) {
                    result = "notEqualTo";
                }
                else if(((op == ComparisonOperator.GreaterThan) && !negate)) {
                    result = "greaterThan";
                }
                else if(((op == ComparisonOperator.GreaterThan) && negate)) {
                    result = "notGreaterThan";
                }
                else if(((op == ComparisonOperator.GreaterThanOrEqual) && !negate)) {
                    result = "greaterThanOrEqualTo";
                }
                else if(((op == ComparisonOperator.GreaterThanOrEqual) && negate)) {
                    result = "notGreaterThanOrEqualTo";
                }
                else if(((op == ComparisonOperator.LessThan) && !negate)) {
                    result = "lessThan";
                }
                else if(((op == ComparisonOperator.LessThan) && negate)) {
                    result = "notLessThan";
                }
                else if(((op == ComparisonOperator.LessThanOrEqual) && !negate)) {
                    result = "lessThanOrEqualTo";
                }
                else if(((op == ComparisonOperator.LessThanOrEqual) && negate)) {
                    result = "notLessThanOrEqualTo";
                }
            }
            else if((fieldType.Equals("SearchDateField") || fieldType.Equals("SearchDateCustomField"))) {
                if(((op == ComparisonOperator.Is) && StringUtil.IsNullOrEmptyText(value))) {
                    result = "empty";
                }
                else if(((op == ComparisonOperator.IsNot) && StringUtil.IsNullOrEmptyText(value))) {
                    result = "notEmpty";
                }
                else if(((op == ComparisonOperator.GreaterThan) && !negate)) {
                    result = "after";
                }
                else if(((op == ComparisonOperator.GreaterThan) && negate)) {
                    result = "notAfter";
                }
                else if(((op == ComparisonOperator.GreaterThanOrEqual) && !negate)) {
                    result = "onOrAfter";
                }
                else if(((op == ComparisonOperator.GreaterThanOrEqual) && negate)) {
                    result = "notOnOrAfter";
                }
                else if(((op == ComparisonOperator.LessThan) && !negate)) {
                    result = "before";
                }
                else if(((op == ComparisonOperator.LessThan) && negate)) {
                    result = "notBefore";
                }
                else if(((op == ComparisonOperator.LessThanOrEqual) && !negate)) {
                    result = "onOrBefore";
                }
                else if(((op == ComparisonOperator.LessThanOrEqual) && negate)) {
                    result = "notOnOrBefore";
                }
                else if(op == ComparisonOperator.Equal) {
                    result = "on";
                }
                else if(op == ComparisonOperator.NotEqual) {
                    result = "notOn";
                }
            }
            else if((fieldType.Equals("SearchEnumMultiSelectField") || fieldType.Equals("SearchMultiSelectField") || fieldType.Equals("SearchMultiSelectCustomField") || fieldType.Equals("SearchEnumMultiSelectCustomField"))) {
                // Multi-select fields support only membership: Equal or IN gives anyOf, and
                // NotEqual or NOT IN gives noneOf.
                if(op == ComparisonOperator.Equal || op == ComparisonOperator.In) {
                    result = "anyOf";
                }
                else if(op == ComparisonOperator.NotEqual || op == ComparisonOperator.NotIn) {
                    result = "noneOf";
                }
            }
            else if((fieldType.Equals("SearchBooleanField") || fieldType.Equals("SearchBooleanCustomField"))) {
                result = "boolean";
            }
            return result;
        }
        /// <summary>
        /// Builds the columns of a record-ref join as flag elements of the form
        /// &lt;platformCore:X&gt;true&lt;/platformCore:X&gt;. A lone * sets countQuery and flags
        /// every column whose name ends with _internalid. Otherwise every selected name that
        /// contains an underscore is flagged by its internal column name, and the output is stored
        /// unwrapped in columnsXml.
        /// </summary>
        private void BuildRecordColumns(JoinStatement statement) {
            PathTracker output = new PathTracker();
            ColumnCollection columns = this.recordTypes.Get(statement.GetTable().GetName().ToLower());
            if(statement.GetColumns().Count() == 1 && statement.GetColumns().Get(0) is StarColumn) {
                this.countQuery = true;
                for(int i = 0; i < columns.Count(); i++) {
                    ColumnDefinition2 column = columns.Get(i);
                    String name = column.GetName().ToLower();
                    if(name.EndsWith("_internalid")) {
                        name = StringUtil.Coalesce(column.GetAttribute("other:internalcolumnname"), "");
                        output.Append(String.Format("        <platformCore:{0}>true</platformCore:{0}>\r\n", name));
                    }
                }
            }
            else {
                ItemList<String> selected = new ItemList<String>();
                foreach(Formula column in statement.GetColumns()) {
                    if(column is FunctionCall) {
                        this.CollectFunctionColumns(selected, (FunctionCall)column, statement.GetTable(), false);
                    }
                    else if(column is ColumnReference) {
                        selected.Add(column.GetName());
                        this.AddColumnMapping(statement.GetTable().GetName() + "." + column.GetName().ToLower(), column.GetAlias());
                    }
                }
                foreach(String name in selected) {
                    if(name.IndexOf('_') > -1) {
                        ColumnDefinition2 column = TypeMapper.FindColumn(name, columns);
                        output.Append(String.Format("        <platformCore:{0}>true</platformCore:{0}>\r\n", StringUtil.Coalesce(column.GetAttribute("other:internalcolumnname"), "")));
                    }
                }
            }
            this.columnsXml = output.ToString();
        }
        /// <summary>
        /// Writes one platformCore element per reference name in key order, each holding a
        /// recordRef per collected internal id. For example, customer_internalid = 5 becomes a
        /// customer element with one recordRef whose internalId is 5. Names without values write
        /// nothing.
        /// </summary>
        private string BuildRecordRefCriteria(JoinStatement statement) {
            PathTracker output = new PathTracker();
            SortedDictionary<String, SearchFilter> filters = new SortedDictionary<String, SearchFilter>();
            if(statement.GetWhere() != null) {
                this.CollectRecordRefs(statement, statement.GetWhere(), filters);
            }
            foreach(KeyValuePair<String, SearchFilter> entry in filters) {
                String name = entry.Key;
                SearchFilter filter = filters[name];
                if(filter.Values.Count() > 0) {
                    output.Append(String.Format("        <platformCore:{0}>\r\n", StringUtil.EscapeXml(name)));
                }
                for(int i = 0; i < filter.Values.Count(); i++) {
                    output.Append(String.Format("          <platformCore:recordRef internalId=\"{0}\"/>\r\n", StringUtil.EscapeXml(filter.Values.Get(i))));
                }
                if(filter.Values.Count() > 0) {
                    output.Append(String.Format("        </platformCore:{0}>\r\n", StringUtil.EscapeXml(name)));
                }
            }
            return output.ToString();
        }
        /// <summary>
        /// Collects comparisons on columns ending in _internalid, keyed by the lowercased prefix
        /// before that suffix, and walks both children of every compound node whatever its
        /// operator. Only column-versus-literal comparisons, or IN lists, are accepted, and the
        /// operator is only checked for lists. Anything else is skipped without error, even while
        /// validating.
        /// </summary>
        private void CollectRecordRefs(StatementMetadata statement, NetSuiteConnector.SearchFilter filter, SortedDictionary<String, SearchFilter> filters) {
            if(filter is CompoundFilterNode) {
                CompoundFilterNode node = (CompoundFilterNode)filter;
                if(node.GetLeft() != null) {
                    this.CollectRecordRefs(statement, node.GetLeft(), filters);
                }
                if(node.GetRight() != null) {
                    this.CollectRecordRefs(statement, node.GetRight(), filters);
                }
            }
            else if(filter is FilterComparison) {
                FilterComparison comparison = (FilterComparison)filter;
                Boolean supported = false;
                if(((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ReferenceValue))) {
                    supported = true;
                }
                else if(((comparison.GetRight() is ColumnReference) && (comparison.GetLeft() is ReferenceValue))) {
                    supported = true;
                }
                else if(((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ValueList) && comparison.GetOperator() == ComparisonOperator.In)) {
                    supported = true;
                }
                if(supported) {
                    SearchOperand left = new SearchOperand();
                    SearchOperand right = new SearchOperand();
                    if(comparison.GetLeft() is ColumnReference) {
                        left = this.ToOperand(statement, (ColumnReference)comparison.GetLeft());
                    }
                    else if(comparison.GetLeft() is ReferenceValue) {
                        left = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetLeft(), new SearchOperand());
                    }
                    if(comparison.GetRight() is ColumnReference) {
                        right = this.ToOperand(statement, (ColumnReference)comparison.GetRight());
                    }
                    else if(comparison.GetRight() is ReferenceValue) {
                        right = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetRight(), new SearchOperand());
                    }
                    else if(comparison.GetRight() is ValueList) {
                        right = (SearchOperand)TypeMapper.FromList((ValueList)comparison.GetRight(), new SearchOperand());
                    }
                    if((left.Kind == TypeMapper.OperandKind.Column && !left.Value.ToLower().EndsWith("_internalid"))) {
                        supported = false;
                    }
                    if((right.Kind == TypeMapper.OperandKind.Column && !right.Value.ToLower().EndsWith("_internalid"))) {
                        supported = false;
                    }
                    if(!(supported)) {
                        return;
                    }
                    SearchFilter refFilter = null;
                    String name = "";
                    if(left.Kind == TypeMapper.OperandKind.Column) {
                        name = left.Value;
                    }
                    else if(right.Kind == TypeMapper.OperandKind.Column) {
                        name = right.Value;
                    }
                    name = name.ToLower();
                    // The key is the lowercased text before the first "_internalid", so
                    // "Parent_InternalId" becomes "parent".
                    name = TextSlicer.Substring(name, 0, name.IndexOf("_internalid"));
                    if(filters.ContainsKey(name)) {
                        refFilter = filters[name];
                    }
                    else {
                        refFilter = new SearchFilter();
                        filters.Add(name, refFilter);
                    }
                    if(left.Kind == TypeMapper.OperandKind.Literal) {
                        refFilter.Values.Add(left.Value);
                    }
                    else if(right.Kind == TypeMapper.OperandKind.Literal) {
                        refFilter.Values.Add(right.Value);
                    }
                    else if(right.Kind == TypeMapper.OperandKind.List) {
                        foreach(String value in right.Values) {
                            refFilter.Values.Add(value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds criteria for period statements from the _internalid comparisons in the WHERE
        /// clause. A periodname filter ends processing at once and stores a "periodname:" marker
        /// with the first value. Other filters write one element per name, named by the matching
        /// NAME_INTERNALID column's internal column name and using the first value. When any filter
        /// exists, one of them must be period or parent.
        /// </summary>
        public void BuildPeriodCriteria(JoinStatement statement) {
            PathTracker output = new PathTracker();
            SortedDictionary<String, SearchFilter> filters = new SortedDictionary<String, SearchFilter>();
            ItemList<String> names = new ItemList<String>();
            if(statement.GetWhere() != null) {
                this.CollectPeriodFilters(statement, statement.GetWhere(), filters);
            }
            ColumnCollection columns = this.recordTypes.Get(statement.GetTable().GetName().ToLower());
            foreach(KeyValuePair<String, SearchFilter> entry in filters) {
                String name = entry.Key;
                names.Add(name);
                SearchFilter filter = filters[name];
                if(name.Equals("periodname")) {
                    this.criteriaXml = "periodname:" + StringUtil.EscapeXml(filter.Values.Get(0));
                    return;
                }
                else {
                    ColumnDefinition2 column = columns.Find(name.ToUpper() + "_INTERNALID");
                    if(filter.Values.Count() > 0) {
                        output.Append(String.Format("        <platformCore:{0} internalId=\"{1}\" />\r\n", StringUtil.Coalesce(column.GetAttribute("other:internalcolumnname"), ""), StringUtil.EscapeXml(filter.Values.Get(0))));
                    }
                }
            }
            // With no filters at all the check is skipped and criteriaXml becomes "".
            if(((names.Count() > 0 && !(names.Contains("period"))) && !(names.Contains("parent")))) {
                throw ErrorMessages2.CreateException("500", "{0} column is required in the WHERE clause.", "period_internalid");
            }
            else {
                this.criteriaXml = output.ToString();
            }
        }
        /// <summary>
        /// Same collection as CollectRecordRefs, except that a periodname column is first renamed
        /// to periodname_internalid, so that it passes the suffix check and is keyed as
        /// "periodname".
        /// </summary>
        private void CollectPeriodFilters(StatementMetadata statement, NetSuiteConnector.SearchFilter filter, SortedDictionary<String, SearchFilter> filters) {
            if(filter is CompoundFilterNode) {
                CompoundFilterNode node = (CompoundFilterNode)filter;
                if(node.GetLeft() != null) {
                    this.CollectPeriodFilters(statement, node.GetLeft(), filters);
                }
                if(node.GetRight() != null) {
                    this.CollectPeriodFilters(statement, node.GetRight(), filters);
                }
            }
            else if(filter is FilterComparison) {
                FilterComparison comparison = (FilterComparison)filter;
                Boolean supported = false;
                if(((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ReferenceValue))) {
                    supported = true;
                }
                else if(((comparison.GetRight() is ColumnReference) && (comparison.GetLeft() is ReferenceValue))) {
                    supported = true;
                }
                else if(((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ValueList) && comparison.GetOperator() == ComparisonOperator.In)) {
                    supported = true;
                }
                if(supported) {
                    QueryParts left = new QueryParts();
                    QueryParts right = new QueryParts();
                    if(comparison.GetLeft() is ColumnReference) {
                        left = this.ToOperand(statement, (ColumnReference)comparison.GetLeft());
                    }
                    else if(comparison.GetLeft() is ReferenceValue) {
                        left = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetLeft(), new SearchOperand());
                    }
                    if(comparison.GetRight() is ColumnReference) {
                        right = this.ToOperand(statement, (ColumnReference)comparison.GetRight());
                    }
                    else if(comparison.GetRight() is ReferenceValue) {
                        right = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetRight(), new SearchOperand());
                    }
                    if(left.Value.ToLower().Equals("periodname")) {
                        left.Value = "periodname_internalid";
                    }
                    if((left.Kind == TypeMapper.OperandKind.Column && !left.Value.ToLower().EndsWith("_internalid"))) {
                        supported = false;
                    }
                    if((right.Kind == TypeMapper.OperandKind.Column && !right.Value.ToLower().EndsWith("_internalid"))) {
                        supported = false;
                    }
                    if(!(supported)) {
                        return;
                    }
                    SearchFilter periodFilter = null;
                    String name = "";
                    if(left.Kind == TypeMapper.OperandKind.Column) {
                        name = left.Value;
                    }
                    else if(right.Kind == TypeMapper.OperandKind.Column) {
                        name = right.Value;
                    }
                    name = name.ToLower();
                    name = TextSlicer.Substring(name, 0, name.IndexOf("_internalid"));
                    if(filters.ContainsKey(name)) {
                        periodFilter = filters[name];
                    }
                    else {
                        periodFilter = new SearchFilter();
                        filters.Add(name, periodFilter);
                    }
                    if(left.Kind == TypeMapper.OperandKind.Literal) {
                        periodFilter.Values.Add(left.Value);
                    }
                    else if(right.Kind == TypeMapper.OperandKind.Literal) {
                        periodFilter.Values.Add(right.Value);
                    }
                    else if(right.Kind == TypeMapper.OperandKind.List) {
                        foreach(String value in right.Values) {
                            periodFilter.Values.Add(value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds comparisons between a lastmodified or lastmodifieddate column and a literal
        /// anywhere in the WHERE tree. The literal is parsed and formatted, and a parse failure is
        /// raised as ConnectorException even outside validating. A non-empty result is stored in
        /// one of the two bounds according to the comparison's direction; equality and other
        /// operators leave both unchanged.
        /// </summary>
        private void CollectLastModified(StatementMetadata statement, NetSuiteConnector.SearchFilter filter) {
            if(filter is CompoundFilterNode) {
                CompoundFilterNode node = (CompoundFilterNode)filter;
                if(node.GetLeft() != null) {
                    this.CollectLastModified(statement, node.GetLeft());
                }
                if(node.GetRight() != null) {
                    this.CollectLastModified(statement, node.GetRight());
                }
            }
            else if(filter is FilterComparison) {
                FilterComparison comparison = (FilterComparison)filter;
                Boolean supported = false;
                if(((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ReferenceValue))) {
                    supported = true;
                }
                else if(((comparison.GetRight() is ColumnReference) && (comparison.GetLeft() is ReferenceValue))) {
                    supported = true;
                }
                if(supported) {
                    SearchOperand left = new SearchOperand();
                    SearchOperand right = new SearchOperand();
                    if(comparison.GetLeft() is ColumnReference) {
                        left = this.ToOperand(statement, (ColumnReference)comparison.GetLeft());
                    }
                    else if(comparison.GetLeft() is ReferenceValue) {
                        left = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetLeft(), new SearchOperand());
                    }
                    if(comparison.GetRight() is ColumnReference) {
                        right = this.ToOperand(statement, (ColumnReference)comparison.GetRight());
                    }
                    else if(comparison.GetRight() is ReferenceValue) {
                        right = (SearchOperand)TypeMapper.FromReference((ReferenceValue)comparison.GetRight(), new SearchOperand());
                    }
                    if((left.Kind == TypeMapper.OperandKind.Column && !(left.Value.ToLower().Equals("lastmodified") || left.Value.ToLower().Equals("lastmodifieddate")))) {
                        supported = false;
                    }
                    if((right.Kind == TypeMapper.OperandKind.Column && !(right.Value.ToLower().Equals("lastmodified") || right.Value.ToLower().Equals("lastmodifieddate")))) {
                        supported = false;
                    }
                    if(!(supported)) {
                        return;
                    }
                    String formatted = "";
                    try {
                        String text = "";
                        if(left.Kind == TypeMapper.OperandKind.Literal) {
                            text = left.Value;
                        }
                        else {
                            text = right.Value;
                        }
                        DateTimeValue date = DateTimeValue.Parse(text, false, true);
                        formatted = date.Format("");
                    }
                    catch(Exception ex) {
                        throw new ConnectorException(ex);
                    }
                    if(!StringUtil.IsNullOrEmptyText(formatted)) {
                        if(comparison.GetOperator() == ComparisonOperator.LessThan || comparison.GetOperator() == ComparisonOperator.LessThanOrEqual) {
                            this.lastModifiedAfter = formatted;
                        }
                        else if(comparison.GetOperator() == ComparisonOperator.GreaterThan || comparison.GetOperator() == ComparisonOperator.GreaterThanOrEqual) {
                            this.lastModifiedBefore = formatted;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Numeric and date field types need a non-empty value; every other type accepts anything,
        /// including empty text.
        /// </summary>
        private static Boolean HasRequiredValue(String fieldType, String value) {
            Boolean result = true;
            if((TextSlicer.AreEqual(fieldType, "SearchLongField") || TextSlicer.AreEqual(fieldType, "SearchTextNumberField") || TextSlicer.AreEqual(fieldType, "SearchDoubleField") || TextSlicer.AreEqual(fieldType, "SearchLongCustomField") || TextSlicer.AreEqual(fieldType, "SearchDoubleCustomField"))) {
                if(StringUtil.IsNullOrEmptyText(value)) {
                    result = false;
                }
            }
            if((fieldType.Equals("SearchDateField") || fieldType.Equals("SearchDateCustomField"))) {
                if(StringUtil.IsNullOrEmptyText(value)) {
                    result = false;
                }
            }
            return result;
        }
        /// <summary>
        /// Loaded at most once per builder, with the version in effect at the first BuildCriteria
        /// call. A clone of the node's values is kept. When the lookup does not give a MapNode, the
        /// field stays null.
        /// </summary>
        private void LoadPredefinedDates() {
            if(this.predefinedDates == null) {
                QueryNode node = NetSuiteRequest.FindTableByPath("SearchDate", this.netSuiteVersion, false);
                if(node is MapNode) {
                    this.predefinedDates = (ItemList2<String>)((MapNode)node).Values.Clone();
                }
            }
        }
        /// <summary>
        /// Values whose first character falls in the letter ranges tested here are matched
        /// case-insensitively against the predefined date names, and a match returns "predef=" plus
        /// the stored spelling. Any other non-empty value is parsed as a date. Inclusive bounds are
        /// moved one day because AdjustDateOperator turns them into exclusive ones, so "on or
        /// before day D" becomes "before day D+1" and "on or after day D" becomes "after day D-1".
        /// Empty input returns "".
        /// </summary>
        private String FormatDateValue(String value, String searchOperator, Boolean convertToGmt) {
            String result = "";
            if(!(StringUtil.IsNullOrEmptyText(value))) {
                char first = value[0];
                if((((first > 'a') && (first < 'z')) || ((first > 'A') && (first < 'Z')))) {
                    String lowered = value.ToLower();
                    for(int i = 0; i < this.predefinedDates.Count(); i++) {
                        if(lowered.Equals(this.predefinedDates.Get(i).ToLower())) {
                            result = "predef=" + this.predefinedDates.Get(i);
                            break;
                        }
                    }
                }
                if(result.Equals("")) {
                    DateTimeValue date = null;
                    if(convertToGmt) {
                        date = DateTimeValue.Parse(value, true, true).ToDate();
                    }
                    else {
                        date = DateTimeValue.Parse(value, false, true).ToDate();
                    }
                    if(searchOperator.Equals("onOrBefore") || searchOperator.Equals("notOnOrBefore")) {
                        date.AddDays(1);
                    }
                    else if(searchOperator.Equals("onOrAfter") || searchOperator.Equals("notOnOrAfter")) {
                        date.AddDays(-1);
                    }
                    result = date.Format("yyyy-MM-dd'T'HH:mm:ss'Z'");
                }
            }
            return result;
        }
        /// <summary>
        /// Rewrites the first occurrence of the inclusive operator name in the field XML written so
        /// far into its exclusive form, to match the day shift applied in FormatDateValue.
        /// filter.Operator itself is left unchanged.
        /// </summary>
        private void AdjustDateOperator(PathTracker xml, SearchFilter filter) {
            String replacement = "";
            if(filter.Operator.Equals("onOrBefore")) {
                replacement = "before";
            }
            else if(filter.Operator.Equals("notOnOrBefore")) {
                replacement = "notBefore";
            }
            else if(filter.Operator.Equals("onOrAfter")) {
                replacement = "after";
            }
            else if(filter.Operator.Equals("notOnOrAfter")) {
                replacement = "notAfter";
            }
            if(!StringUtil.IsNullOrEmptyText(replacement)) {
                Int32 index = xml.IndexOf(filter.Operator);
                xml.Delete(index, index + filter.Operator.Length);
                xml.Insert(index, replacement);
            }
        }
        /// <summary>
        /// The table's own search name wins, and defaultSearchName is used only when it is empty.
        /// </summary>
        private String GetSearchName(RecordMetadata metadata) {
            String searchName = metadata.GetAttribute("other:searchname");
            if(StringUtil.IsNullOrEmptyText(searchName)) {
                searchName = this.defaultSearchName;
            }
            return searchName;
        }
        private String GetSearchType(RecordMetadata metadata) {
            String searchType = StringUtil.Coalesce(metadata.GetAttribute("other:searchtype"), "");
            return searchType;
        }
        /// <summary>
        /// Suffixes are tested from the most specific to the least specific, because
        /// "TransactionSearchAdvanced" also ends with "SearchAdvanced". So "CustomerSearchAdvanced"
        /// gives Advanced, "CustomerSearchBasic" gives Basic, and only the exact name "GetAll"
        /// gives GetAll; any other name gives None.
        /// </summary>
        private SearchKind GetSearchKind(String searchName) {
            SearchKind kind = SearchKind.None;
            if(!(StringUtil.IsNullOrEmptyText(searchName))) {
                if(searchName.EndsWith("TransactionSearchAdvanced")) {
                    kind = SearchKind.TransactionAdvanced;
                }
                else if(searchName.EndsWith("ItemSearchAdvanced")) {
                    kind = SearchKind.ItemAdvanced;
                }
                else if(searchName.EndsWith("SearchAdvanced")) {
                    kind = SearchKind.Advanced;
                }
                else if(searchName.EndsWith("Search")) {
                    kind = SearchKind.Search;
                }
                else if(searchName.EndsWith("SearchBasic")) {
                    kind = SearchKind.Basic;
                }
                else if(searchName.Equals("GetAll")) {
                    kind = SearchKind.GetAll;
                }
            }
            return kind;
        }
        /// <summary>
        /// Copies each selected column's value into the row under its lowercased name. A "#n"
        /// suffix picks a list position, so "Phone#3" sets index 2 of Phone, but only when the
        /// column is marked islist; otherwise index 0 is used. Names not in the record's column
        /// collection are skipped. Null values and formatting exceptions both leave "". Values are
        /// formatted with the invariant culture.
        /// </summary>
        private void AddColumnValues(SearchRow row, StatementMetadata statement) {
            ColumnCollection columns = this.recordTypes.Get(statement.GetTable().GetName().ToLower());
            foreach(Formula column in statement.GetColumns()) {
                String name = column.GetName();
                Int32 index = 0;
                // The suffix is only parsed when '#' is neither the first nor the last character
                // and the text after it is an integer, so "Phone#x" keeps its full name.
                if((name.IndexOf('#') > 0 && name.IndexOf('#') < (name.Length - 1))) {
                    String suffix = TextSlicer.Substring(name, name.IndexOf('#') + 1);
                    if(StringUtil.IsInteger(suffix)) {
                        index = StringUtil.ToInt(suffix) - 1;
                        name = TextSlicer.Substring(name, 0, name.IndexOf('#'));
                    }
                }
                if(columns.Contains(name)) {
                    ColumnDefinition2 definition = TypeMapper.FindColumn(name, columns);
                    Boolean isList = StringUtil.ToBool(definition.GetAttribute("other:islist"), false);
                    if(!isList) {
                        index = 0;
                    }
                    String value = "";
                    try {
                        DefaultValueSource source = column.GetValue();
                        if(source.GetKind() != ValueKind.Null) {
                            value = source.Format("", CultureInfo.InvariantCulture);
                        }
                    }
                    catch(Exception) {
                    }
                    row.SetValue(name.ToLower(), value, index);
                }
            }
        }
        /// <summary>
        /// Sets row filters from column-versus-literal comparisons under AND nodes, using the
        /// lowercased column name and the literal formatted with the invariant culture, or null for
        /// a null literal. The comparison operator is not checked, and OR nodes are ignored. The
        /// right child is processed before the left, so for a repeated column the left comparison
        /// is applied last.
        /// </summary>
        private void AddFilterValues(SearchRow row, NetSuiteConnector.SearchFilter filter) {
            if(filter is CompoundFilterNode) {
                CompoundFilterNode node = (CompoundFilterNode)filter;
                if(node.GetOperator() == BoolOperator.And) {
                    this.AddFilterValues(row, node.GetRight());
                    this.AddFilterValues(row, node.GetLeft());
                }
            }
            else if(filter is FilterComparison) {
                FilterComparison comparison = (FilterComparison)filter;
                if(((comparison.GetRight() is ColumnReference) && (comparison.GetLeft() is ReferenceValue)) || ((comparison.GetLeft() is ColumnReference) && (comparison.GetRight() is ReferenceValue))) {
                    String name = null;
                    String value = null;
                    DefaultValueSource source = null;
                    if(comparison.GetRight() is ColumnReference) {
                        name = ((ColumnReference)comparison.GetRight()).GetName();
                        source = ((ReferenceValue)comparison.GetLeft()).GetValue();
                    }
                    else {
                        name = ((ColumnReference)comparison.GetLeft()).GetName();
                        source = ((ReferenceValue)comparison.GetRight()).GetValue();
                    }
                    if(source.GetKind() != ValueKind.Null) {
                        value = source.Format("", CultureInfo.InvariantCulture);
                    }
                    row.SetFilter(name.ToLower(), value);
                }
            }
        }
        public SearchQueryBuilder() {
        }
        /// <summary>
        /// Criteria for one join name. Filters holds the standard field filters, JoinFilters the
        /// custom field filters, Kind the search kind written by AppendCriteria, and TargetName the
        /// element name.
        /// </summary>
        internal sealed class SearchJoinTarget {
            public SortedDictionary<String, SearchFilter> Filters = new SortedDictionary<String, SearchFilter>();
            public SortedDictionary<String, SearchFilter> JoinFilters = new SortedDictionary<String, SearchFilter>();
            public SearchKind Kind = SearchKind.None;
            public String TargetName = "";
            public SearchJoinTarget() {
            }
        }
        /// <summary>
        /// Operand produced by ToOperand or TypeMapper. AliasName holds the resolved table alias of
        /// a column operand and stays "" otherwise.
        /// </summary>
        internal sealed class SearchOperand : QueryParts {
            public String AliasName = "";
            public SearchOperand() {
            }
        }
        /// <summary>
        /// One search field being assembled. It holds the field name and type, up to two operators,
        /// scalar Values, and four reference lists that AppendCriteria pairs by index into
        /// searchValue elements.
        /// </summary>
        internal sealed class SearchFilter {
            public String FieldName = "";
            public String FieldType = "";
            public String Operator = "";
            public String SecondaryOperator = "";
            public ItemList<String> Values = new ItemList<String>();
            public ItemList<String> InternalIds = new ItemList<String>();
            public ItemList<String> ExternalIds = new ItemList<String>();
            public ItemList<String> TypeIds = new ItemList<String>();
            public ItemList<String> Names = new ItemList<String>();
            public SearchFilter() {
            }
            public SearchFilter(String fieldName, String fieldType, String op) {
                FieldName = fieldName;
                FieldType = fieldType;
                Operator = op;
            }
            public void AddInternalId(String value) {
                AddValues(InternalIds, value);
            }
            public void AddExternalId(String value) {
                AddValues(ExternalIds, value);
            }
            public void AddName(String value) {
                AddValues(Names, value);
            }
            public void AddTypeId(String value) {
                AddValues(TypeIds, value);
            }
            /// <summary>
            /// For multi-select types a non-empty value is parsed as one comma-delimited row and
            /// each item of its first row is added, so "1,2,3" adds three entries and an empty
            /// value adds nothing. Every other type stores the value as given, even when empty.
            /// </summary>
            private void AddValues(ItemList<String> target, String value) {
                if(StringUtil.EqualsIgnoreCase(FieldType, "SearchMultiSelectCustomField") || StringUtil.EqualsIgnoreCase(FieldType, "SearchMultiSelectField")) {
                    if(!StringUtil.IsNullOrEmptyText(value)) {
                        ElementCollection rows = new DelimitedParser(value, ",", false).Parse();
                        if(rows.Count() > 0) {
                            ElementCollection first = (ElementCollection)rows.Get(0);
                            foreach(Object item in first) {
                                target.Add((String)item);
                            }
                        }
                    }
                }
                else {
                    target.Add(value);
                }
            }
        }
    }
}
