/*
 * Executes SELECT INTO through the command factory. The exception is schema-only mode without
 * ForceSelectIntoExecution: there it returns the target table's column layout and runs nothing.
 * Parameters are bound and pre-evaluated in InitializeParameters before either path.
 */
namespace DataProvider
{
    internal sealed class SelectIntoStatement : CachedStatementBase
    {
        protected internal override void InitializeParameters()
        {
            this.BindQueryParameters();
            this.PreEvaluate();
        }

        protected internal override ResultSet BuildResult()
        {
            bool schemaOnly = SchemaFlags.IsSchemaOnly(ExecutionMode2);
            ParsedStatement statement;
            QualifiedName table;
            ConnectionProperties<string, ColumnInfoCollection> columnMaps;
            // In schema-only mode, a target with columns A and B where only A allows batching
            // produces a SELECT of A against SchemaInfo, plus a column map keyed by the
            // lower-cased table name.
            if (schemaOnly && !Database.GetBoolOption(ConnectionOption.ForceSelectIntoExecution, false))
            {
                statement = Query;
                table = CreateSchema();
                columnMaps = new ConnectionProperties<string, ColumnInfoCollection>();
                bool missing = table == null || table.GetName() == null;
                if (!missing)
                {
                    // The metadata is read fresh rather than from the cache, and excludes system,
                    // view and computed columns.
                    ColumnOptions options = new ColumnOptions();
                    options.IncludeSystemColumns = false;
                    options.UseCache = false;
                    options.IncludeViews = false;
                    options.IncludeComputed = false;
                    ConnectionSettings5[] columns = Database.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), options);
                    ItemList2<SqlNode> selected = new ItemList2<SqlNode>();
                    foreach (ConnectionSettings5 column in columns)
                    {
                        if (column.AllowBatch())
                        {
                            selected.Add(new ColumnExpression(column.GetPassword()));
                        }
                    }
                    // If no column qualifies, the original query and an empty column map are used.
                    if (selected.GetCount() > 0)
                    {
                        DerivedTable select = new DerivedTable(null);
                        select.SetColumns(selected);
                        select.SetTable(SchemaInfo);
                        statement = new ParsedStatement((ColumnSchemaRow)select);
                        columnMaps.Set(table.GetName().ToLower(), new ColumnInfoCollection(columns));
                    }
                }
                // This result has no rows; it only describes the columns.
                SchemaResultSet result = new SchemaResultSet(Database, statement.GetNode(), new RecordList2<AttributeCollection2>());
                result.Initialize(columnMaps);
                return result;
            }
            else
            {
                return CreateCachedPlan();
            }
        }

        public override void ApplyFields(ParsedStatement statement) { }

        /// <summary>
        /// Builds the handle and runs it directly with the current execution mode, keeping the
        /// handle in PreparedCommand.
        /// </summary>
        protected internal override ResultSet CreateCachedPlan()
        {
            IStatementBuilder builder = this.GetCommandFactory();
            NamedItem item = new NamedItem(Query, this.GetOptions(), null, null);
            int mode = ExecutionMode();
            ((DataStatement)this).PreparedCommand = builder.CreateTableHandle(item);
            ResultSet result = builder.CreateTable(((DataStatement)this).PreparedCommand, Parameters2, mode);
            return result;
        }
    }
}
