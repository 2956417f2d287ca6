/*
 * Builds the result-column list for a parsed query. The constructor runs LoadColumns once.
 * LoadColumns records aliases, loads the schema of the main table and of each named join into
 * tableColumns under lower-cased names, and then fills Columns. When the source is a
 * SelectDefinition accepted by SchemaRows.ValidateWildcardColumn, or a FilterTable, loaded columns
 * are copied straight in. Otherwise each selected ColumnRef becomes a formula column, a constant
 * column or a resolved table column. ResolveColumn tries the qualified table first and then every
 * loaded table, and it returns clones, so setting Definition never alters the cached schema lists.
 */
using System;

namespace CalendarEvents
{
    class ColumnRegistry
    {
        private SqlParser parser = null;
        private TableSource source = null;
        private DataConnection connection = null;
        /// <summary>
        /// Keys are lower-cased table names; GetTableColumns and ResolveColumn lower-case their
        /// input to match.
        /// </summary>
        private StringMap<String, ItemList<ColumnInfo>> tableColumns = new StringMap<String, ItemList<ColumnInfo>>();
        /// <summary>
        /// Keys are lower-cased aliases; values are what source.h.A returns for each alias,
        /// lower-cased again when ResolveColumn reads them.
        /// </summary>
        private StringMap<String, String> aliases = new StringMap<String, String>();
        public ItemList<ColumnInfo> Columns = new ItemList<ColumnInfo>();
        /// <summary>
        /// Set only in LoadColumns: true when the source is a SelectDefinition that
        /// SchemaRows.ValidateWildcardColumn accepts.
        /// </summary>
        public Boolean IsReadOnly = false;

        public ColumnRegistry(SqlParser parser, DataConnection connection)
        {
            this.parser = parser;
            source = parser.h;
            this.connection = connection;
            // Runs last because it reads both source and connection; column state is built only
            // here and never refreshed.
            this.LoadColumns();
            return;
        }

        public ItemList<ColumnInfo> GetTableColumns(String table)
        {
            // Case-insensitive lookup; an unknown table gives a new empty list rather than null,
            // and a null table name throws at ToLower.
            table = table.ToLower();
            ItemList<ColumnInfo> result;
            result = !this.tableColumns.ContainsKey(table) ? new ItemList<ColumnInfo>() : this.tableColumns.A(table);
            return result;
        }

        public ItemList<ColumnInfo> GetCurrentColumns()
        {
            ItemList<ColumnInfo> result;
            // Uses only the main table name, so columns of joined tables are not included.
            result = this.GetTableColumns(this.GetTableName());
            return result;
        }

        public String GetTableName()
        {
            String result;
            result = this.source.m;
            return result;
        }

        public SqlParser GetTable()
        {
            SqlParser result;
            result = this.parser;
            return result;
        }

