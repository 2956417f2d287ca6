/*
 * Six system tables are served here. Each is a SysTable subclass that passes its table name to the
 * base constructor, fills a fixed Columns array in BuildColumns before calling base.BuildColumns,
 * and produces rows on demand in GetRows. Most GetRows methods cast the execution source to
 * SysTableConnection and take a DataConnection from GetContext; QueryStatsTable instead works only
 * from values resolved out of the statement. Rows are usually a JsonArray sized to Columns.Length,
 * filled at the slots named by each class's index constants, and wrapped in RowWrapper, RowPayload
 * and RowSource with ColumnLookup. SyncStatusTable instead sets values by column name on a row
 * from ResultRowFactory.g(). Because the other tables size their rows from Columns, GetRows relies
 * on BuildColumns having run first.
 */
namespace QueryEngine {
    /// <summary>
    /// Exposes the entries of the connector that ProviderInfo.GetConnector returns for a platform
    /// as rows of sys_connection_props. Depending on the IsSessionProperty value in the statement,
    /// it yields either the session-only entries with fixed descriptive text or the full described
    /// set with masking and a Visible filter.
    /// </summary>
    internal sealed class ConnectionPropertiesTable : SysTable {
        
        /// <summary>
        /// Column positions 0 through 18. Each constant is both the slot in Columns that
        /// BuildColumns fills and the slot in every row's JsonArray that GetRows writes, so
        /// changing a value moves both together.
        /// </summary>
        public static readonly int NameColumn = 0;
        
        public static readonly int DescriptionColumn = 1;
        
        public static readonly int TypeColumn = 2;
        
        public static readonly int ValuesColumn = 3;
        
        public static readonly int DefaultColumn = 4;
        
        public static readonly int CategoryColumn = 5;
        
        public static readonly int RequiredColumn = 6;
        
        public static readonly int ValueColumn = 7;
        
        public static readonly int IsSessionPropertyColumn = 8;
        
        public static readonly int SensitivityColumn = 9;
        
        public static readonly int PropertyNameColumn = 10;
        
        public static readonly int OrdinalColumn = 11;
        
        public static readonly int CatOrdinalColumn = 12;
        
        public static readonly int HierarchyColumn = 13;
        
        public static readonly int VisibleColumn = 14;
        
        public static readonly int EtcColumn = 15;
        
        public static readonly int PlatformColumn = 16;
        
        public static readonly int AliasColumn = 17;
        
        public static readonly int UserCredentialColumn = 18;
        
