/*
 * Defines four read-only system tables and two helpers. Each SysTable subclass fixes its column
 * layout in BuildColumns, then builds its rows in GetRows as a JsonArray wrapped in RowWrapper,
 * RowPayload and RowSource, using the table's ColumnLookup. The rows come from a different place
 * for each table: connection options, product settings, connection metadata, or named resources.
 * ColumnDefinition turns a column name into column metadata using settings supplied beforehand.
 * StateVisitor walks a request's statement once, in its constructor, and settles an
 * EvaluationMode. It also collects, keyed by IExecutionLevel, the parts of the statement that
 * forced client-side evaluation.
 */
using System;

namespace QueryEngine
{
    /// <summary>
    /// Exposes one row per connection option that has a value of a supported type. A simple
    /// comparison in the WHERE clause is applied here, before the rows are returned.
    /// </summary>
    sealed class SystemOptionsTable : SysTable
    {
        public static readonly int NameIndex = 0;
        public static readonly int ValueIndex = 1;

        public SystemOptionsTable() : base("sys_options")
        {
        }

        /// <summary>
        /// Every table here follows the same order: set FirstColumnIndex, leave ColumnDefinitions
        /// empty, size Columns as FirstColumnIndex plus zero, fill each fixed slot, then call
        /// base.BuildColumns last. CreateRow and GetRows size their JsonArray from Columns.Length,
        /// so this must run first.
        /// </summary>
        public override void BuildColumns()
        {
            // Must equal the number of fixed column slots, here Name at 0 and Value at 1; a
            // smaller value would make the slot assignments below go out of range.
            this.FirstColumnIndex = 2;
            ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[this.FirstColumnIndex + ColumnDefinitions.Length];

            this.Columns[NameIndex] = this.CreateColumn(
                NameIndex,
                "Name",
                255);

            this.Columns[ValueIndex] = this.CreateColumn(
                ValueIndex,
                "Value",
                2000);

            base.BuildColumns();
        }

        /// <summary>
        /// Builds every option row first and narrows the set only when the filter is a single
        /// ComparisonNode with a column on one side and a non-null operator and value. Any other
        /// filter, such as an AND of two comparisons, returns every row unfiltered.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context)
        {
            ItemList<IDocumentNode> rows = this.BuildOptionRows();

            CaptureFilter filter = statement.fw();
            if ((filter is ComparisonNode))
            {
                ComparisonNode comparison = (ComparisonNode)filter;
                if (comparison.H() is ColumnExpression && comparison.O() != null && comparison.I() != null)
                {
                    try
                    {
                        // The column name, operator text and literal value are pulled out of the
                        // comparison and handed to FilterRows.
                        return SystemOptionsTable.FilterRows(comparison.p(), comparison.O(), comparison.I().fr().Q(null), rows);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while evaluating the value or matching rows is rethrown as a
                        // CdcException that carries ExceptionFormatter.k's text and keeps the
                        // original as the inner exception.
                        throw new CdcException("", ExceptionFormatter.k(ex), ex);
                    }
                }
            }

            return rows;
        }