        private void LoadColumns()
        {
            KeyEnumerator keys;
            ColumnInfo column;
            Int32 ordinal;
            ColumnRef reference;
            FormulaDefinition formula;
            FormulaInfo info;
            String size;
            String scale;
            Boolean nullable;
            SizeInfo sizeInfo;
            ColumnInfo firstColumn;
            AttributeItemBase schema;
            ParamToken constant;
            String dataType;
            keys = this.source.h.s();
            while (keys.kM())
            {
                String alias = (String)keys.kU();
                // Alias keys are stored lower-cased so that qualifiers in ResolveColumn match
                // regardless of case.
                this.aliases.O(alias.ToLower(), this.source.h.A(alias));
            }
            this.AddTable(this.source.m);
            if (this.source.b.B() > 0)
            {
                ItemEnumerator<gjs> joins = this.source.b.m();
                try
                {
                    while (joins.MoveNext())
                    {
                        gjs join = joins.Current;
                        // Joins whose L is null or empty add no table.
                        if (join.L != null && join.L.Length > 0)
                        {
                            this.AddTable(join.L);
                        }
                    }
                }
                finally
                {
                    if (joins != null)
                    {
                        ((IDisposable)joins).Dispose();
                    }
                }
            }
            // Evaluated after all tables are loaded because both branches below depend on
            // tableColumns.
            this.IsReadOnly = this.source is SelectDefinition && SchemaRows.ValidateWildcardColumn((SelectDefinition)this.source);
            Boolean isFilter = this.source is FilterTable;
            if (this.IsReadOnly || isFilter)
            {
                keys = this.tableColumns.s();
                while (keys.kM())
                {
                    String table = (String)keys.kU();
                    ItemEnumerator<ColumnInfo> items = this.tableColumns.A(table).m();
                    try
                    {
                        while (items.MoveNext())
                        {
                            column = items.Current;
                            // For a FilterTable source only columns whose IsNullable() is true are
                            // kept; the IsReadOnly path alone keeps every column.
                            if (isFilter && !column.IsNullable())
                            {
                                continue;
                            }
                            this.Columns.Add(column);
                        }
                    }
                    finally
                    {
                        if (items != null)
                        {
                            ((IDisposable)items).Dispose();
                        }
                    }
                }
            }
            else
            {
                // ordinal advances for every selected reference, including ones that yield no
                // column, so generated schemas carry their select-list position with gaps
                // preserved.
                ordinal = 0;
                ItemEnumerator<ColumnRef> selected = this.source.v.m();
                try
                {
                    while (selected.MoveNext())
                    {
                        reference = selected.Current;
                        column = null;
                        if (reference.k == gjg.Formula)
                        {
                            // If connection.NR returns null, no column is added for this reference
                            // but the ordinal still advances.
                            formula = this.connection.NR(reference.o);
                            if (formula != null)
                            {
                                info = formula.u();
                                size = "2000";
                                scale = 6.ToString();
                                nullable = false;
                                if (info is SizeInfo)
                                {
                                    sizeInfo = (SizeInfo)info;
                                    // Only a positive i and a non-negative F replace the defaults;
                                    // e.g. i = 0 and F = 2 give size "2000" and scale "2", and
                                    // when info is not a SizeInfo, nullable stays false.
                                    if (sizeInfo.i > 0)
                                    {
                                        size = sizeInfo.i.ToString();
                                    }
                                    if (sizeInfo.F >= 0)
                                    {
                                        scale = sizeInfo.F.ToString();
                                    }
                                    // Nullability is taken from the column that ResolveColumn
                                    // finds for formula.H.B().L(0); if no loaded table has it,
                                    // ResolveColumn throws and the whole load fails.
                                    firstColumn = this.ResolveColumn(formula.H.B().L(0));
                                    nullable = firstColumn.IsNullable();
                                }
                                // The generated schema uses the main table name, reference.d, the
                                // current ordinal and info.L, and its description text includes
                                // info.X.
                                schema = SchemaRows.BuildColumnSchemaDetailed(this.connection.aC(), this.connection.aH(), this.source.m, reference.d, size, ordinal, info.L, nullable, false, null, "This column is automatically generated and maps to the formula " + info.X, null, scale, false, null, false);
                                column = new ColumnInfo(schema);
                            }
                        }
                        else
                        {
                            if (reference.k == gjg.Constant)
                            {
                                constant = reference.X;
                                dataType = "string";
                                // Number tokens become "int" when Int32.Parse accepts the text and
                                // "double" otherwise; e.g. "42" gives int, while "3.5" or
                                // "3000000000" (beyond Int32) give double.
                                if (constant.m == TokenKind.Number)
                                {
                                    try
                                    {
                                        Int32.Parse(constant.s);
                                        dataType = "int";
                                    }
                                    catch (Exception)
                                    {
                                        dataType = "double";
                                    }
                                }
                                else
                                {
                                    // Boolean tokens give "bool"; any other token kind stays
                                    // "string".
                                    if (constant.m == TokenKind.Boolean)
                                    {
                                        dataType = "bool";
                                    }
                                }
                                schema = SchemaRows.CreateColumnSchemaWithDescription(this.connection.aC(), this.connection.aH(), this.source.m, reference.d, ordinal, dataType, false, false, "This column ia automatically generated and maps to a constant.");
                                column = new ColumnInfo(schema);
                            }
                            else
                            {
                                // Ordinary references go through ResolveColumn, which throws when
                                // no loaded table matches the name.
                                column = this.ResolveColumn(reference);
                            }
                        }
                        if (column != null)
                        {
                            // Definition is set on a clone or on a freshly built column, never on
                            // a cached entry, so GetDisplayName can use this reference.
                            column.Definition = reference;
                            this.Columns.Add(column);
                        }
                        ordinal++;
                    }
                }
                finally
                {
                    if (selected != null)
                    {
                        ((IDisposable)selected).Dispose();
                    }
                }
            }
            return;
        }

