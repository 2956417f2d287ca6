/*
 * Runs statements against in-memory tables kept by the lookup provider's alternate-key store.
 * InitializeParameters normalizes the table name, creates the LastResultInfo results table on
 * demand, registers the insert's columns in the cached table and prepares converters for string
 * literals. BuildResult then dispatches on the kind of parsed node: it inserts rows, creates,
 * deletes or drops a table, or runs a query. tempTable and converters are filled by
 * InitializeParameters and read by the insert helpers, so InitializeParameters must run first.
 */
using System;

namespace DataProvider
{
    internal sealed class MemoryDbStatement : DataStatement
    {
        /// <summary>
        /// The cached table that inserts write into. It stays null until InitializeParameters sees
        /// a column list; while it is null, the insert helpers add nothing.
        /// </summary>
        private CachedTable tempTable;
        /// <summary>
        /// Holds one slot per inserted column, by position. A slot stays null when that column's
        /// literal needs no conversion.
        /// </summary>
        private ColumnConverter[] converters;

        public override EvdeFenStatement Prepare()
        {
            // Runs validation, the before-execute hook and parameter initialization in that order,
            // then stores a query handle in PreparedCommand. The method's own return value is
            // null.
            ValidatePassThrough();
            this.OnBeforeExecute();
            this.InitializeParameters();
            PreparedCommand = new QueryHandleBase(Database, new NamedItem(Query, 1));
            EvdeFenStatement prepared = null;
            return prepared;
        }