        public ConnectionPropertiesTable() : 
                base("sys_connection_props") {
        }
        public override void BuildColumns() {
            // FirstColumnIndex is 19, one past the last fixed constant. With an empty
            // ColumnDefinitions array, Columns has exactly 19 slots, and every one is assigned
            // below before base.BuildColumns runs.
            base.FirstColumnIndex = 19;
            base.ColumnDefinitions = new ColumnDefinition[0];
            base.Columns = new IColumnInfo[base.FirstColumnIndex + ColumnDefinitions.Length];
            base.Columns[NameColumn] = this.CreateColumn(NameColumn, "Name", 255);
            base.Columns[DescriptionColumn] = this.CreateColumn(DescriptionColumn, "ShortDescription", 2000);
            base.Columns[TypeColumn] = this.CreateColumn(TypeColumn, "Type", 255);
            base.Columns[ValuesColumn] = this.CreateColumn(ValuesColumn, "Values", 2000);
            base.Columns[DefaultColumn] = this.CreateColumn(DefaultColumn, "Default", 2000);
            base.Columns[CategoryColumn] = this.CreateColumn(CategoryColumn, "Category", 255);
            base.Columns[RequiredColumn] = this.CreateBooleanColumn(RequiredColumn, "Required");
            base.Columns[ValueColumn] = this.CreateColumn(ValueColumn, "Value", 2000);
            base.Columns[IsSessionPropertyColumn] = this.CreateColumn(IsSessionPropertyColumn, "IsSessionProperty", 255);
            base.Columns[SensitivityColumn] = this.CreateColumn(SensitivityColumn, "Sensitivity", 255);
            base.Columns[PropertyNameColumn] = this.CreateColumn(PropertyNameColumn, "PropertyName", 255);
            base.Columns[OrdinalColumn] = this.CreateDateColumn(OrdinalColumn, "Ordinal");
            base.Columns[CatOrdinalColumn] = this.CreateDateColumn(CatOrdinalColumn, "CatOrdinal");
            base.Columns[HierarchyColumn] = this.CreateColumn(HierarchyColumn, "Hierarchy", 255);
            base.Columns[VisibleColumn] = this.CreateBooleanColumn(VisibleColumn, "Visible");
            base.Columns[EtcColumn] = this.CreateColumn(EtcColumn, "ETC", 2000);
            // Platform is the only pseudo column. GetRows reads "platform" from the statement as
            // an input and writes no row value for PlatformColumn in either branch.
            base.Columns[PlatformColumn] = this.CreatePseudoColumn(PlatformColumn, "platform", 20);
            base.Columns[AliasColumn] = this.CreateColumn(AliasColumn, "alias", 2000);
            base.Columns[UserCredentialColumn] = this.CreateBooleanColumn(UserCredentialColumn, "usercredential");
            base.BuildColumns();
        }
        /// <summary>
        /// Resolves platform and IsSessionProperty from the statement, looks up the connector for
        /// that platform, then walks its entries and emits one row per entry that passes the
        /// branch's checks.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context) {
            DataConnection connection = ((SysTableConnection)(source)).GetContext();
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            IDocumentNode row;
            // StringUtil.AS receives the resolved platform together with "ado". StringUtil.Ax
            // receives the resolved IsSessionProperty text together with false, and its result
            // picks the branch below.
            string platform = StringUtil.AS(this.ResolveNameOnly(statement, "platform", context), "ado");
            bool sessionOnly = StringUtil.Ax(this.ResolveNameOnly(statement, "IsSessionProperty", context), false);
            // The session branch keeps only entries whose field 13 passes StringUtil.Ax, writes
            // fixed metadata and reads each value unmasked. The other branch hides entries flagged
            // by IsOptionKeyF, masks flagged values, applies the Visible filter and copies
            // metadata fields from the handle.
            if (sessionOnly) {
                ConnectorHandle handle = ProviderInfo.GetConnector(platform);
                // An unknown platform gives an empty list rather than an error, so the query
                // returns zero rows.
                if (handle == null) {
                    ItemList<IDocumentNode> empty = new ItemList<IDocumentNode>();
                    return empty;
                }
                // Loops as long as handle.O() returns true. In both branches field 0 of M is used
                // as the property name and field 13 is the value tested as the session flag.
                while (handle.O()) {
                    // Entries whose M(13) does not pass StringUtil.Ax with false are skipped, so
                    // only session entries reach the row below.
                    if (!StringUtil.Ax(handle.M(13), false)) {
                        continue;
                    }
                    string name = handle.M(0);
                    // The value comes from GetOptionString with no masking, unlike the non-session
                    // branch.
                    string value = connection.GetOptionString(name);
                    JsonArray values = new JsonArray(Columns.Length);
                    values.C(Columns.Length);
                    values.F(NameColumn, name);
                    // Session rows carry fixed metadata: type String, not required, not visible,
                    // no user credential, empty values, default, category and alias, and null
                    // sensitivity, ordinals, hierarchy and ETC.
                    values.F(DescriptionColumn, "This is a session property, used to save information about this connection.");
                    values.F(TypeColumn, "String");
                    values.F(ValuesColumn, "");
                    values.F(DefaultColumn, "");
                    values.F(CategoryColumn, "");
                    values.F(RequiredColumn, "false");
                    values.F(ValueColumn, value);
                    values.F(IsSessionPropertyColumn, "true");
                    values.F(SensitivityColumn, null);
                    values.F(PropertyNameColumn, name);
                    values.F(OrdinalColumn, null);
                    values.F(CatOrdinalColumn, null);
                    values.F(HierarchyColumn, null);
                    values.F(VisibleColumn, "false");
                    values.F(EtcColumn, null);
                    values.F(AliasColumn, "");
                    values.F(UserCredentialColumn, "false");
                    // The RowSource binds the JsonArray to ColumnLookup, so the slot each value
                    // was written to must match its column constant.
                    row = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, values, null)), true);
                    rows.Add(row);
                }
            }
            else {
                // The Visible parameter values become a filter list; when it is null, no
                // visibility filtering happens.
                string[] visibleFilter = this.GetParameterValues(statement, "Visible", context);
                ConnectorHandle handle = ProviderInfo.GetConnector(platform);
                if (handle == null) {
                    ItemList<IDocumentNode> empty = new ItemList<IDocumentNode>();
                    return empty;
                }
                // alwaysShown lists names exempt from both the IsOptionKeyF hiding and the Visible
                // filter. It is only set when StringUtil.Ay matches "apiserver" against the
                // platform; otherwise it stays null and no name is exempt.
                string[] alwaysShown = null;
                if (StringUtil.Ay("apiserver", platform)) {
                    string[] names = new string[1];
                    names[0] = "RTK";
                    alwaysShown = names;
                }
                while (handle.O()) {
                    string name = handle.M(0);
                    bool isSessionProperty = StringUtil.Ax(handle.M(13), false);
                    // An entry is dropped when IsOptionKeyF is true for its name, unless
                    // StringUtil.AB finds the name in alwaysShown. For example, with platform
                    // "apiserver", the entry named "RTK" stays even when IsOptionKeyF returns
                    // true.
                    if (connection.IsOptionKeyF(name) && !(alwaysShown != null && StringUtil.AB(alwaysShown, name) != -1)) {
                        continue;
                    }
                    string value;
                    // Non-session entries that IsOptionKeyA or IsMaskedOption flags are reported
                    // as "*****" instead of their stored text. A session entry is never masked
                    // here, even when flagged.
                    if (!isSessionProperty && (connection.IsOptionKeyA(name) || connection.IsMaskedOption(name))) {
                        value = "*****";
                    }
                    else {
                        value = connection.GetOptionString(name);
                    }
                    // With a filter present, handle.x() is turned into "true" or "false", and that
                    // text must be found in visibleFilter. For example, a filter of {"true"} with
                    // x() false drops the entry unless its name is in alwaysShown.
                    if (visibleFilter != null && StringUtil.AB(visibleFilter, ((handle.x() ? "true" : "false"))) == -1 && !(alwaysShown != null && StringUtil.AB(alwaysShown, name) != -1)) {
                        continue;
                    }
                    JsonArray values = new JsonArray(Columns.Length);
                    values.C(Columns.Length);
                    // The display name comes from field 1, while PropertyNameColumn gets field 0,
                    // so Name and PropertyName can differ. The other fields map by their own
                    // index, with field 18 going to the user credential column.
                    values.F(NameColumn, handle.M(1));
                    values.F(DescriptionColumn, handle.M(5));
                    values.F(TypeColumn, handle.M(2));
                    values.F(ValuesColumn, handle.M(4));
                    values.F(DefaultColumn, handle.M(3));
                    values.F(CategoryColumn, handle.M(7));
                    values.F(RequiredColumn, handle.M(6));
                    values.F(ValueColumn, value);
                    values.F(IsSessionPropertyColumn, handle.M(13));
                    values.F(SensitivityColumn, handle.M(9));
                    values.F(PropertyNameColumn, name);
                    // Ordinal and category ordinal texts for which StringUtil.wF returns true are
                    // stored as null instead of being passed through.
                    string ordinal = handle.M(10);
                    values.F(OrdinalColumn, StringUtil.wF(ordinal) ? null : ordinal);
                    string categoryOrdinal = handle.M(11);
                    values.F(CatOrdinalColumn, StringUtil.wF(categoryOrdinal) ? null : categoryOrdinal);
                    values.F(HierarchyColumn, handle.M(12));
                    values.F(VisibleColumn, handle.M(8));
                    values.F(EtcColumn, handle.M(14));
                    values.F(AliasColumn, handle.M(15));
                    values.F(UserCredentialColumn, handle.M(18));
                    row = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, values, null)), true);
                    rows.Add(row);
                }
            }
            return rows;
        }
    }
    
    /// <summary>
    /// Lists table and view type names, one row per type, with the second column holding "TABLE" or
    /// "VIEW" according to which list the name came from.
    /// </summary>
    internal sealed class TableTypesTable : SysTable {
        
        public static readonly int TableNameColumn = 0;
        
        public static readonly int TableTypeColumn = 1;
        
        public TableTypesTable() : 
                base("sys_tableTypes") {
        }
        public override void BuildColumns() {
            // Two fixed columns, Name and Type, are built directly as ColumnDefinition3 objects.
            this.FirstColumnIndex = 2;
            this.ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[this.FirstColumnIndex + this.ColumnDefinitions.Length];
            // Each string argument is passed through StringUtil.mY only when NameLocalizer.E is
            // true; otherwise it is used as written. TableName is the name given to the base
            // constructor.
            this.Columns[TableNameColumn] = new ColumnDefinition3(TableNameColumn, NameLocalizer.E ? StringUtil.mY("EvdeFen") : "EvdeFen", NameLocalizer.E ? StringUtil.mY("AmazonDynamoDB") : "AmazonDynamoDB", NameLocalizer.E ? StringUtil.mY(TableName) : TableName, NameLocalizer.E ? StringUtil.mY(TableName) : TableName, NameLocalizer.E ? StringUtil.mY("Name") : "Name", NameLocalizer.E ? StringUtil.mY("Name") : "Name", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
            this.Columns[TableTypeColumn] = new ColumnDefinition3(TableTypeColumn, NameLocalizer.E ? StringUtil.mY("EvdeFen") : "EvdeFen", NameLocalizer.E ? StringUtil.mY("AmazonDynamoDB") : "AmazonDynamoDB", NameLocalizer.E ? StringUtil.mY(TableName) : TableName, NameLocalizer.E ? StringUtil.mY(TableName) : TableName, NameLocalizer.E ? StringUtil.mY("Type") : "Type", NameLocalizer.E ? StringUtil.mY("Type") : "Type", 16, 0, 50, 0, 0, false, false, false, false, false, false, false, null, null, null);
            base.BuildColumns();
        }
        /// <summary>
        /// All table types are emitted before all view types. The result has one row per entry in
        /// the two lists combined.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context) {
            DataConnection connection = ((SysTableConnection)(source)).GetContext();
            CacheConfig metadata = connection.GetMetadataProvider();
            string[] tableTypes;
            string[] viewTypes;
            // When there is no metadata provider, the fallback is a single "TABLE" and a single
            // "VIEW" entry, so the result has exactly two rows: (TABLE, TABLE) and (VIEW, VIEW).
            if (metadata != null) {
                tableTypes = metadata.GetTableTypes();
                viewTypes = metadata.GetViewTypes();
            }
            else {
                string[] types = new string[1];
                types[0] = "TABLE";
                tableTypes = types;
                types = new string[1];
                types[0] = "VIEW";
                viewTypes = types;
            }
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            // Here values are appended with Add in column order rather than set by index, so the
            // type name must be added before the kind. For example, table types {"TABLE", "SYSTEM
            // TABLE"} give rows (TABLE, TABLE) and (SYSTEM TABLE, TABLE).
            for (int index = 0; (index < tableTypes.Length); index++) {
                JsonArray values = new JsonArray(Columns.Length);
                values.Add(tableTypes[index]);
                values.Add("TABLE");
                IDocumentNode row = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, values, null)), true);
                rows.Add(row);
            }
            for (int index = 0; (index < viewTypes.Length); index++) {
                JsonArray values = new JsonArray(Columns.Length);
                values.Add(viewTypes[index]);
                values.Add("VIEW");
                IDocumentNode row = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, values, null)), true);
                rows.Add(row);
            }
            ItemList<IDocumentNode> result = rows;
            return result;
        }
    }
    
    /// <summary>
    /// Reports the connection's SQL capabilities and related settings as NAME/VALUE rows,
    /// optionally narrowed by a single column comparison taken from the statement's filter.
    /// </summary>
    internal sealed class SqlInfoTable : SysTable {
        
        public static readonly int NameColumn;
        
        public static readonly int ValueColumn;
        
        /// <summary>
        /// Parallel arrays. The lower-case entry at index i is the feature name checked on the
        /// connection, and the upper-case entry at the same index is the text written to
        /// AGGREGATE_FUNCTIONS. Both must keep the same length and order.
        /// </summary>
        public static readonly string[] AggregateFunctionNamesLower;
        
        public static readonly string[] AggregateFunctionNamesUpper;
        
        static SqlInfoTable() {
            NameColumn = 0;
            ValueColumn = 1;
            string[] names = new string[7];
            names[0] = "avg";
            names[1] = "count";
            names[2] = "max";
            names[3] = "min";
            names[4] = "sum";
            names[5] = "distinct";
            names[6] = "countdistinct";
            AggregateFunctionNamesLower = names;
            names = new string[7];
            names[0] = "AVG";
            names[1] = "COUNT";
            names[2] = "MAX";
            names[3] = "MIN";
            names[4] = "SUM";
            names[5] = "DISTINCT";
            names[6] = "COUNTDISTINCT";
            AggregateFunctionNamesUpper = names;
        }
        
        public SqlInfoTable() : 
                base("sys_sqlinfo") {
        }
        public override void BuildColumns() {
            this.FirstColumnIndex = 2;
            this.ColumnDefinitions = new ColumnDefinition[0];
            base.Columns = new IColumnInfo[this.FirstColumnIndex + this.ColumnDefinitions.Length];
            base.Columns[NameColumn] = this.CreateColumn(NameColumn, "NAME", 255);
            base.Columns[ValueColumn] = this.CreateColumn(ValueColumn, "VALUE", 2000);
            base.BuildColumns();
        }
        /// <summary>
        /// Builds every info row first, then filters only when statement.fw() is a ComparisonNode
        /// whose H() is a ColumnExpression and whose O() and I() are both non-null. Any other
        /// filter shape, or no filter, returns all rows.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context) {
            DataConnection connection = ((SysTableConnection)(source)).GetContext();
            ItemList<IDocumentNode> rows = this.BuildInfoRows(connection);
            CaptureFilter condition = statement.fw();
            if ((condition is ComparisonNode)) {
                ComparisonNode comparison = ((ComparisonNode)(condition));
                if ((((comparison.H() is ColumnExpression) && (comparison.O() != null)) && (comparison.I() != null))) {
                    try {
                        // FilterRows gets the column name from p(), the operator from O() and the
                        // compared text from I().fr().Q(null).
                        ItemList<IDocumentNode> filtered = FilterRows(comparison.p(), comparison.O(), comparison.I().fr().Q(null), rows);
                        return filtered;
                    }
                    catch (System.Exception ex) {
                        // Any exception raised while filtering is rethrown as a CdcException that
                        // keeps the original as its inner exception.
                        throw new CdcException("", ExceptionFormatter.k(ex), ex);
                    }
                }
            }
            return rows;
        }
        
        /// <summary>
        /// Produces a fixed sequence of rows, in this order, from feature flags tested with
        /// IsFeatureEnabled and from option values keyed by ConfigKey numbers. Every row is added
        /// even when its value is null, except DIALECT.
        /// </summary>
        private ItemList<IDocumentNode> BuildInfoRows(DataConnection connection) {
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            // With "aggs" enabled, all seven aggregates are listed. Otherwise only those whose
            // lower-case name is enabled on its own are joined by ", ". For example, only "count"
            // and "sum" enabled gives "COUNT, SUM".
            if (connection.IsFeatureEnabled("aggs")) {
                rows.Add(CreateRow("AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
            }
            else {
                SqlBuilder aggregates = new SqlBuilder();
                for (int index = 0; (index < AggregateFunctionNamesLower.Length); index++) {
                    if (connection.IsFeatureEnabled(AggregateFunctionNamesLower[index])) {
                        // The separator is added only when builder.C() is above zero, so the list
                        // has no leading comma.
                        if ((aggregates.C() > 0)) {
                            aggregates.Py(", ");
                        }
                        aggregates.Py(AggregateFunctionNamesUpper[index]);
                    }
                }
                rows.Add(CreateRow("AGGREGATE_FUNCTIONS", aggregates.ToString()));
            }
            rows.Add(CreateRow("COUNT", ((connection.IsFeatureEnabled("count") ? "YES" : "NO"))));
            rows.Add(CreateRow("CREATE_TABLE", ((connection.IsFeatureEnabled("create") ? "CREATE_TABLE" : "NO"))));
            // "[" and "]" are passed as the defaults for the quote characters.
            rows.Add(CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.GetOptionTextOrDefault(((ConfigKey)(59)), "[")));
            rows.Add(CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.GetOptionTextOrDefault(((ConfigKey)(58)), "]")));
            SqlBuilder operators = new SqlBuilder();
            // A null array from ProviderInfo.GetSqlOperators leaves SUPPORTED_OPERATORS as the
            // empty text of an unused builder.
            if ((GetSupportedOperators() != null)) {
                string[] supported = GetSupportedOperators();
                for (int index = 0; (index < supported.Length); index++) {
                    string op = supported[index];
                    if ((operators.C() > 0)) {
                        operators.Py(", ");
                    }
                    operators.Py(op);
                }
            }
            rows.Add(CreateRow("SUPPORTED_OPERATORS", operators.ToString()));
            // GROUP_BY is "NO" unless "groupby" is enabled. Then it is "NO_RELATION" or
            // "EQUALS_SELECT", and "groupbycollate" appends ", SQL_GB_COLLATE", giving for example
            // "EQUALS_SELECT, SQL_GB_COLLATE".
            string groupBy = "NO";
            if (connection.IsFeatureEnabled("groupby")) {
                groupBy = "";
                if (connection.IsFeatureEnabled("groupbynorelation")) {
                    groupBy = "NO_RELATION";
                }
                else {
                    groupBy = "EQUALS_SELECT";
                }
                if (connection.IsFeatureEnabled("groupbycollate")) {
                    groupBy = (groupBy + ", SQL_GB_COLLATE");
                }
            }
            rows.Add(CreateRow("GROUP_BY", groupBy));
            string joins = "";
            // When both "joins" and "joinsfull" are enabled, "joins" wins because it is tested
            // first. OJ_CAPABILITIES and OUTER_JOINS report "NO" only when neither flag is set.
            if (connection.IsFeatureEnabled("joins")) {
                joins = "LEFT, RIGHT, FULL, INNER";
            }
            else if (connection.IsFeatureEnabled("joinsfull")) {
                joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
            }
            rows.Add(CreateRow("OJ_CAPABILITIES", ((((connection.IsFeatureEnabled("joins") || connection.IsFeatureEnabled("joinsfull")) ? joins : "NO")))));
            rows.Add(CreateRow("OUTER_JOINS", (((connection.IsFeatureEnabled("joins") || connection.IsFeatureEnabled("joinsfull")) ? "YES" : "NO"))));
            string subqueries = "";
            // "subqueriesfull" is tested first, so it takes precedence when both subquery flags
            // are enabled. If neither is set, StringUtil.wF decides between "NO" and the text.
            if (connection.IsFeatureEnabled("subqueriesfull")) {
                subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
            }
            else if (connection.IsFeatureEnabled("subqueries")) {
                subqueries = "COMPARISON, EXISTS, IN";
            }
            rows.Add(CreateRow("SUBQUERIES", ((StringUtil.wF(subqueries) ? "NO" : subqueries))));
            // Each function list is read from its option and passed to the matching Format method.
            // That method substitutes its built-in default list when StringUtil.wF returns true
            // for the option text.
            rows.Add(CreateRow("STRING_FUNCTIONS", FormatStringFunctions(connection.GetOptionText(((ConfigKey)(132))))));
            rows.Add(CreateRow("NUMERIC_FUNCTIONS", FormatNumericFunctions(connection.GetOptionText(((ConfigKey)(74))))));
            rows.Add(CreateRow("TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(connection.GetOptionText(((ConfigKey)(154))))));
            rows.Add(CreateRow("REPLICATION_SKIP_TABLES", connection.GetOptionTextOrDefault(((ConfigKey)(110)), null)));
            rows.Add(CreateRow("REPLICATION_TIMECHECK_COLUMNS", connection.GetOptionTextOrDefault(((ConfigKey)(107)), null)));
            rows.Add(CreateRow("IDENTIFIER_PATTERN", connection.GetOptionTextOrDefault(((ConfigKey)(60)), null)));
            rows.Add(CreateRow("SUPPORT_TRANSACTION", ((connection.GetOptionBool(((ConfigKey)(148)), false) ? "YES" : "NO"))));
            // DIALECT is the only conditional row. It appears when the option object is non-null
            // and not an EmptyDialect, and the object is then cast to string.
            object dialect = connection.GetOptionObject(((ConfigKey)(45)));
            if (((dialect != null) 
                        && !(dialect is EmptyDialect))) {
                rows.Add(CreateRow("DIALECT", ((string)(dialect))));
            }
            rows.Add(CreateRow("KEY_PROPERTIES", connection.GetOptionTextOrDefault(((ConfigKey)(67)), null)));
            rows.Add(CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", ((connection.GetOptionBool(((ConfigKey)(146)), false) ? "YES" : "NO"))));
            rows.Add(CreateRow("SUPPORTS_MULTIPLE_CATALOGS", ((connection.GetOptionBool(((ConfigKey)(145)), false) ? "YES" : "NO"))));
            // The names are upper-cased at run time, so these rows are DATASYNCVERSION and
            // DATASYNCCATEGORY, each valued from ProviderInfo.GetProductSetting.
            rows.Add(CreateRow("DataSyncVersion".ToUpper(), ProviderInfo.GetProductSetting("DataSyncVersion")));
            rows.Add(CreateRow("DataSyncCategory".ToUpper(), ProviderInfo.GetProductSetting("DataSyncCategory")));
            rows.Add(CreateRow("SUPPORTSENHANCEDSQL", ((SupportsEnhancedSql(connection) ? "true" : "false"))));
            // The value is YES when any one of bulkinsert, bulkupdate or bulkdelete is enabled.
            rows.Add(CreateRow("SUPPORTS_BATCH_OPERATIONS", ((((connection.IsFeatureEnabled("bulkinsert") || connection.IsFeatureEnabled("bulkupdate")) 
                            || connection.IsFeatureEnabled("bulkdelete")) ? "YES" : "NO"))));
            rows.Add(CreateRow("SQL_CAP", GetSqlCapabilities()));
            rows.Add(CreateRow("PREFERRED_CACHE_OPTIONS", ((string)(connection.GetRawSetting(((ConfigKey)(85)))))));
            rows.Add(CreateRow("ENABLE_EF_ADVANCED_QUERY", ((connection.GetOptionBool(((ConfigKey)(48)), false) ? "YES" : "NO"))));
            rows.Add(CreateRow("PSEUDO_COLUMNS", connection.GetOptionTextOrDefault(((ConfigKey)(89)), null)));
            rows.Add(CreateRow("MERGE_ALWAYS", ((connection.GetOptionBool(((ConfigKey)(71)), false) ? "true" : "false"))));
            rows.Add(CreateRow("REPLICATION_MIN_DATE_QUERY", connection.GetOptionTextOrDefault(((ConfigKey)(102)), null)));
            rows.Add(CreateRow("REPLICATION_MIN_FUNCTION", connection.GetOptionTextOrDefault(((ConfigKey)(103)), null)));
            rows.Add(CreateRow("REPLICATION_START_DATE", connection.GetOptionTextOrDefault(((ConfigKey)(104)), null)));
            rows.Add(CreateRow("REPLICATION_MAX_DATE_QUERY", connection.GetOptionTextOrDefault(((ConfigKey)(100)), null)));
            rows.Add(CreateRow("REPLICATION_MAX_FUNCTION", connection.GetOptionTextOrDefault(((ConfigKey)(101)), null)));
            rows.Add(CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.GetOptionTextOrDefault(((ConfigKey)(108)), null)));
            rows.Add(CreateRow("CHECKCACHE_USE_PARENTID", ((connection.GetOptionBool(((ConfigKey)(38)), false) ? "true" : "false"))));
            // A null list gives an empty value; otherwise the list is passed to StringUtil.wF
            // together with ",".
            string[] schemaProcedures = connection.GetOptionListOrDefault(((ConfigKey)(40)), null);
            rows.Add(CreateRow("CREATE_SCHEMA_PROCEDURES", ((schemaProcedures != null) ? StringUtil.wF(",", schemaProcedures) : "")));
            rows.Add(CreateRow("ALLOW_MULTIPLE_SCHEMAS", ((connection.GetOptionBool(((ConfigKey)(4)), false) ? "YES" : "NO"))));
            ItemList<IDocumentNode> result = rows;
            return result;
        }
        
        /// <summary>
        /// Keeps the rows whose value in the named column matches the pattern. Rows with a null
        /// value there are dropped. An operator that is neither accepted by LikeMatcher.M against
        /// "LIKE" nor exactly "=" matches nothing, so the result is empty.
        /// </summary>
        private static ItemList<IDocumentNode> FilterRows(string columnName, string op, string pattern, ItemList<IDocumentNode> rows) {
            ItemList<IDocumentNode> matches = new ItemList<IDocumentNode>();
            ColumnEnumerator<IDocumentNode> enumerator = rows.CreateEnumerator();
            try {
                while (enumerator.MoveNext()) {
                    IDocumentNode row = enumerator.Current;
                    string value = row.Gq(columnName);
                    if ((value != null)) {
                        bool matched = false;
                        // For the LIKE case, the pattern goes through StringUtil.mg before
                        // WildcardMatcher2.MatchIgnoreCase compares it with the value.
                        if (LikeMatcher.M(op, "LIKE")) {
                            matched = WildcardMatcher2.MatchIgnoreCase(value, StringUtil.mg(pattern));
                        }
                        else if (op.Equals("=")) {
                            matched = LikeMatcher.M(value, pattern);
                        }
                        if (matched) {
                            matches.Add(row);
                        }
                    }
                }
            }
            finally {
                // The enumerator is disposed even when matching throws; GetRows then turns that
                // exception into a CdcException.
                if ((enumerator != null)) {
                    ((System.IDisposable)(enumerator)).Dispose();
                }
            }
            ItemList<IDocumentNode> result = matches;
            return result;
        }
        
        /// <summary>
        /// Builds a row sized to Columns.Length with the name at slot 0 and the value at slot 1.
        /// </summary>
        private IDocumentNode CreateRow(string name, string value) {
            JsonArray values = new JsonArray(base.Columns.Length);
            values.C(base.Columns.Length);
            values.F(NameColumn, name);
            values.F(ValueColumn, value);
            IDocumentNode row = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, values, ((JsonArray)(null)))), true);
            return row;
        }
        
        private static string[] GetSupportedOperators() {
            string[] operators = ProviderInfo.GetSqlOperators();
            return operators;
        }
        
        /// <summary>
        /// Splits the option text on commas with StringUtil.wx, trims and upper-cases each part,
        /// and rejoins the parts with "," and no spaces. For example, " ascii, concat " becomes
        /// "ASCII,CONCAT".
        /// </summary>
        private static string FormatStringFunctions(string functions) {
            if (!(StringUtil.wF(functions))) {
                SqlBuilder builder = new SqlBuilder();
                string[] parts = StringUtil.wx(functions, ',');
                for (int index = 0; (index < parts.Length); index++) {
                    string part = parts[index];
                    string trimmed = part.Trim();
                    if ((builder.C() > 0)) {
                        builder.Py(",");
                    }
                    builder.Py(trimmed.ToUpper());
                }
                return builder.ToString();
            }
            return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
        }
        
        /// <summary>
        /// Uses the same normalization as FormatStringFunctions; only the fallback list differs.
        /// </summary>
        private static string FormatNumericFunctions(string functions) {
            if (!(StringUtil.wF(functions))) {
                SqlBuilder builder = new SqlBuilder();
                string[] parts = StringUtil.wx(functions, ',');
                for (int index = 0; (index < parts.Length); index++) {
                    string part = parts[index];
                    string trimmed = part.Trim();
                    if ((builder.C() > 0)) {
                        builder.Py(",");
                    }
                    builder.Py(trimmed.ToUpper());
                }
                return builder.ToString();
            }
            return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
        }
        
        /// <summary>
        /// Uses the same normalization as FormatStringFunctions, with a four-entry fallback list.
        /// </summary>
        private static string FormatTimeDateFunctions(string functions) {
            if (!(StringUtil.wF(functions))) {
                SqlBuilder builder = new SqlBuilder();
                string[] parts = StringUtil.wx(functions, ',');
                for (int index = 0; (index < parts.Length); index++) {
                    string part = parts[index];
                    string trimmed = part.Trim();
                    if ((builder.C() > 0)) {
                        builder.Py(",");
                    }
                    builder.Py(trimmed.ToUpper());
                }
                return builder.ToString();
            }
            return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
        }
        
        /// <summary>
        /// Walks the chain of executors starting at GetExecutor by repeatedly calling oa(), and
        /// reports true if any executor along the way is an ExecutionModel. The walk continues
        /// after a match and stops only when oa() yields null or throws.
        /// </summary>
        private static bool SupportsEnhancedSql(DataConnection connection) {
            bool supported = false;
            IExecutionSource executor = connection.GetExecutor();
            while ((executor != null)) {
                if ((executor is ExecutionModel)) {
                    supported = true;
                }
                try {
                    // An exception from oa() ends the walk at the current executor.
                    executor = executor.oa();
                }
                catch (System.Exception ) {
                    break;
                }
            }
            bool result = supported;
            return result;
        }
        
        private static string GetSqlCapabilities() {
            string capabilities = ProviderInfo.GetSupportedCommands();
            return capabilities;
        }
    }
    
    /// <summary>
    /// Lists query statistics records returned by QueryStatProvider.W, given the Id and
    /// ConnectionId values resolved from the statement, one row per record.
    /// </summary>
    internal sealed class QueryStatsTable : SysTable {
        public QueryStatsTable() : 
                base("sys_querystats") {
        }
        /// <summary>
        /// The five index constants are declared at the end of the class. Static readonly fields
        /// are initialized before any instance is built, so their position in the file does not
        /// matter here.
        /// </summary>
        public override void BuildColumns() {
            base.FirstColumnIndex = 5;
            base.ColumnDefinitions = new ColumnDefinition[0];
            base.Columns = new IColumnInfo[base.FirstColumnIndex + ColumnDefinitions.Length];
            base.Columns[IdColumn] = this.CreateColumn(IdColumn, "Id", 255);
            base.Columns[SqlColumn] = this.CreateColumn(SqlColumn, "Sql", 255);
            base.Columns[StartTimeColumn] = this.CreateFloatColumn(StartTimeColumn, "StartTime");
            base.Columns[IsRunningColumn] = this.CreateBooleanColumn(IsRunningColumn, "IsRunning");
            base.Columns[AffectedRowsColumn] = this.CreateTimeColumn(AffectedRowsColumn, "AffectedRows");
            base.BuildColumns();
        }
        /// <summary>
        /// Unlike the other tables, this GetRows never touches the execution source or the
        /// connection.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context) {
            string id = this.ResolveNameOnly(statement, "Id", context);
            string connectionId = this.ResolveNameOnly(statement, "ConnectionId", context);
            ItemList<IDocumentNode> rows = GetStats(connectionId, id);
            return rows;
        }
        
        private ItemList<IDocumentNode> GetStats(string connectionId, string id) {
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            QueryStatRecord[] records = QueryStatProvider.W(connectionId, id);
            for (int index = 0; (index < records.Length); index++) {
                QueryStatRecord record = records[index];
                rows.Add(CreateRow(record));
            }
            ItemList<IDocumentNode> result = rows;
            return result;
        }
        
        private IDocumentNode CreateRow(QueryStatRecord record) {
            JsonArray values = new JsonArray(Columns.Length);
            values.C(Columns.Length);
            values.F(IdColumn, record.O);
            values.F(SqlColumn, record.U);
            // When record.y is set, its text comes from oK with the "yyyy-MM-dd HH:mm:ss" pattern;
            // otherwise StartTime is null.
            values.F(StartTimeColumn, ((record.y == null) ? null : record.y.oK("yyyy-MM-dd HH:mm:ss")));
            values.F(IsRunningColumn, ((record.E ? "true" : "false")));
            // string.Concat converts record.G to its text form for the row.
            values.F(AffectedRowsColumn, string.Concat(record.G));
            IDocumentNode row = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, values, null)), true);
            return row;
        }
        
        public static readonly int IdColumn = 0;
        
        public static readonly int SqlColumn = 1;
        
        public static readonly int StartTimeColumn = 2;
        
        public static readonly int IsRunningColumn = 3;
        
        public static readonly int AffectedRowsColumn = 4;
    }
    
    /// <summary>
    /// Reports replication status entries, one row per step of a ReplicationState, optionally
    /// narrowed by a query resolved from the statement.
    /// </summary>
    internal sealed class SyncStatusTable : SysTable {
        
        public static readonly int ReplicateIdColumn = 0;
        
        public static readonly int SourceColumn = 1;
        
        public static readonly int DestinationColumn = 2;
        
        public static readonly int QueryColumn = 3;
        
        public static readonly int LastModTimeColumn = 4;
        
        public static readonly int LastRunTimeColumn = 5;
        
        public static readonly int StatusColumn = 6;
        
        public static readonly int InfoColumn = 7;
        
        public static readonly int AffectedRowsColumn = 8;
        
        public static readonly int OtherColumn = 9;
        
        public SyncStatusTable() : 
                base("sys_syncstatus") {
        }
        public override void BuildColumns() {
            base.FirstColumnIndex = 10;
            base.ColumnDefinitions = new ColumnDefinition[0];
            base.Columns = new IColumnInfo[base.FirstColumnIndex + ColumnDefinitions.Length];
            base.Columns[ReplicateIdColumn] = this.CreateColumn(ReplicateIdColumn, "ReplicateId", 255);
            base.Columns[SourceColumn] = this.CreateColumn(SourceColumn, "Source", 4000);
            base.Columns[DestinationColumn] = this.CreateColumn(DestinationColumn, "Destination", 4000);
            base.Columns[QueryColumn] = this.CreateColumn(QueryColumn, "Query", 4000);
            base.Columns[LastModTimeColumn] = this.CreateFloatColumn(LastModTimeColumn, "LastModTime");
            base.Columns[LastRunTimeColumn] = this.CreateFloatColumn(LastRunTimeColumn, "LastRunTime");
            base.Columns[StatusColumn] = this.CreateColumn(StatusColumn, "Status", 255);
            base.Columns[InfoColumn] = this.CreateColumn(InfoColumn, "Info", 255);
            base.Columns[AffectedRowsColumn] = this.CreateTimeColumn(AffectedRowsColumn, "AffectedRows");
            base.Columns[OtherColumn] = this.CreateColumn(OtherColumn, "Other", 4000);
            base.BuildColumns();
        }
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context) {
            DataConnection connection = ((SysTableConnection)(source)).GetContext();
            string query = this.ResolveNameOnly(statement, "Query", context);
            ItemList<IDocumentNode> rows = GetSyncStatus(query, connection);
            return rows;
        }
        
        /// <summary>
        /// Builds rows by column name through DK on rows from ResultRowFactory.g(), so the names
        /// used below must match those given in BuildColumns.
        /// </summary>
        private static ItemList<IDocumentNode> GetSyncStatus(string query, DataConnection connection) {
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            QueryPlan plan = null;
            // A plan is built with CommandParameter.A and BM only when StringUtil.wF returns false
            // for the query. Otherwise the plan stays null and is still passed to state.H.
            if (!(StringUtil.wF(query))) {
                plan = CommandParameter.A(query).BM();
            }
            ReplicationState state = ReplicationState.d(connection, connection.CreateRuntimeInfo());
            state.H(plan);
            // Loops while state.S() returns true, adding one row each time.
            while (state.S()) {
                IDocumentNode row = ResultRowFactory.g();
                row.DK("ReplicateId", state.Y());
                row.DK("Source", state.C());
                row.DK("Destination", state.A());
                row.DK("Query", state.Q());
                // Both time columns use oK with the "yyyy-MM-dd'T'HH:mm:ssZ" pattern when the
                // value exists, and null otherwise.
                if ((state.j() != null)) {
                    row.DK("LastModTime", state.j().oK("yyyy-MM-dd\'T\'HH:mm:ssZ"));
                }
                else {
                    row.DK("LastModTime", null);
                }
                if ((state.p() != null)) {
                    row.DK("LastRunTime", state.p().oK("yyyy-MM-dd\'T\'HH:mm:ssZ"));
                }
                else {
                    row.DK("LastRunTime", null);
                }
                row.DK("Status", state.e());
                row.DK("Info", state.V());
                row.DK("AffectedRows", string.Concat(state.M()));
                row.DK("Other", state.O());
                rows.Add(row);
            }
            ItemList<IDocumentNode> result = rows;
            return result;
        }
    }
    
    /// <summary>
    /// Reports per-record outcomes of the last write tracked by the connection's IdentityLog. It
    /// reads them either from results held in the log or, when the log has none, from a
    /// LastResultInfo table read through the transaction helper.
    /// </summary>
    internal sealed class IdentityTable : SysTable {
        
        public static readonly int IdColumn = 0;
        
        public static readonly int BatchColumn = 1;
        
        public static readonly int OperationColumn = 2;
        
        public static readonly int MessageColumn = 3;
        
        public IdentityTable() : 
                base("sys_identity") {
        }
        public override void BuildColumns() {
            this.FirstColumnIndex = 4;
            this.ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[this.FirstColumnIndex + this.ColumnDefinitions.Length];
            this.Columns[IdColumn] = this.CreateColumn(IdColumn, "Id", 255);
            this.Columns[BatchColumn] = this.CreateColumn(BatchColumn, "Batch", 255);
            this.Columns[OperationColumn] = this.CreateColumn(OperationColumn, "Operation", 255);
            this.Columns[MessageColumn] = this.CreateColumn(MessageColumn, "Message", 255);
            base.BuildColumns();
        }
        /// <summary>
        /// When GetSchemaLoader returns null, no log exists and the result is an empty list.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context) {
            DataConnection connection = ((SysTableConnection)(source)).GetContext();
            IdentityLog log = connection.GetSchemaLoader();
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            if ((log != null)) {
                // The id column name is the first column of log.e()'s table for which Xy() is
                // true, or an empty string if none is found.
                string idColumnName = GetFirstNonNullValue(log.e(), connection);
                ItemList<IDocumentNode> results = log.W();
                string batch = log.d();
                CommandParameter command = log.T();
                // The operation text comes from command.p(): OperationType 4 gives INSERTED, 6
                // gives UPDATED, 3 gives DELETED and 5 gives UPSERTED. Any other value, or a null
                // command, leaves it as UNKNOWN.
                string operation = "UNKNOWN";
                if ((command != null)) {
                    if ((command.p() == ((OperationType)(4)))) {
                        operation = "INSERTED";
                    }
                    else if ((command.p() == ((OperationType)(6)))) {
                        operation = "UPDATED";
                    }
                    else if ((command.p() == ((OperationType)(3)))) {
                        operation = "DELETED";
                    }
                    else if ((command.p() == ((OperationType)(5)))) {
                        operation = "UPSERTED";
                    }
                }
                if ((results != null)) {
                    ColumnEnumerator<IDocumentNode> enumerator = results.CreateEnumerator();
                    try {
                        while (enumerator.MoveNext()) {
                            IDocumentNode result = enumerator.Current;
                            JsonArray values = new JsonArray(Columns.Length);
                            values.C(Columns.Length);
                            // When StringUtil.wF returns true for idColumnName, the id is read
                            // from a column named "Id" instead.
                            values.F(IdColumn, result.Gq(StringUtil.wF(idColumnName) ? "Id" : idColumnName));
                            values.F(BatchColumn, batch);
                            values.F(OperationColumn, operation);
                            // A message is set only when Success does not pass StringUtil.Ax and
                            // an error message is present. The message is "code:message" when a
                            // code is present and "FAILED" otherwise; for example, code "400" and
                            // message "Bad value" give "400:Bad value".
                            if (!(StringUtil.Ax(result.Gq("Success"), false))) {
                                string errorMessage = result.Gq("ErrorMessage");
                                string errorCode = result.Gq("ErrorStatusCode");
                                if (!(StringUtil.wF(errorMessage))) {
                                    string message = (StringUtil.wF(errorCode) ? "FAILED" : (errorCode + ":" + errorMessage));
                                    values.F(MessageColumn, message);
                                }
                            }
                            IDocumentNode row = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, values, null)), true);
                            rows.Add(row);
                        }
                    }
                    finally {
                        if ((enumerator != null)) {
                            ((System.IDisposable)(enumerator)).Dispose();
                        }
                    }
                }
                else {
                    // With no in-memory results, rows come from the LastResultInfo table.
                    // QueryRows gives the cursor, GetConnection gives the executor, and the reader
                    // is the result of executor.lu on that cursor.
                    BulkRowsTable helper = connection.GetTransactionHelper();
                    IResultCursor cursor = null;
                    DataReader reader = null;
                    try {
                        TableInfo table = new TableInfo("LastResultInfo");
                        cursor = helper.QueryRows(table);
                        IExecutionSource executor = helper.GetConnection(table);
                        reader = executor.lu(cursor, null, 0);
                        ColumnMetadataCollection metadata = new ColumnMetadataCollection(reader.GetColumns());
                        try {
                            int successIndex = metadata.IndexOfColumnByName("Success", null);
                            int errorCodeIndex = metadata.IndexOfColumnByName("ErrorStatusCode", null);
                            int errorMessageIndex = metadata.IndexOfColumnByName("ErrorMessage", null);
                            // Column positions are looked up by name once, before the loop.
                            // idIndex is -1 when no id column name is known, and IdColumn is then
                            // left unwritten.
                            int idIndex = (StringUtil.wF(idColumnName) ? -1 : metadata.IndexOfColumnByName(idColumnName, null));
                            // Loops while reader.HasRows() returns true. Success is read with
                            // GetMappedValue and 3 and cast to bool; the text columns are read
                            // with 16. The message rule matches the in-memory branch.
                            while (reader.HasRows()) {
                                JsonArray values = new JsonArray(Columns.Length);
                                values.C(Columns.Length);
                                if ((idIndex > -1)) {
                                    values.F(IdColumn, ((string)(reader.GetMappedValue(idIndex, 16))));
                                }
                                values.F(BatchColumn, batch);
                                values.F(OperationColumn, operation);
                                if (!(((bool)(reader.GetMappedValue(successIndex, 3))))) {
                                    string errorMessage = ((string)(reader.GetMappedValue(errorMessageIndex, 16)));
                                    string errorCode = ((string)(reader.GetMappedValue(errorCodeIndex, 16)));
                                    if (!(StringUtil.wF(errorMessage))) {
                                        string message = (StringUtil.wF(errorCode) ? "FAILED" : (errorCode + ":" + errorMessage));
                                        values.F(MessageColumn, message);
                                    }
                                }
                                IDocumentNode row = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, values, null)), true);
                                rows.Add(row);
                            }
                        }
                        finally {
                            // Exceptions from closing the reader are ignored, so they do not
                            // replace the outcome of the read.
                            try {
                                reader.Close();
                            }
                            catch (System.Exception ) {
                            }
                        }
                    }
                    catch (System.Exception ) {
                        // Any failure while reading closes the reader, resets the cursor and
                        // returns the rows gathered so far instead of failing the query.
                        if ((reader != null)) {
                            reader.Close();
                        }
                        if ((cursor != null)) {
                            cursor.Reset();
                        }
                        ItemList<IDocumentNode> partial = rows;
                        return partial;
                    }
                    // On the normal path the cursor is reset after reading finishes.
                    if ((cursor != null)) {
                        cursor.Reset();
                    }
                }
            }
            ItemList<IDocumentNode> result2 = rows;
            return result2;
        }
        
        /// <summary>
        /// Returns the mf() name of the first column, from source.GetTableColumns on the table's
        /// I(), V() and A(), for which Xy() is true. A null table, no such column, or any exception
        /// gives an empty string.
        /// </summary>
        public static string GetFirstNonNullValue(TableInfo table, IResultSource source) {
            try {
                if ((table != null)) {
                    IColumnInfo[] columns = source.GetTableColumns(table.I(), table.V(), table.A());
                    for (int index = 0; (index < columns.Length); index++) {
                        IColumnInfo column = columns[index];
                        if (column.Xy()) {
                            string name = column.mf();
                            return name;
                        }
                    }
                }
            }
            catch (System.Exception ) {
            }
            string empty = "";
            return empty;
        }
    }
}
