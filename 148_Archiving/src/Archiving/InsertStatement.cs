/*
 * Runs inserts against the connection's metadata cache. With UseResultCache on, Prepare does
 * nothing and Build delegates to a ResultOnlyStatement. Otherwise Prepare loads key columns for
 * the target table. For a grouped query block with cached rows, it then checks whether the first
 * cached row lacks any selected column's value; if so, it rebuilds the statement with a key-based
 * limit and Build runs it through the base path. When every value is present, Build returns a
 * CachedExecutor over the cached rows. missingKeyValue carries this decision from Prepare to
 * Build.
 */
namespace Archiving {
    using System;
    using System.Globalization;
    
    internal sealed class InsertStatement: StatementBase
    {
        public override void Prepare() {
            ColumnCollection insertColumns;
            string tableName;
            QueryBlock queryBlock;
            ItemList2<IConfigSource> rows;
            IConfigSource firstRow;
            Clause column;
            SqlStatement keyQuery;
            DriverProvider builder;
            bool condition = connection.GetBoolSettingOr(ContextKey.UseResultCache, false);
            if (!condition) {
                base.Prepare();
                LoadKeyColumns();
                insertColumns = null;
                // A missing target leaves tableName null, which skips the key lookup below.
                tableName = targetName == null ? null : targetName.GetName();
                condition = keyColumns == null || tableName == null;
                if (!condition) {
                    // Key column sets are stored under lowercase table names, so "Orders" is
                    // looked up as "orders".
                    string lowerTableName = tableName.ToLower();
                    condition = !keyColumns.ContainsKey(lowerTableName);
                    if (!condition) {
                        insertColumns = keyColumns.Get(lowerTableName);
                    }
                }
                queryBlock = statement.AsQueryBlock();
                // Only grouped query blocks go through the cached-row check.
                condition = queryBlock == null || !queryBlock.IsGrouped();
                if (!condition) {
                    rows = GetCachedRows();
                    // With no cache, or an empty row list, the statement is left unchanged.
                    condition = rows == null || !(rows.GetLength() > 0);
                    if (!condition) {
                        firstRow = rows.GetItem(0);
                        // A grouped insert with cached rows needs key metadata for its table.
                        // Without it, it throws "table not found".
                        condition = insertColumns == null || !(statement.AsQueryBlock().GetColumns().GetCount() > 0);
                        if (!condition) {
                            BufferEnumerator<Clause> columnEnum = statement.AsQueryBlock().GetColumns().GetIterator();
                            try {
                                while (columnEnum.MoveNext()) {
                                    column = columnEnum.Current;
                                    // The first selected column whose value is null in the first
                                    // cached row sets missingKeyValue and ends the scan.
                                    condition = !(firstRow.GetValue(column.GetName()) == null);
                                    if (!condition) {
                                        missingKeyValue = true;
                                        break ;
                                    }
                                }
                            }
                            finally {
                                condition = columnEnum == null;
                                if (!condition) {
                                    ((IDisposable)columnEnum).Dispose();
                                }
                            }
                            condition = !missingKeyValue;
                            if (!condition) {
                                // BuildKeyQuery also throws when a unique key column has no value
                                // in the row. From the query it returns, only the limit clause is
                                // passed to the builder.
                                keyQuery = BuildKeyQuery(tableName, insertColumns, firstRow);
                                builder = DriverProvider.Create();
                                // The limit is turned off on the current block before the builder
                                // takes it; the SQL is then reparsed and replaces the statement.
                                queryBlock.ApplyLimit(false);
                                builder.SetQueryBlock(queryBlock);
                                builder.SetLimitClause(keyQuery.AsQueryBlock().GetLimitClause());
                                SetStatement(SqlStatement.Parse(builder.ToSql()));
                            }
                        }
                        else if (insertColumns == null) {
                            throw ErrorFactory3.Create(ErrorCode.General, "The table '{0}' was not found in the metadata database.", new object[] {
                                    tableName
                                });
                        }
                    }
                }
            }
        }
        