        protected internal override void InitializeParameters()
        {
            string tableName;
            BulkRowsTableManager manager;
            ParsedStatement statement;
            ColumnInfoCollection columnInfo;
            ItemList2<SqlNode> values;
            int count, index;
            bool skip = Query.GetNode() == null;
            if (!skip)
            {
                tableName = Query.GetNode().GetTableName();
                skip = tableName == null;
                if (!skip)
                {
                    // The normalized name replaces the name part of SchemaInfo and is also set on
                    // a cloned statement, so later steps and the store refer to the same table.
                    tableName = DataTypeNames.NormalizeTableName(tableName);
                    SchemaInfo = QualifiedName.BeginWithParts(SchemaInfo.GetCatalog(), SchemaInfo.GetSchema(), tableName).Build();
                    // Only a LastResultInfo target (in any case) leads to creating the results
                    // table, and only when that table does not exist yet.
                    skip = !StringUtil.EqualsIgnoreCase("LastResultInfo", tableName);
                    if (!skip)
                    {
                        manager = Database.GetBulkRowsTableManager();
                        skip = manager.TableExistsByName("LastResultInfo");
                        if (!skip)
                        {
                            manager.CreateResultsTable();
                        }
                    }
                    // The statement is cloned before its table is changed, and the clone then
                    // becomes Query.
                    statement = (ParsedStatement)Query.Clone2();
                    statement.GetNode().SetTable(SchemaInfo);
                    Query = statement;
                    skip = Query.AsWhere() == null;
                    if (!skip)
                    {
                        // The metadata may be null if the lookup failed; in that case no
                        // converters are created.
                        columnInfo = LoadColumnInfo();
                        values = Query.AsWhere().GetColumns();
                        count = values.GetCount();
                        converters = new ColumnConverter[count];
                        this.tempTable = Database.GetLookupProvider().GetAlternateKey().GetTable(SchemaInfo, true);
                        for (index = 0; index < count; index++)
                        {
                            SqlNode value = values.GetAt(index);
                            // Every listed column is added to the cached table, whether or not it
                            // gets a converter.
                            this.tempTable.AddColumn(value);
                            // A converter is created only for a non-parameter value whose raw
                            // value is a string, whose column appears in the metadata, and whose
                            // type code is one of the five listed.
                            skip = value.IsParameter() || !(value.GetValue().GetRawValue() is string);
                            if (!skip)
                            {
                                skip = columnInfo == null || !columnInfo.Contains(value.GetName());
                                if (!skip)
                                {
                                    ConnectionSettings5 column = columnInfo.GetRowByName(value.GetName());
                                    int typeCode = column.GetPort();
                                    skip = 7 != typeCode && 8 != typeCode && 15 != typeCode && 6 != typeCode && !(5 == typeCode);
                                    if (!skip)
                                    {
                                        int size = column.GetPoolSize();
                                        converters[index] = new ColumnConverter(Database.GetOutputConverter(), Database.GetInputConverter(), typeCode, size);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        protected internal override ResultSet BuildResult()
        {
            BulkStore store = Database.GetLookupProvider().GetAlternateKey();
            ColumnSchemaRow node = Query.GetNode();
            SqlLiteralValue insert;
            ResultSet result;
            // Dispatch order: SqlLiteralValue inserts (from a SELECT or from values), then
            // InsertBuilder (create), ParameterNode (delete) and TableRequest (drop). Anything
            // else runs as a query through a handle from the store.
            bool skip = !((object)node is SqlLiteralValue);
            if (!skip)
            {
                insert = (SqlLiteralValue)(object)node;
                skip = insert.GetSelect() == null;
                if (!skip)
                {
                    result = InsertFromSelect(insert, this.tempTable);
                }
                else
                {
                    result = InsertValues(insert, this.tempTable);
                }
            }
            else
            {
                skip = !((object)node is InsertBuilder);
                if (!skip)
                {
                    store.ExecuteCreate((InsertBuilder)(object)node);
                    // Create, delete and drop all report an update count of 0.
                    result = new QueryBuilder(Database, null).WithUpdateCount(0).Build();
                }
                else
                {
                    skip = !((object)node is ParameterNode);
                    if (!skip)
                    {
                        store.ExecuteDelete((ParameterNode)(object)node);
                        result = new QueryBuilder(Database, null).WithUpdateCount(0).Build();
                    }
                    else
                    {
                        skip = !((object)node is TableRequest);
                        if (!skip)
                        {
                            store.ExecuteDrop((TableRequest)(object)node);
                            result = new QueryBuilder(Database, null).WithUpdateCount(0).Build();
                        }
                        else
                        {
                            PreparedCommand = store.CreateTableHandle(new NamedItem(Query, Options, null, null));
                            result = store.CreateTable(PreparedCommand, Parameters2, ExecutionMode2);
                        }
                    }
                }
            }
            return result;
        }

        private ResultSet InsertValues(SqlLiteralValue insert, CachedTable table)
        {
            ItemList2<SqlNode> values;
            int ordinal, parameterIndex;
            TypeMappingList row;
            int index;
            bool skip = this.tempTable == null;
            if (!skip)
            {
                // Builds one row sized to the cached table and fills it by column ordinal. Slots
                // for columns the insert does not name are left as SetSize leaves them.
                values = insert.GetColumns();
                parameterIndex = 0;
                row = new TypeMappingList(table.GetColumnCount());
                row.SetSize(table.GetColumnCount());
                for (index = 0; index < values.GetCount(); index++)
                {
                    SqlNode value = values.GetAt(index);
                    ordinal = table.GetOrdinal(value.GetName());
                    string text = null;
                    // Parameters are consumed in the order they appear. For example, VALUES (?,
                    // 'x', ?) takes parameters 0 and 1.
                    skip = !value.IsParameter();
                    if (!skip)
                    {
                        // Running out of parameters and receiving a null parameter both raise the
                        // same bind error, which names the parameter.
                        skip = parameterIndex < Parameters2.GetCount();
                        if (!skip)
                        {
                            string source = "EvdeFenStatement";
                            string message = "Unable to bind the parameter: {0}.";
                            object[] args = new object[1] { ((ValueExpression)(object)value.GetExpression()).GetName() };
                            throw new DetailedException(source, ErrorFactory5.Format(message, args));
                        }
                        TypedValue parameter = Parameters2.GetAt(parameterIndex++);
                        skip = !(parameter == null);
                        if (!skip)
                        {
                            string source = "EvdeFenStatement";
                            string message = "Unable to bind the parameter: {0}.";
                            object[] args = new object[1] { ((ValueExpression)(object)value.GetExpression()).GetName() };
                            throw new DetailedException(source, ErrorFactory5.Format(message, args));
                        }
                        // Parameter values are turned into text with the connection's format
                        // settings and the current culture.
                        text = SqlValue.FormatObject(parameter.GetValue(), null, Database.GetFormatSettings(), System.Globalization.CultureInfo.CurrentCulture);
                    }
                    else
                    {
                        text = ConvertLiteral(value, index);
                    }
                    // A null text, which comes from a NULL literal, is stored as SqlNull.Text.
                    row.Set(ordinal, text ?? SqlNull.Text);
                }
                table.AddRow(row);
            }
            // The result carries an update count of 1.
            return new QueryBuilder(Database, null).WithUpdateCount(1).Build();
        }

        private ResultSet InsertFromSelect(SqlLiteralValue insert, CachedTable table)
        {
            SelectStatement select;
            DataStatement statement;
            ResultSet rows;
            ItemList2<SqlNode> columns;
            TypeMappingList row;
            bool skip = this.tempTable == null;
            if (!skip)
            {
                select = insert.GetSelect();
                statement = new StatementFactory().CreateSimpleStatement(Database, new ParsedStatement((ColumnSchemaRow)select));
                // The SELECT runs as a separate statement with this statement's parameters, and
                // each row it returns is copied into the cached table.
                rows = statement.Execute(Parameters2);
                while (rows.HasPreviousRow())
                {
                    // Wildcards are expanded for each row. The expanded column count must equal
                    // the cached table's column count, or the insert throws.
                    columns = this.ExpandColumns(select);
                    skip = columns.GetCount() == table.GetColumnCount();
                    if (!skip)
                    {
                        throw ErrorFactory5.Create("MemoryDbStatement", "The query column count doesn't match the column count in the #TEMP table", new object[0]);
                    }
                    row = new TypeMappingList(table.GetColumnCount());
                    row.SetSize(table.GetColumnCount());
                    for (int index = 0; index < columns.GetCount(); index++)
                    {
                        // Values are copied by position: result column i goes into table column i.
                        string value = (string)rows.GetNestedValue(index, 16);
                        row.Set(index, value);
                    }
                    table.AddRow(row);
                }
            }
            // The result carries an update count of 1.
            return new QueryBuilder(Database, null).WithUpdateCount(1).Build();
        }

        private ColumnInfoCollection LoadColumnInfo()
        {
            string tableName = SchemaInfo.GetName();
            tableName = tableName != null ? DataTypeNames.NormalizeTableName(tableName) : tableName;
            ColumnOptions options = new ColumnOptions();
            // Column metadata is read from the cache where possible, without system columns or
            // views.
            options.UseCache = true;
            options.IncludeSystemColumns = false;
            options.IncludeViews = false;
            ColumnInfoCollection columnInfo;
            // Any lookup failure is logged at level 1 and returned as null, which the caller
            // treats as having no metadata.
            try
            {
                columnInfo = new ColumnInfoCollection(Database.GetColumns(SchemaInfo.GetCatalog(), SchemaInfo.GetSchema(), tableName, options));
            }
            catch (Exception ex)
            {
                Database.Log(1, LogEntry.MetaCacheLog, StringUtil.GetExceptionMessage(ex), new object[0]);
                columnInfo = null;
            }
            return columnInfo;
        }

        private string ConvertLiteral(SqlNode node, int index)
        {
            SqlValue value = node.GetValue();
            object raw = value.GetRawValue();
            // A NULL literal yields null, which InsertValues then stores as SqlNull.Text.
            bool skip = !(value.GetKind() == LiteralKind.Null);
            string text;
            if (!skip)
            {
                text = null;
            }
            else
            {
                // A string literal is re-formatted by the converter at the same position if one
                // exists. Every other literal is formatted by FormatOrDefault.
                skip = !(raw is string);
                if (!skip)
                {
                    skip = converters[index] == null;
                    if (!skip)
                    {
                        return converters[index].ConvertValue((string)raw);
                    }
                }
                return value.FormatOrDefault(null);
            }
            return text;
        }

        private ItemList2<SqlNode> ExpandColumns(SelectStatement select)
        {
            ItemList2<SqlNode> expanded = new ItemList2<SqlNode>();
            ItemList2<SqlNode> columns = select.GetColumns();
            for (int index = 0; index < columns.GetCount(); index++)
            {
                SqlNode column = columns.GetAt(index);
                // A wildcard is replaced by one column per known table column; other select items
                // are kept as they are.
                bool skip = !((object)column is WildcardSource);
                if (!skip)
                {
                    // If the select reads the temp table, its columns come from the cached table;
                    // otherwise they come from the database's table metadata.
                    bool notTemp = !SqlTypeMapper.IsTempTable(((ColumnSchemaRow)select).GetTableName());
                    ConnectionSettings5[] settings;
                    if (!notTemp)
                    {
                        settings = this.tempTable.GetColumns();
                    }
                    else
                    {
                        QualifiedName table = select.GetTable();
                        settings = Database.GetTableColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                    }
                    ConnectionSettings5[] all = settings;
                    for (int position = 0; position < all.Length; position++)
                    {
                        ConnectionSettings5 setting = all[position];
                        // Each expanded column is named by GetPassword of its column description.
                        expanded.Add(new ColumnExpression(setting.GetPassword()));
                    }
                }
                else
                {
                    expanded.Add(column);
                }
            }
            return expanded;
        }
    }
}