        private void AddTable(String table)
        {
            ItemList<AttributeItemBase> schema;
            // Stores, under the lower-cased table name, one new ColumnInfo for each schema item
            // that connection.Nw returns for the table.
            schema = this.connection.Nw(table);
            this.tableColumns.O(table.ToLower(), ColumnRegistry.ToColumnInfos(schema));
            return;
        }

        /// <summary>
        /// Wraps items in their original order; an empty schema yields an empty list.
        /// </summary>
        private static ItemList<ColumnInfo> ToColumnInfos(ItemList<AttributeItemBase> schema)
        {
            ItemList<ColumnInfo> columns;
            ItemEnumerator<AttributeItemBase> items;
            AttributeItemBase item;
            ColumnInfo column;
            ItemList<ColumnInfo> result;
            columns = new ItemList<ColumnInfo>();
            items = schema.m();
            try
            {
                while (items.MoveNext())
                {
                    item = items.Current;
                    column = new ColumnInfo(item);
                    columns.Add(column);
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            result = columns;
            return result;
        }

        private ColumnInfo FindColumn(String name, ItemList<ColumnInfo> columns)
        {
            ItemEnumerator<ColumnInfo> items;
            ColumnInfo column;
            ColumnInfo result;
            items = columns.m();
            try
            {
                while (items.MoveNext())
                {
                    column = items.Current;
                    // The first column for which OptionMatcher.g(name, GetName()) holds wins and
                    // is returned as a clone; the method returns null when nothing matches.
                    if (OptionMatcher.g(name, column.GetName()))
                    {
                        result = column.Clone();
                        return result;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
            return null;
        }

        private ColumnInfo ResolveColumn(ColumnRef reference)
        {
            String name;
            Int32 dot;
            String table;
            String column;
            ColumnInfo found;
            KeyEnumerator keys;
            String key;
            ColumnInfo match;
            ColumnInfo result;
            name = reference.d;
            dot = name.IndexOf('.');
            // When the name contains a dot, the text before the first dot (via OptionMatcher.m)
            // becomes a table qualifier and the text after it (via OptionMatcher.L) becomes the
            // column searched in that table only.
            if (dot > -1)
            {
                table = OptionMatcher.m(name, 0, dot).ToLower();
                column = OptionMatcher.L(name, dot + 1);
                // A known alias replaces the qualifier with its lower-cased target, so it matches
                // the tableColumns keys.
                if (this.aliases.ContainsKey(table.ToLower()))
                {
                    table = this.aliases.A(table).ToLower();
                }
                if (this.tableColumns.ContainsKey(table))
                {
                    found = this.FindColumn(column, this.tableColumns.A(table));
                    // If the qualified search finds nothing, control falls through to the search
                    // over all tables below.
                    if (found != null)
                    {
                        result = found;
                        return result;
                    }
                }
            }
            // This search uses the full original name, including any qualifier and dot, and the
            // first loaded table with a match wins.
            keys = this.tableColumns.s();
            while (keys.kM())
            {
                key = ((String)keys.kU()).ToLower();
                if (this.tableColumns.ContainsKey(key))
                {
                    match = this.FindColumn(name, this.tableColumns.A(key));
                    if (match != null)
                    {
                        result = match;
                        return result;
                    }
                }
            }
            // Reached when no table matches; the message reports the name exactly as written in
            // the reference.
            throw LocalizedText.m("QueryException", "The column [{0}] does not exist", new Object[] { name });
        }
    }
}