        public override CacheReader Build() {
            ResultOnlyStatement inner;
            ItemList2<IConfigSource> rows;
            ResultSet cache;
            SqlStatement source;
            CachedExecutor executor;
            CacheReader result;
            // With UseResultCache on, the insert is handled entirely by a ResultOnlyStatement that
            // shares this connection, statement and nesting level.
            bool condition = !connection.GetBoolSettingOr(ContextKey.UseResultCache, false);
            if (!condition) {
                inner = new ResultOnlyStatement();
                inner.ResetState(statement);
                inner.SetConnection(connection);
                inner.SetNestingLevel(GetNestingLevel());
                inner.Initialize();
                result = inner.Build();
            }
            else {
                // When Prepare found a missing value, the statement it rebuilt runs through the
                // normal base Build.
                condition = !missingKeyValue;
                if (!condition) {
                    result = base.Build();
                }
                else {
                    cache = connection.GetMetadataCache();
                    // With no metadata cache, the executor gets an empty row list rather than
                    // null.
                    condition = cache == null;
                    if (!condition) {
                        rows = GetCachedRows();
                    }
                    else {
                        rows = new ItemList2<IConfigSource>();
                    }
                    source = statement;
                    // Rewriting is attempted only for a query block that has valid syntax;
                    // otherwise the statement is executed as it stands.
                    condition = statement.AsQueryBlock() == null || !statement.AsQueryBlock().HasValidSyntax();
                    if (!condition) {
                        source = StatementRewriter.Rewrite(statement, this);
                    }
                    executor = new CachedExecutor(connection, source.GetNode(), rows);
                    executor.SetKeyColumns(keyColumns);
                    result = executor;
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns null when the connection has no metadata cache. It returns the named table's
        /// rows when a target name is set and not blank, and otherwise the cache's last rows.
        /// </summary>
        private ItemList2<IConfigSource> GetCachedRows() {
            string tableName = targetName == null ? null : targetName.GetName();
            ResultSet cache = connection.GetMetadataCache();
            ItemList2<IConfigSource> rows;
            bool condition = cache == null;
            if (!condition) {
                condition = targetName == null || StringUtil.IsBlank(tableName);
                if (!condition) {
                    rows = cache.GetRows(tableName);
                }
                else {
                    rows = cache.GetLastRows();
                }
            }
            else {
                rows = null;
            }
            return rows;
        }
        
        /// <summary>
        /// Builds SELECT * FROM [table] WHERE with one equality per unique column, taking the
        /// values from row. Example: unique Id with value 42 (ordinal in the unquoted list) and
        /// Code with value O'Neil give SELECT * FROM [t] WHERE [Id] = 42 AND [Code] = 'O''Neil'.
        /// </summary>
        private static SqlStatement BuildKeyQuery(string tableName, ColumnCollection columns, IConfigSource row) {
            HtmlWriter sql = new HtmlWriter();
            sql.Append("SELECT * FROM [").Append(EscapeIdentifier(tableName)).Append("] WHERE ");
            bool first = true;
            for (int i = 0; i < columns.GetCount(); i++) {
                // Non-unique columns are skipped entirely; first tracks whether any condition has
                // been written yet.
                bool condition = !columns.IsUnique(i);
                if (!condition) {
                    condition = first;
                    if (!condition) {
                        sql.Append(" AND ");
                    }
                    string columnName = columns.GetColumnName(i);
                    sql.Append("[").Append(EscapeIdentifier(columnName)).Append("] = ");
                    bool quoted;
                    // Columns whose ordinal appears in this case list may be written unquoted;
                    // every other value is quoted.
                    switch (columns.GetOrdinal(i)) {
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
                    string value = row.GetValue(columnName);
                    // A blank value for a unique key means the inserted key cannot be matched, so
                    // the method throws.
                    condition = !StringUtil.IsBlank(value);
                    if (!condition) {
                        throw ErrorFactory3.Create(ErrorCode.General, "Unable to retrieve the inserted key '{0}', the data source does not support this functionality.", new object[] {
                                columnName
                            });
                    }
                    // A value that does not parse as a number or boolean is quoted even for
                    // unquoted ordinals, so "abc" becomes 'abc'.
                    if (!quoted && !IsPlainLiteral(value)) {
                        quoted = true;
                    }
                    if (!quoted) {
                        sql.Append(value);
                    }
                    else {
                        // Embedded single quotes are doubled, so a value stays one SQL string
                        // literal.
                        sql.Append("'").Append(value.Replace("'", "''")).Append("'");
                    }
                    first = false;
                }
            }
            // first still true means the table has no unique column, so no WHERE condition could
            // be built.
            if (first) {
                throw ErrorFactory3.Create(ErrorCode.General, "Unable to retrieve the inserted keys for table '{0}', the data source does not support this functionality.", new object[] {
                        tableName
                    });
            }
            return SqlStatement.Parse(sql.ToString());
        }
        
        private static string EscapeIdentifier(string name) {
            // Doubling ] keeps the name inside its brackets; a]b becomes a]]b. A null name stays
            // null.
            return name == null ? null : name.Replace("]", "]]");
        }
        
        private static bool IsPlainLiteral(string value) {
            decimal number;
            bool boolean;
            // Accepts invariant-culture numbers with sign, decimal point or exponent, such as
            // -1.5e3, and True or False in any letter case.
            return decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) || bool.TryParse(value, out boolean);
        }
        
        /// <summary>
        /// Written by Prepare and read by Build, so it is only meaningful when Prepare ran on the
        /// same instance.
        /// </summary>
        private bool missingKeyValue = false;
    }
}
