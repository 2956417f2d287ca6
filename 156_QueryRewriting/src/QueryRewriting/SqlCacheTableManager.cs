/*
 * Removes cached metadata from a cache database, choosing what to remove by the request's
 * "CacheType" value. ApplyKey takes the connection from the context and stores it and its client
 * identity in fields, which DropTable and ClearTable later read for logging. It then opens the
 * cache database and picks among four sys_ tables: it either drops whole tables or, for the column
 * and parameter caches with a "Name" value, deletes only that name's rows. Each table action
 * checks existence first, issues one statement, logs the outcome and releases its result and
 * request in finally.
 */
using System;

namespace QueryRewriting
{
    internal sealed class SqlCacheTableManager : IKeyProvider2
    {
        /// <summary>
        /// Both fields are set on each ApplyKey call and only read by the private helpers, which
        /// skip logging when logger is null.
        /// </summary>
        private Connection connection;
        private IOutputSink logger;

        /// <summary>
        /// Always returns null; no key text is produced.
        /// </summary>
        public string GetKeyText()
        {
            string text = null;
            return text;
        }

        public void ApplyKey(RequestContext context)
        {
            // cacheType is what context.aa returns for "CacheType", and every branch below is
            // chosen from it.
            var cacheType = context.aa("CacheType");
            connection = (Connection) context.Bn("connection");
            logger = connection.GetClientIdentity();
            IQuerySource source;
            // If the cache database cannot be opened, the exception is rethrown through
            // ExceptionConverter with ErrorCode.CacheError, so no table is touched.
            try
            {
                source = connection.CreateCacheDatabase(false);
            }
            catch (Exception ex)
            {
                throw ExceptionConverter.ConvertWithContext(ex, ErrorCode.CacheError);
            }

            // skip is false when StringUtil2.uQ("ALL", cacheType) or StringUtil2.CZ(cacheType) is
            // true, and in that case all four tables are dropped.
            var skip = !StringUtil2.uQ("ALL", cacheType) && !StringUtil2.CZ(cacheType);

            string tableName;
            if (!skip)
            {
                // The drops run one after another; a failure in one is caught and logged inside
                // DropTable, so the remaining drops still run.
                DropTable(source, "sys_tables");
                DropTable(source, "sys_sps");
                DropTable(source, "sys_tablecolumns");
                DropTable(source, "sys_spparams");
            }
            else
            {
                // Each later branch reuses skip, which becomes false only when uQ is true for the
                // next type string; if none is, ApplyKey returns without touching any table.
                skip = !StringUtil2.uQ("TABLES", cacheType);
                if (!skip)
                {
                    DropTable(source, "sys_tables");
                }
                else
                {
                    skip = !StringUtil2.uQ("PROCEDURES", cacheType);
                    if (!skip)
                    {
                        DropTable(source, "sys_sps");
                    }
                    else
                    {
                        skip = !StringUtil2.uQ("TABLECOLUMNS", cacheType);
                        if (!skip)
                        {
                            // When StringUtil2.CZ(tableName) is true the whole sys_tablecolumns
                            // table is dropped; otherwise ClearTable deletes only rows whose
                            // TableName column equals tableName.
                            tableName = context.aa("Name");
                            skip = !StringUtil2.CZ(tableName);
                            if (!skip)
                            {
                                DropTable(source, "sys_tablecolumns");
                            }
                            else
                            {
                                ClearTable(source, "sys_tablecolumns", "TableName", tableName);
                            }
                        }
                        else
                        {
                            skip = !StringUtil2.uQ("PROCEDUREPARAMETERS", cacheType);
                            if (!skip)
                            {
                                // Same rule as the TABLECOLUMNS branch, applied to sys_spparams
                                // and its ProcedureName column.
                                var procedureName = context.aa("Name");
                                skip = !StringUtil2.CZ(procedureName);
                                if (!skip)
                                {
                                    DropTable(source, "sys_spparams");
                                }
                                else
                                {
                                    ClearTable(source, "sys_spparams", "ProcedureName", procedureName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A table counts as present only when GetProcedures, given the table name as its third
        /// argument, returns a non-null, non-empty array; a null or empty result or any exception
        /// gives false, and the callers then return at once.
        /// </summary>
        private bool TableExists(IQuerySource source, string table)
        {
            try
            {
                var found = source.GetProcedures(null, null, table, null);
                var exists = found != null && found.Length > 0;
                return exists;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes rows from one cache table and logs the outcome; exceptions are logged and
        /// swallowed, so the caller never sees them.
        /// </summary>
        private void ClearTable(IQuerySource source, string table, string column, string value)
        {
            var check = TableExists(source, table);
            if (!check)
            {
                return;
            }

            IItemCollection result = null;
            CacheRequest request = null;
            var sql = new TextBuilder();
            try
            {
                var parameters = new BindParameterList();
                sql.Md("DELETE FROM [").Md(table).Md("]");
                // The WHERE fragments and bind parameter p1 are added only when both CZ checks are
                // false; if either column or value fails them, the statement has no filter and
                // every row in the table is removed.
                check = StringUtil2.CZ(column) || StringUtil2.CZ(value);
                if (!check)
                {
                    sql.Md(" WHERE ").Md("[").Md(column).Md("] = @p1");
                    // value goes in as bind parameter p1, while table and column names are placed
                    // in the statement text inside square brackets.
                    parameters.Add(new BindParameter("p1", 16, value));
                }

                // request and result are kept in the outer variables, so finally can release them
                // even when a later step throws.
                request = source.GetItem(new ConnectionSource(ICommandText.J(sql.ToString()), 1));
                result = source.GetItemOptions(request, parameters, 0);
                // Success is logged at level 3 and failure at level 1, both under
                // LogCategory.MetaCache chained with the connection's profile name.
                check = logger != null;
                if (check)
                {
                    var sink = logger;
                    var level = 3;
                    var category = LogCategory.MetaCache.ChainText(connection.GetProfileName());
                    var format = "Cleared the cache table '{0}'.";
                    var args = new object[1];
                    args[0] = table;
                    sink.Log(level, category, format, args);
                }
            }
            catch (Exception ex)
            {
                // The failure log carries the table, the statement text built so far and the value
                // StringUtil2.xq returns for the exception.
                check = logger != null;
                if (check)
                {
                    var sink = logger;
                    var level = 1;
                    var category = LogCategory.MetaCache.ChainText(connection.GetProfileName());
                    var format = "Unable to delete rows from the cache table '{0}'. Query:'{1}', Error: '{2}'";
                    var args = new object[3];
                    args[0] = table;
                    args[1] = sql.ToString();
                    args[2] = StringUtil2.xq(ex);
                    sink.Log(level, category, format, args);
                }
            }
            finally
            {
                // Cleanup runs on success and failure: ClearItems on the result, then ReleaseNode
                // on the request, each in its own try so an error in one neither skips the other
                // nor escapes.
                check = result != null;
                if (check)
                {
                    try
                    {
                        result.ClearItems();
                    }
                    catch (Exception)
                    {
                    }
                }

                check = request != null;
                if (check)
                {
                    try
                    {
                        request.ReleaseNode();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same existence check, call sequence, logging and cleanup as ClearTable, but
        /// the statement drops the table and the parameter list stays empty.
        /// </summary>
        private void DropTable(IQuerySource source, string table)
        {
            var check = TableExists(source, table);
            if (!check)
            {
                return;
            }

            IItemCollection result = null;
            CacheRequest request = null;
            var sql = new TextBuilder();
            try
            {
                var parameters = new BindParameterList();
                sql.Md("DROP TABLE IF EXISTS [").Md(table).Md("]");
                request = source.GetItem(new ConnectionSource(ICommandText.J(sql.ToString()), 1));
                result = source.GetItemOptions(request, parameters, 0);
                check = logger != null;
                if (check)
                {
                    var sink = logger;
                    var level = 3;
                    var category = LogCategory.MetaCache.ChainText(connection.GetProfileName());
                    var format = "Dropped the cache table '{0}'.";
                    var args = new object[1];
                    args[0] = table;
                    sink.Log(level, category, format, args);
                }
            }
            catch (Exception ex)
            {
                // A failed drop is only logged, so the next DropTable call in ApplyKey still runs.
                check = logger != null;
                if (check)
                {
                    var sink = logger;
                    var level = 1;
                    var category = LogCategory.MetaCache.ChainText(connection.GetProfileName());
                    var format = "Unable to drop the cache table '{0}'. Query:'{1}', Error: '{2}'";
                    var args = new object[3];
                    args[0] = table;
                    args[1] = sql.ToString();
                    args[2] = StringUtil2.xq(ex);
                    sink.Log(level, category, format, args);
                }
            }
            finally
            {
                // Release order matches ClearTable: the result first, then the request, each
                // guarded on its own.
                check = result != null;
                if (check)
                {
                    try
                    {
                        result.ClearItems();
                    }
                    catch (Exception)
                    {
                    }
                }

                check = request != null;
                if (check)
                {
                    try
                    {
                        request.ReleaseNode();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
