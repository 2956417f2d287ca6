/*
 * Answers key-lookup SELECTs from rows recorded by the connection's change tracker instead of
 * querying the source. InitializeParameters finds the table's column metadata. If the first
 * tracked row lacks a value for any selected column, it rewrites the query to filter on that row's
 * read-only columns and sets hasMissingKey. BuildResult then either runs that rewritten query
 * through the base class or serves the tracked rows directly. With BypassCache on, both methods
 * give way to direct execution.
 */
using System;

namespace DataProvider
{
    internal sealed class TableLookupStatement : DefaultCacheStatement
    {
        /// <summary>
        /// Set by InitializeParameters when a selected column is null in the first tracked row.
        /// When true, BuildResult uses the base execution.
        /// </summary>
        private bool hasMissingKey = false;

        protected internal override void InitializeParameters()
        {
            ColumnInfoCollection columnInfo;
            string tableName;
            string key;
            SelectStatement select;
            // With BypassCache on, the query is left untouched and BuildResult executes it
            // directly.
            bool skip = Database.GetBoolOption(ConnectionOption.BypassCache, false);
            if (!skip)
            {
                base.InitializeParameters();
                GetColumnMap();
                columnInfo = null;
                tableName = SchemaInfo == null ? null : SchemaInfo.GetName();
                skip = Columns == null || tableName == null;
                if (!skip)
                {
                    // Column maps are keyed by the lower-cased table name, so "Orders" is looked
                    // up as "orders".
                    key = tableName.ToLower();
                    skip = !Columns.ContainsKey(key);
                    if (!skip)
                    {
                        columnInfo = Columns.Get(key);
                    }
                }
                select = Query.AsSelect();
                // Only key-lookup selects are examined, and only when tracked rows exist.
                skip = select == null || !select.IsKeyLookup();
                if (!skip)
                {
                    var rows = this.GetTrackedRows();
                    skip = rows == null || !(rows.Length() > 0);
                    if (!skip)
                    {
                        // Only the first tracked row is checked.
                        var firstRow = rows.GetAt(0);
                        skip = columnInfo == null || !(Query.AsSelect().GetColumns().GetCount() > 0);
                        if (!skip)
                        {
                            var enumerator = Query.AsSelect().GetColumns().GetEnumerator();
                            try
                            {
                                while (enumerator.MoveNext())
                                {
                                    var column = enumerator.Current;
                                    // One selected column that is null in that row is enough to
                                    // mark the lookup for rewriting; the scan stops there.
                                    skip = !(firstRow.GetValue(column.GetName()) == null);
                                    if (!skip)
                                    {
                                        hasMissingKey = true;
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                skip = enumerator == null;
                                if (!skip)
                                {
                                    ((IDisposable)enumerator).Dispose();
                                }
                            }
                            skip = !hasMissingKey;
                            if (!skip)
                            {
                                // The rewrite keeps the original select list, unqualified, and
                                // appends the WHERE clause built from the first row's read-only
                                // columns. The combined text is then reparsed as the new query.
                                var keyQuery = BuildKeyQuery(tableName, columnInfo, firstRow);
                                var formatter = IdentifierFormatter.Create();
                                select.SetQualified(false);
                                formatter.Format(select);
                                formatter.AppendWhere(keyQuery.AsSelect().GetWhere());
                                this.UpdateQuery(ParsedStatement.ParseSingle(formatter.ToSql()));
                            }
                        }
                        else if (columnInfo == null)
                        {
                            // Reached when the table has no column metadata.
                            throw new DetailedException("", ErrorFactory5.Format("The table '{0}' was not found in the metadata database.", new object[1] { tableName }));
                        }
                    }
                }
            }
        }

        protected internal override ResultSet BuildResult()
        {
            DirectExecuteStatement direct;
            RecordList2<AttributeCollection2> rows;
            global::ChangeTracker tracker;
            ParsedStatement statement;
            SchemaResultSet result;
            bool useCache = !Database.GetBoolOption(ConnectionOption.BypassCache, false);
            if (!useCache)
            {
                // Direct execution reuses this query and its options, with a refreshed schema.
                direct = new DirectExecuteStatement();
                direct.SetQuery(Query);
                direct.Attach(Database);
                direct.SetOptions(this.GetOptions());
                direct.RefreshSchema();
                return direct.BuildResult();
            }
            else
            {
                if (hasMissingKey)
                {
                    // The query rewritten during InitializeParameters is executed through the base
                    // class.
                    return base.BuildResult();
                }
                else
                {
                    tracker = Database.GetChangeTracker();
                    if (tracker != null)
                    {
                        rows = this.GetTrackedRows();
                    }
                    else
                    {
                        // Without a change tracker, an empty row list is served.
                        rows = new RecordList2<AttributeCollection2>();
                    }
                    statement = Query;
                    if (Query.AsSelect() != null && Query.AsSelect().NeedsRewrite())
                    {
                        // Selects flagged NeedsRewrite get the permission rewrite before the
                        // result is built.
                        statement = QueryRewriter.ApplyPermissions(Query, this);
                    }
                    result = new SchemaResultSet(Database, statement.GetNode(), rows);
                    // The result is described by the column map loaded during
                    // InitializeParameters.
                    result.Initialize(Columns);
                    return result;
                }
            }
        }

        private RecordList2<AttributeCollection2> GetTrackedRows()
        {
            string tableName = SchemaInfo == null ? null : SchemaInfo.GetName();
            global::ChangeTracker tracker = Database.GetChangeTracker();
            RecordList2<AttributeCollection2> rows;
            // Returns null when there is no tracker. With a tracker, it returns the changes for
            // the named table, or all changes when no table name is known.
            bool noTracker = tracker == null;
            if (!noTracker)
            {
                noTracker = SchemaInfo == null || StringUtil.IsNullOrEmpty(tableName);
                if (!noTracker)
                {
                    rows = tracker.GetChanges(tableName);
                }
                else
                {
                    rows = tracker.GetAllChanges();
                }
            }
            else
            {
                rows = null;
            }
            return rows;
        }

        /// <summary>
        /// WHERE equates each read-only column with the row's value joined by AND; with none, it
        /// throws.
        /// </summary>
        private static ParsedStatement BuildKeyQuery(string tableName, ColumnInfoCollection columns, AttributeCollection2 row)
        {
            SqlBuilder builder = new SqlBuilder();
            // Identifiers are bracketed with ] doubled, so a table named a]b becomes [a]]b].
            builder.Append("SELECT * FROM [").Append(EscapeIdentifier(tableName)).Append("] WHERE ");
            bool first = true;
            for (int index = 0; index < columns.GetCount(); index++)
            {
                bool skip = !columns.IsReadOnly(index);
                if (!skip)
                {
                    skip = first;
                    if (!skip)
                    {
                        builder.Append(" AND ");
                    }
                    string columnName = columns.GetColumnName(index);
                    builder.Append("[").Append(EscapeIdentifier(columnName)).Append("] = ");
                    bool quoted;
                    // Values for type codes in the listed set are written bare; any other value is
                    // quoted with ' doubled. For example, a read-only Id (code 3, value 5) and
                    // Code (value O'K) give WHERE [Id] = 5 AND [Code] = 'O''K'.
                    switch (columns.GetDataTypeCode(index))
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
                    skip = quoted;
                    if (!skip)
                    {
                        builder.Append(row.GetValue(columnName));
                    }
                    else
                    {
                        builder.Append("'").Append(EscapeLiteral(row.GetValue(columnName))).Append("'");
                    }
                    first = false;
                }
            }
            // If first is still true, no read-only column was found.
            if (first)
            {
                throw new DetailedException("", ErrorFactory5.Format("Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[1] { tableName }));
            }
            ParsedStatement statement = ParsedStatement.ParseSingle(builder.ToString());
            return statement;
        }

        private static string EscapeIdentifier(string value)
        {
            // Null is returned as null; "x]y" becomes "x]]y".
            return value == null ? null : value.Replace("]", "]]");
        }

        private static string EscapeLiteral(string value)
        {
            // Null is returned as null; "O'K" becomes "O''K".
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