        /// <summary>
        /// Returns a new list and leaves the input list unchanged. Rows whose value for the named
        /// column is null are always dropped. Only two operators can match: the LIKE test and "=".
        /// For any other operator, flag stays false and the result is empty, so "Name &gt; 'A'"
        /// returns no rows.
        /// </summary>
        private static ItemList<IDocumentNode> FilterRows(string columnName, string op, string value, ItemList<IDocumentNode> rows)
        {
            ItemList<IDocumentNode> result = new ItemList<IDocumentNode>();

            IDocumentNode row;

            ColumnEnumerator<IDocumentNode> en = rows.CreateEnumerator();
            try
            {
                while (en.MoveNext())
                {
                    row = en.Current;
                    string text = row.Gq(columnName);

                    if (text != null)
                    {
                        bool flag = false;
                        // The operator text is tested against "LIKE" with LikeMatcher.M. The value
                        // is passed through StringUtil.mg before the case-insensitive wildcard
                        // match.
                        if (LikeMatcher.M(op, "LIKE"))
                        {
                            flag = WildcardMatcher2.MatchIgnoreCase(text, StringUtil.mg(value));
                        }
                        else if (op.Equals("="))
                        {
                            // For "=", the cell text and the literal are compared with
                            // LikeMatcher.M rather than string.Equals.
                            flag = LikeMatcher.M(text, value);
                        }

                        if (flag)
                        {
                            result.Add(row);
                        }
                    }
                }
            }
            finally
            {
                // The enumerator is disposed even when a matcher throws, so the exception can
                // reach the CdcException wrapper in GetRows without leaking it.
                if (en != null)
                {
                    ((IDisposable)en).Dispose();
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a full-width row with only the Name and Value slots set. The JsonArray is created
        /// and passed to C with Columns.Length, so BuildColumns must have run before this.
        /// </summary>
        private IDocumentNode CreateRow(string name, string value)
        {
            JsonArray row = new JsonArray(this.Columns.Length);
            row.C(this.Columns.Length);

            row.F(SystemOptionsTable.NameIndex, name);
            row.F(SystemOptionsTable.ValueIndex, value);
            return new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, row, null)), true);
        }

        /// <summary>
        /// Walks every ConnectionOption value in enum order and reads its current value from
        /// OperationRegistry.OptionMap. Options with no value, or with a value that is not a
        /// string, bool, int or string array, produce no row.
        /// </summary>
        private ItemList<IDocumentNode> BuildOptionRows()
        {
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            Array values = Enum.GetValues(typeof(ConnectionOption));
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    ConnectionOption option = (ConnectionOption)values.GetValue(i);
                    object value = OperationRegistry.OptionMap.x(option);
                    if (value != null)
                    {
                        if (value is string || value is bool || value is int)
                        {
                            // Bool and int values become their ToString text, so true is stored as
                            // "True". The Name column holds the enum member's name.
                            rows.Add(this.CreateRow(Enum.GetName(typeof(ConnectionOption), option), value.ToString()));
                        }
                        else if (value is string[])
                        {
                            // A string array is joined with commas and no spaces, so { "a", "b" }
                            // becomes "a,b". An empty array still yields a row with empty text.
                            SqlBuilder builder = new SqlBuilder();
                            string[] items = (string[])value;
                            for (int i2 = 0; i2 < items.Length; i2++)
                            {
                                if (i2 != 0)
                                {
                                    builder.Py(",");
                                }
                                builder.Py(items[i2]);
                            }
                            rows.Add(this.CreateRow(Enum.GetName(typeof(ConnectionOption), option), builder.ToString()));
                        }
                    }
                }
            }

