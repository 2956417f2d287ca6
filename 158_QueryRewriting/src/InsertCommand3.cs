/*
 * Runs INSERT as a select-style command, taking generated rows from the connection's UI() dialect.
 * When UseDerivedSelectForInsert is on, all work is delegated to a DerivedSelectCommand. Otherwise
 * PrepareForExecution checks the first generated row: if Hg gives null for any insert column, it
 * combines the insert source with a key query built from that row and replaces the query.
 * CreateStatement then runs the replaced query through the base select path. Without that
 * replacement, the rows are served from an InMemoryCursor.
 */
using System;

namespace QueryRewriting
{
    internal sealed class InsertCommand3 : SelectCommand2
    {
        /// <summary>
        /// Set by PrepareForExecution. When true, CreateStatement runs the replaced query through
        /// the base select path.
        /// </summary>
        private bool requiresKeyLookup = false;

        public override void PrepareForExecution()
        {
            // With the derived-select flag set, preparation is skipped, matching the early
            // delegation in CreateStatement.
            if (this.ActiveConnection.dy(ConnectionFlag.UseDerivedSelectForInsert, false))
            {
                return;
            }
            base.PrepareForExecution();

            this.GetColumnMap();

            ColumnMapping keyColumns = null;
            string tableName = (this.Target == null) ? null : this.Target.M();
            if (this.ColumnMap != null && tableName != null)
            {
                // The table name is lowercased before the lookup, so Orders is looked up as
                // orders.
                string key = tableName.ToLower();
                if (this.ColumnMap.ContainsKey(key))
                {
                    keyColumns = this.ColumnMap.t(key);
                }
            }

            SourceItem source = this.CurrentQuery.B();

            // Only a source with RZ() true is examined, and only when GetGeneratedRows yields at
            // least one row.
            if (source != null && source.RZ())
            {
                ValueList<IStringList> rows = this.GetGeneratedRows();

                if (rows != null && rows.lK() > 0)
                {
                    IStringList firstRow = rows.RX(0);
                    // One insert column with a null Hg result in the first row is enough to need
                    // the key lookup, and the loop stops at that column.
                    if (keyColumns != null && this.CurrentQuery.B().Rg().j() > 0)
                    {
                        foreach (NamedReference current in this.CurrentQuery.B().Rg())
                        {
                            if (firstRow.Hg(current.GetName()) == null)
                            {
                                this.requiresKeyLookup = true;
                                break;
                            }
                        }
                        if (this.requiresKeyLookup)
                        {
                            QueryDefinition keyQuery = InsertCommand3.BuildKeyQuery(tableName, keyColumns, firstRow);
                            CodeContext codeContext = CodeContext.N();
                            // bp(false) is applied to the source before it and the key query's
                            // Ry() part are handed to the code context. The context's v() output
                            // becomes the new query.
                            source.bp(false);
                            codeContext.bU(source);
                            codeContext.by(keyQuery.B().Ry());
                            this.ReplaceQuery(QueryDefinition.i(codeContext.v()));
                        }
                    }
                    else if (keyColumns == null)
                    {
                        // Reaching this means the key columns are missing from the metadata, which
                        // counts as an unknown table.
                        throw CacheErrorFactory.W(ErrorCode.GeneralError, "The table '{0}' was not found in the metadata database.", new object[]
                        {
                            tableName
                        });
                    }
                }
            }
        }

        public override DataReaderWrapper CreateStatement()
        {
            if (this.ActiveConnection.dy(ConnectionFlag.UseDerivedSelectForInsert, false))
            {
                DerivedSelectCommand derivedCommand = new DerivedSelectCommand();
                derivedCommand.SetQuery(this.CurrentQuery);
                derivedCommand.SetConnection(this.ActiveConnection);
                derivedCommand.SetTimeout(this.GetTimeout());
                derivedCommand.CaptureTarget();
                return derivedCommand.CreateStatement();
            }

            // PrepareForExecution already replaced the query, so the base select runs it.
            if (this.requiresKeyLookup)
            {
                return base.CreateStatement();
            }

            ValueList<IStringList> rows = null;
            // Without a dialect the cursor gets an empty row list instead of null.
            ISqlDialect dialect = this.ActiveConnection.UI();
            if (dialect != null)
            {
                rows = this.GetGeneratedRows();
            }
            else
            {
                rows = new ValueList<IStringList>();
            }

            QueryDefinition query = this.CurrentQuery;
            // The cursor is built from PlanRewriter.k's result when the source's B() is true.
            if (this.CurrentQuery.B() != null && this.CurrentQuery.B().B())
            {
                query = PlanRewriter.k(this.CurrentQuery, this);
            }
            InMemoryCursor cursor = new InMemoryCursor(this.ActiveConnection, query.j(), rows);
            cursor.Prepare(this.ColumnMap);
            return cursor;
        }

        /// <summary>
        /// Rows come from dialect.B(tableName) for a named target and from u() otherwise. If that
        /// gives null, k() is tried. Returns null when there is no dialect.
        /// </summary>
        private ValueList<IStringList> GetGeneratedRows()
        {
            string tableName = (this.Target == null) ? null : this.Target.M();
            ISqlDialect dialect = this.ActiveConnection.UI();
            ValueList<IStringList> rows = null;
            if (dialect != null)
            {
                if (this.Target != null && !StringUtil.uu(tableName))
                {
                    rows = dialect.B(tableName);
                }
                else
                {
                    rows = dialect.u();
                }
            }
            if (rows == null && dialect != null)
            {
                rows = dialect.k();
            }
            return rows;
        }

        /// <summary>
        /// Builds SELECT * FROM [table] WHERE [k1] = v1 AND ... from every key column that XJ does
        /// not exclude, doubling ] in identifiers and ' in quoted values. For example, table Orders
        /// with key Id of type code 3 and value 7 gives SELECT * FROM [Orders] WHERE [Id] = 7.
        /// </summary>
        private static QueryDefinition BuildKeyQuery(string tableName, ColumnMapping keyColumns, IStringList row)
        {
            TextBuilder builder = new TextBuilder();
            builder.ZT("SELECT * FROM [").ZT(tableName.Replace("]", "]]")).ZT("] WHERE ");
            bool first = true;
            for (int i = 0; i < keyColumns.j(); i++)
            {
                if (!keyColumns.XJ(i))
                {

                    if (!first)
                    {
                        builder.ZT(" AND ");
                    }

                    string columnName = keyColumns.r(i);
                    builder.ZT("[").ZT(columnName.Replace("]", "]]")).ZT("] = ");
                    bool quoted;
                    // Type codes 3, 7, 8, 10, 11, 12, 14 and 15 are written bare. Every other code
                    // is wrapped in single quotes.
                    switch ((int)keyColumns.F(i))
                    {
                        case 3:
                        case 7:
                        case 8:
                        case 10:
                        case 11:
                        case 12:
                        case 14:
                        case 15:
                            quoted = false;
                            break;

                        default:
                            quoted = true;
                            break;
                    }
                    
                    string value = row.Hg(columnName);
                    // When uu(value) is true, an error naming the column is thrown instead of
                    // building a partial condition.
                    if (StringUtil.uu(value))
                    {
                        throw CacheErrorFactory.W(ErrorCode.GeneralError, "Unable to retrieve the inserted key '{0}', the data source does not support this functionality.", new object[] { columnName });
                    }
                    if (!quoted)
                    {
                        builder.ZT(value);
                    }
                    else
                    {
                        builder.ZT("'").ZT(value.Replace("'", "''")).ZT("'");
                    }
                    first = false;
                }
            }

            // first is still true when XJ excluded every key column, or when there are none. No
            // WHERE condition exists in that case, so an error naming the table is thrown.
            if (first)
            {
                throw CacheErrorFactory.W(ErrorCode.GeneralError, "Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] { tableName });
            }

            QueryDefinition query = QueryDefinition.i(builder.ToString());
            return query;
        }
    }
}