            return rows;
        }
    }

    /// <summary>
    /// A single-row table of product settings. Each column is filled from ProviderInfo under a key
    /// spelled exactly like the column name.
    /// </summary>
    sealed class SystemInformationTable : SysTable
    {
        public static readonly int ProductIndex = 0;
        public static readonly int DatasourceIndex = 2;
        public static readonly int NodeIdIndex = 3;
        public static readonly int HelpUrlIndex = 4;
        public static readonly int LicenseIndex = 5;
        public static readonly int LocationIndex = 6;
        public static readonly int EnvironmentIndex = 7;
        public static readonly int DataSyncVersionIndex = 8;
        public static readonly int DataSyncCategoryIndex = 9;
        /// <summary>
        /// Declared out of order, but the ten indexes still cover 0 to 9 with no gaps, which
        /// FirstColumnIndex = 10 relies on.
        /// </summary>
        public static readonly int VersionIndex = 1;

        public SystemInformationTable() : base("sys_information")
        {
        }

        public override void BuildColumns()
        {
            // Ten fixed slots; adding a column means adding an index, a slot assignment here and a
            // value in GetRows, and raising this count.
            this.FirstColumnIndex = 10;
            ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[this.FirstColumnIndex + ColumnDefinitions.Length];

            this.Columns[ProductIndex] = this.CreateColumn(
                ProductIndex,
                "Product",
                255);

            this.Columns[VersionIndex] = this.CreateColumn(
                VersionIndex,
                "Version",
                2000);

            this.Columns[DatasourceIndex] = this.CreateColumn(
                DatasourceIndex,
                "Datasource",
                255);

            this.Columns[NodeIdIndex] = this.CreateColumn(
                NodeIdIndex,
                "NodeId",
                2000);

            this.Columns[HelpUrlIndex] = this.CreateColumn(
                HelpUrlIndex,
                "HelpURL",
                2000);

            this.Columns[LicenseIndex] = this.CreateColumn(
                LicenseIndex,
                "License",
                255);

            this.Columns[LocationIndex] = this.CreateColumn(
                LocationIndex,
                "Location",
                4096);

            this.Columns[EnvironmentIndex] = this.CreateColumn(
                EnvironmentIndex,
                "Environment",
                255);

            this.Columns[DataSyncVersionIndex] = this.CreateColumn(
               DataSyncVersionIndex,
               "DataSyncVersion",
               255);

            this.Columns[DataSyncCategoryIndex] = this.CreateColumn(
              DataSyncCategoryIndex,
              "DataSyncCategory",
              255);

            base.BuildColumns();
        }

        /// <summary>
        /// Ignores the source, the statement and any filter, and always returns exactly one row. A
        /// setting that ProviderInfo does not supply is stored as whatever value it returns for
        /// that key.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context)
        {
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            string product = ProviderInfo.GetProductSetting("Product");
            string version = ProviderInfo.GetProductSetting("Version");
            string datasource = ProviderInfo.GetProductSetting("Datasource");
            string nodeId = ProviderInfo.GetProductSetting("NodeId");
            string helpUrl = ProviderInfo.GetProductSetting("HelpURL");
            string license = ProviderInfo.GetProductSetting("License");
            string location = ProviderInfo.GetProductSetting("Location");
            string environment = ProviderInfo.GetProductSetting("Environment");
            string dataSyncVersion = ProviderInfo.GetProductSetting("DataSyncVersion");
            string dataSyncCategory = ProviderInfo.GetProductSetting("DataSyncCategory");


            JsonArray row = new JsonArray(this.Columns.Length);
            row.C(this.Columns.Length);

            row.F(SystemInformationTable.ProductIndex, product);
            row.F(SystemInformationTable.VersionIndex, version);
            row.F(SystemInformationTable.DatasourceIndex, datasource);
            row.F(SystemInformationTable.NodeIdIndex, nodeId);
            row.F(SystemInformationTable.HelpUrlIndex, helpUrl);
            row.F(SystemInformationTable.LicenseIndex, license);
            row.F(SystemInformationTable.LocationIndex, location);
            row.F(SystemInformationTable.EnvironmentIndex, environment);
            row.F(SystemInformationTable.DataSyncVersionIndex, dataSyncVersion);
            row.F(SystemInformationTable.DataSyncCategoryIndex, dataSyncCategory);
            // The row is wrapped the same way as the rows in the other tables, with an empty first
            // argument to RowPayload and a null fourth argument to RowSource.
            rows.Add(new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, row, null)), true));
            return rows;
        }
    }

    /// <summary>
    /// Lists one row per table entry reported by the connection's metadata call, but only entries
    /// that carry a Location property.
    /// </summary>
    sealed class SchemaFilesTable : SysTable
    {
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int NameIndex = 2;
        public static readonly int TypeIndex = 3;
        public static readonly int LocationIndex = 4;

        public SchemaFilesTable() : base("sys_schema_files")
        {
        }

        public override void BuildColumns()
        {
            this.FirstColumnIndex = 5;
            ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[this.FirstColumnIndex + ColumnDefinitions.Length];

            this.Columns[CatalogNameIndex] = this.CreateColumn(
                CatalogNameIndex,
                "CatalogName",
                255);

            this.Columns[SchemaNameIndex] = this.CreateColumn(
                SchemaNameIndex,
                "SchemaName",
                255);

            this.Columns[NameIndex] = this.CreateColumn(
                NameIndex,
                "Name",
                255);

            this.Columns[TypeIndex] = this.CreateColumn(
                TypeIndex,
                "Type",
                255);

            this.Columns[LocationIndex] = this.CreateColumn(
                LocationIndex,
                "Location",
                2000);

            base.BuildColumns();
        }

        /// <summary>
        /// The source must be a SysTableConnection whose context is a DataConnection; anything else
        /// fails with an InvalidCastException before any work is done.
        /// </summary>
        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context)
        {
            DataConnection connection = (DataConnection)((SysTableConnection)source).GetContext();
            // Catalog, schema and name are each resolved from the statement for their column and
            // passed to connection.V to narrow the metadata request.
            string catalog = this.ResolveNameOnly(statement, "CatalogName", context);
            string schema = this.ResolveNameOnly(statement, "SchemaName", context);
            string name = this.ResolveNameOnly(statement, "Name", context);


            MetadataRequest request = new MetadataRequest();
            // Taken from this connection's own options, defaulting to true when ROUNDTRIP_ONLY is
            // not set.
            request.V = connection.GetOptionBool(
                ConnectionOption.ROUNDTRIP_ONLY,
                true);

            request.A = false;
            request.j = true;
            request.r = true;
            // Unlike V above, this flag is read from the shared OperationRegistry.OptionMap rather
            // than from the connection, again defaulting to true.
            request.W = OperationRegistry.OptionMap.I(
                ConnectionOption.FILE_OVERWRITE,
                true);

            ITableEntry[] tables;
            try
            {
                tables = connection.V(catalog, schema, name, null, request);
            }
            catch (Exception ex)
            {
                // Metadata failures are rethrown as a CdcException carrying StringUtil.jE's text
                // and keeping the original as the inner exception.
                throw new CdcException("", StringUtil.jE(ex), ex);
            }
            // A null result means no rows, not an error.
            if (tables == null)
            {
                return new ItemList<IDocumentNode>();
            }
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            for (int i = 0; i < tables.Length; i++)
            {
                ITableEntry table = tables[i];
                string location = table.cD("Location");
                // Entries for which StringUtil.wF reports true on the location are skipped, so the
                // result can be shorter than the tables array.
                if (!StringUtil.wF(location))
                {
                    JsonArray row = new JsonArray(this.Columns.Length);
                    row.C(this.Columns.Length);

                    row.F(SchemaFilesTable.CatalogNameIndex, table.M());
                    row.F(SchemaFilesTable.SchemaNameIndex, table.V());
                    row.F(SchemaFilesTable.NameIndex, table.W());
                    row.F(SchemaFilesTable.TypeIndex, table.B());
                    row.F(SchemaFilesTable.LocationIndex, location);
                    IDocumentNode node = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, row, null)), true);
                    rows.Add(node);
                }
            }

            return rows;
        }
    }

    /// <summary>
    /// Returns one row per known context prefix, pairing the prefix with the text of the hierarchy
    /// resource it names.
    /// </summary>
    sealed class ConnectionHierarchyTable : SysTable
    {
        public static readonly int ContextIndex = 0;
        public static readonly int DefinitionIndex = 1;

        /// <summary>
        /// Each prefix starts with an underscore that GetRows strips to form the resource name. The
        /// Context column keeps the underscore.
        /// </summary>
        public static readonly string[] ContextPrefixes = new string[] {
                        "_ado", "_synch", "_datahubh"};

        public ConnectionHierarchyTable() : base("sys_connection_hierarchy")
        {
        }

        public override void BuildColumns()
        {
            this.FirstColumnIndex = 2;
            ColumnDefinitions = new ColumnDefinition[0];
            this.Columns = new IColumnInfo[this.FirstColumnIndex + ColumnDefinitions.Length];

            this.Columns[ContextIndex] = this.CreateColumn(
                ContextIndex,
                "Context",
                255);

            this.Columns[DefinitionIndex] = this.CreateColumn(
                DefinitionIndex,
                "Definition",
                20000);

            base.BuildColumns();
        }

        public override ItemList<IDocumentNode> GetRows(IExecutionSource source, ColumnSet statement, ExecutionContext context)
        {
            ItemList<IDocumentNode> rows = new ItemList<IDocumentNode>();
            // When no Context value can be resolved from the statement, contextName is null and
            // all three prefixes produce rows.
            string contextName = this.ResolveNameOnly(statement, "Context", context);
            for (int i = 0; i < ConnectionHierarchyTable.ContextPrefixes.Length; i++)
            {
                string prefix = ConnectionHierarchyTable.ContextPrefixes[i];
                string resourceName;
                string definition;

                // With a resolved context, only prefixes for which StringUtil.Ay(contextName,
                // prefix) holds are read. The others skip their resource read entirely.
                if (contextName != null && !StringUtil.Ay(contextName, prefix))
                    continue;

                // For example, "_synch" becomes the resource name "synch", which is looked up in
                // the "HierarchyData" group.
                resourceName = prefix.Substring(1);

                try
                {
                    definition = (string)StringUtil.MP("HierarchyData", resourceName);
                }
                catch (Exception ex)
                {
                    // A missing or unreadable resource aborts the whole query. The error message
                    // names the resource, without its underscore.
                    throw ErrorFactory2.g("Core", "Error reading the resource file : '{0}'", ex, new object[]
                    {
                        resourceName
                    });
                }
                JsonArray row = new JsonArray(this.Columns.Length);
                row.C(this.Columns.Length);
                row.F(ConnectionHierarchyTable.ContextIndex, prefix);
                row.F(ConnectionHierarchyTable.DefinitionIndex, definition);
                IDocumentNode node = new RowWrapper(new RowPayload("", new RowSource(false, this.ColumnLookup, row, null)), true);
                rows.Add(node);
            }
            return rows;
        }
    }

    /// <summary>
    /// Holds a column's name and display name. It can produce column metadata only after
    /// SetSettings has been called.
    /// </summary>
    sealed class ColumnDefinition
    {
        public readonly string Name;
        public readonly string DisplayName;
        /// <summary>
        /// Read unguarded in CreateColumn, so calling CreateColumn before SetSettings throws a
        /// NullReferenceException.
        /// </summary>
        private ConnectionOptions3 settings;

        public ColumnDefinition(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public void SetSettings(ConnectionOptions3 value)
        {
            settings = value;
        }

        /// <summary>
        /// Passes two fixed literals, the table name twice and the column name twice. When
        /// UpperCaseIdentifiers is set, each of these goes through StringUtil.mY first. Every other
        /// argument is a constant, so all columns made here share the same type, size and flag
        /// values.
        /// </summary>
        public IColumnInfo CreateColumn(int index, string tableName)
        {
            IColumnInfo column = new ColumnDefinition3(
                index,
                (settings.UpperCaseIdentifiers ? StringUtil.mY("EvdeFen") : "EvdeFen"),
                (settings.UpperCaseIdentifiers ? StringUtil.mY("AmazonDynamoDB") : "AmazonDynamoDB"),
                (settings.UpperCaseIdentifiers ? StringUtil.mY(tableName) : tableName),
                (settings.UpperCaseIdentifiers ? StringUtil.mY(tableName) : tableName),
                (settings.UpperCaseIdentifiers ? StringUtil.mY(Name) : Name),
                (settings.UpperCaseIdentifiers ? StringUtil.mY(Name) : Name),
                16,
                0,
                255,
                0,
                0,
                false,
                false,
                false,
                true,
                false,
                false,
                false,
                null,
                null,
                null);

            return column;
        }
    }

    /// <summary>
    /// Classifies a request by walking its statement once, in the constructor. Evaluation starts as
    /// Hybrid and moves to Client when anything in the statement is found that the code does not
    /// accept as supported. ValuesByKind lists what was found.
    /// </summary>
    sealed class StateVisitor : ITransactionState
    {
        /// <summary>
        /// Starts as Hybrid. UpdateState only ever lets it move toward Client, never back.
        /// </summary>
        private EvaluationMode state = EvaluationMode.Hybrid;
        /// <summary>
        /// Keyed by IExecutionLevel. A key can be present with an empty list, because
        /// AddValue(null, ...) still creates the entry.
        /// </summary>
        internal SyncHashtable<IExecutionLevel, ItemList<object>> ValuesByKind = new SyncHashtable<IExecutionLevel, ItemList<object>>();

        /// <summary>
        /// All analysis happens here, so the state and the map are final once the constructor
        /// returns.
        /// </summary>
        public StateVisitor(DbRequest request)
        {
            Analyze(request);
        }
        public EvaluationMode GetState()
        {
            EvaluationMode result = state;
            return result;
        }

        public DbRequest GetRequest()
        {
            DbRequest result = null;
            return result;
        }

        public ItemList<object> GetFlaggedItems()
        {
            ItemList<object> result = null;
            return result;
        }

        public SyncHashtable<object, object> GetAnnotationMap()
        {
            SyncHashtable<object, object> result = null;
            return result;
        }

        public SyncHashtable<IExecutionLevel, ItemList<object>> GetErrorsByCode()
        {
            // Returns the live map the visitor filled, not a copy.
            SyncHashtable<IExecutionLevel, ItemList<object>> result = ValuesByKind;
            return result;
        }

        /// <summary>
        /// Does nothing for a null request or a command with no statement, leaving the state at
        /// Hybrid and the map empty. The checks run in the order tables, projection items, filter,
        /// GROUP BY, HAVING, ORDER BY, limit, offset, and each check adds its own entries.
        /// </summary>
        private void Analyze(DbRequest request)
        {
            if (request != null && request.C().S() != null)
            {
                CommandParameter command = request.C();
                ColumnSet v = command.S();
                // For a join, each table is checked and only the unsupported ones are recorded.
                // Otherwise only the single table from fu() is checked.
                if ((v is JoinStatement))
                {
                    JoinStatement join = (JoinStatement)v;
                    IExpressionEnumerator<TableInfo> tables = join.H().fr();
                    try
                    {
                        while (tables.MoveNext())
                        {
                            TableInfo table = tables.Current;
                            // A table is unsupported when either IN() or IA() reports true; each
                            // such table is recorded under Table.
                            if (!IsSupportedTable(table))
                            {
                                UpdateState(EvaluationMode.Client);
                                AddValue(table, IExecutionLevel.Table);
                            }
                        }
                    }
                    finally
                    {
                        if (tables != null)
                        {
                            ((IDisposable)tables).Dispose();
                        }
                    }
                }
                else if (!IsSupportedTable(v.fu()))
                {
                    UpdateState(EvaluationMode.Client);
                    AddValue(v.fu(), IExecutionLevel.Table);
                }

                // Every item from ms() forces Client and is recorded under Join, with no test of
                // the item itself, so a non-empty list always means client evaluation.
                NodeList<ProjectionItem> joins = v.ms();
                IExpressionEnumerator<ProjectionItem> nn = joins.fr();
                try
                {
                    while (nn.MoveNext())
                    {
                        ProjectionItem item = nn.Current;
                        UpdateState(EvaluationMode.Client);
                        AddValue(item, IExecutionLevel.Join);
                    }
                }
                finally
                {
                    if (nn != null)
                    {
                        ((IDisposable)nn).Dispose();
                    }
                }

                // When the whole filter is unsupported, the Filter key is created with no entry
                // added. Partly supported AND filters record their failing side inside
                // IsSupportedFilter instead.
                if (v.fw() != null && !IsSupportedFilter(v.fw()))
                {
                    UpdateState(EvaluationMode.Client);
                    // The null value means only the Filter key is ensured in the map.
                    AddValue(null, IExecutionLevel.Filter);
                }

                if (v.mh() != null)
                {
                    IExpressionEnumerator<Expr> vv = v.mh().fr();
                    try
                    {
                        while (vv.MoveNext())
                        {
                            Expr expr = vv.Current;
                            UpdateState(EvaluationMode.Client);
                            AddValue(expr, IExecutionLevel.GroupBy);
                        }
                    }
                    finally
                    {
                        if (vv != null)
                        {
                            ((IDisposable)vv).Dispose();
                        }
                    }
                }

                // HAVING is checked only on join statements; a HAVING clause forces Client without
                // recording the clause itself.
                if ((v is JoinStatement) && ((JoinStatement)v).Y() != null)
                {
                    UpdateState(EvaluationMode.Client);
                    AddValue(null, IExecutionLevel.Having);
                }

                // Any GROUP BY expression or ORDER BY item forces Client, and each one is recorded
                // under its level.
                if (v.my() != null)
                {
                    IExpressionEnumerator<OrderItem> hh = v.my().fr();
                    try
                    {
                        while (hh.MoveNext())
                        {
                            OrderItem order = hh.Current;
                            UpdateState(EvaluationMode.Client);
                            AddValue(order, IExecutionLevel.OrderBy);
                        }
                    }
                    finally
                    {
                        if (hh != null)
                        {
                            ((IDisposable)hh).Dispose();
                        }
                    }
                }

                // A non-null O() or U() is recorded as the Limit or Offset value and forces
                // Client.
                if (v.O() != null)
                {
                    UpdateState(EvaluationMode.Client);
                    AddValue(v.O(), IExecutionLevel.Limit);
                }

                if (v.U() != null)
                {
                    UpdateState(EvaluationMode.Client);
                    AddValue(v.U(), IExecutionLevel.Offset);
                }
            }
        }

        /// <summary>
        /// A comparison is accepted when its operator is Equal or Like, or its text is "PREDICT
        /// TRUE". Filter types other than BinaryNode and ComparisonNode are accepted as well. A
        /// BinaryNode other than And is rejected outright.
        /// </summary>
        private bool IsSupportedFilter(CaptureFilter filter)
        {
            if ((filter is BinaryNode))
            {
                BinaryNode binary = (BinaryNode)filter;
                if (LogicalOperator.And != binary.F())
                {
                    return false;
                }

                bool flag = true;
                bool flag2 = true;
                Expr left = binary.C();
                // A side that is not a CaptureFilter counts as supported. Checking a side
                // recursively can itself record nested failing parts.
                if ((left is CaptureFilter))
                {
                    flag = IsSupportedFilter((CaptureFilter)left);
                }

                Expr right = binary.W();
                if ((right is CaptureFilter))
                {
                    flag2 = IsSupportedFilter((CaptureFilter)right);
                }

                // For example, "a = 1 AND b > 2" has an unsupported right side: b > 2 is recorded
                // under Filter, Hybrid is requested and true is returned. If both sides fail,
                // nothing is recorded here and the caller falls back to Client.
                if (!flag && !flag2)
                {
                    return false;
                }

                // Only one side can be recorded at this point, because the case where both fail
                // has already returned.
                if (!flag)
                {
                    AddValue(left, IExecutionLevel.Filter);
                    UpdateState(EvaluationMode.Hybrid);
                }
                else if (!flag2)
                {
                    AddValue(right, IExecutionLevel.Filter);
                    UpdateState(EvaluationMode.Hybrid);
                }
            }
            else if ((filter is ComparisonNode) && (CompareOp.Equal != ((ComparisonNode)filter).Q() && CompareOp.Like != ((ComparisonNode)filter).Q() && !"PREDICT TRUE".Equals(((ComparisonNode)filter).k())))
            {
                // Other comparison operators, such as greater-than, make the filter unsupported.
                return false;
            }

            return true;
        }

        private bool IsSupportedTable(TableInfo table)
        {
            if (table.IN())
            {
                return false;
            }

            if (table.IA())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Client is sticky: a Hybrid request is ignored once the state is Client, and a Server
        /// request is ignored while the state is Client or Hybrid. Any other request overwrites the
        /// state.
        /// </summary>
        private void UpdateState(EvaluationMode mode)
        {
            if (mode == EvaluationMode.Hybrid)
            {
                if (state == EvaluationMode.Client)
                {
                    return;
                }
            }
            else if (mode == EvaluationMode.Server && (state == EvaluationMode.Client || state == EvaluationMode.Hybrid))
            {
                return;
            }
            state = mode;
        }

        /// <summary>
        /// Creates the list for a level on first use, even when the value is null, and appends only
        /// non-null values. Duplicates are kept.
        /// </summary>
        private void AddValue(object value, IExecutionLevel kind)
        {
            ItemList<object> v;
            if (!ValuesByKind.ContainsKey(kind))
            {
                v = new ItemList<object>();
                ValuesByKind.Put(kind, v);
            }
            else
            {
                v = ValuesByKind.Get(kind);
            }
            if (value != null)
            {
                v.Add(value);
            }
        }
    }
}
