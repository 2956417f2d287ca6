/*
 * Removes cached metadata tables through a provider obtained from the request's connection.
 * ConfigureCache passes "CacheType" to the context's Qz and uses the returned text to choose a
 * branch. It stores the connection and its log sink in fields and obtains a provider. It then
 * calls DropTable or ClearTable for one or all of sys_tables, sys_sps, sys_tablecolumns and
 * sys_spparams. Both helpers first call TableExists and return silently when the table is not
 * found. They then run one statement through the provider's Pj and yj calls, log the outcome, and
 * release what they opened in finally blocks. Exceptions raised inside the helpers' try blocks are
 * logged rather than rethrown.
 */
using System;


namespace QueryEngine
{
    internal sealed class CacheTableManager : ICommand
    {
        /// <summary>
        /// Set by ConfigureCache and read by both helpers for the {0} log field through t(). The
        /// helpers rely on ConfigureCache having assigned it before they run.
        /// </summary>
        private DataConnection connection;
        /// <summary>
        /// Obtained from connection.HQ(). Every log call checks it for null, so a connection
        /// without a sink simply produces no log lines.
        /// </summary>
        private ILogSink logger;
        /// <summary>
        /// Always returns null.
        /// </summary>
        public string GetDescription()
        {
            string result = null;
            return result;
        }
        public void ConfigureCache(RequestContext2 context)
        {
            // text decides which cache tables are affected. A value that matches none of the
            // branch tests below leaves every table untouched.
            string text = context.Qz("CacheType");
            this.connection = (DataConnection)context.eG("connection");
            this.logger = this.connection.HQ();
            BaseProvider provider;
            try
            {
                // A failure here is wrapped in a SinkException carrying the StringUtil.vb text of
                // the error, with the original as its inner exception. Unlike failures inside the
                // helpers, it reaches the caller.
                provider = this.connection.He(false);
            }
            catch (Exception ex)
            {
                throw new SinkException("", StringUtil.vb(ex), ex);
            }
            // ALL, or a text passing the yv check, drops all four tables. Each DropTable call does
            // its own existence check and catches its own errors, so a missing or failing table
            // does not stop the rest.
            if (StringUtil.Qn("ALL", text) || StringUtil.yv(text))
            {
                this.DropTable(provider, "sys_tables");
                this.DropTable(provider, "sys_sps");
                this.DropTable(provider, "sys_tablecolumns");
                this.DropTable(provider, "sys_spparams");
            }
            else
            {
                if (StringUtil.Qn("TABLES", text))
                {
                    this.DropTable(provider, "sys_tables");
                }
                else
                {
                    if (StringUtil.Qn("PROCEDURES", text))
                    {
                        this.DropTable(provider, "sys_sps");
                    }
                    else
                    {
                        if (StringUtil.Qn("TABLECOLUMNS", text))
                        {
                            // With a Name, only that table's cached column rows are deleted
                            // instead of dropping the table. For example, CacheType TABLECOLUMNS
                            // with Name Orders runs DELETE FROM [sys_tablecolumns] WHERE
                            // [TableName] = @p1, with p1 set to Orders.
                            string text2 = context.Qz("Name");
                            if (StringUtil.yv(text2))
                            {
                                this.DropTable(provider, "sys_tablecolumns");
                            }
                            else
                            {
                                this.ClearTable(provider, "sys_tablecolumns", "TableName", text2);
                            }
                        }
                        else
                        {
                            if (StringUtil.Qn("PROCEDUREPARAMETERS", text))
                            {
                                // Same pattern as the TABLECOLUMNS branch, keyed on the
                                // ProcedureName column of sys_spparams.
                                string text3 = context.Qz("Name");
                                if (StringUtil.yv(text3))
                                {
                                    this.DropTable(provider, "sys_spparams");
                                }
                                else
                                {
                                    this.ClearTable(provider, "sys_spparams", "ProcedureName", text3);
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Treats the table as present when TQ, called with only the table name, returns a
        /// non-empty array. A null or empty array, or any exception, yields false, so the helpers
        /// skip the table instead of failing.
        /// </summary>
        private bool TableExists(BaseProvider provider, string table)
        {
            bool result;
            try
            {
                ColumnMetadata[] columns = provider.TQ(null, null, table);
                result = (columns != null && columns.Length > 0);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Deletes rows from table, filtered on column = value when both are supplied. Both helpers
        /// share one shape: existence check, statement built in sql, Pj to get a handle, and yj to
        /// run it with values. Success is logged at level 3; failure is logged at level 1 with the
        /// statement text and error. Handle and result are released in finally.
        /// </summary>
        private void ClearTable(BaseProvider provider, string table, string column, string value)
        {
            if (!this.TableExists(provider, table))
            {
                return;
            }
            DbConnection2 result = null;
            ConnectionHandle handle = null;
            // Declared outside the try so the catch block can put the statement text into the
            // error log.
            TextBuilder sql = new TextBuilder();
            try
            {
                DataValueCollection values = new DataValueCollection();
                sql.NV("DELETE FROM [").NV(table).NV("]");
                // When either column or value fails this check, no WHERE clause is added and every
                // row of the table is deleted. The value is bound as parameter p1 with type code
                // 16 rather than written into the SQL text.
                if (!StringUtil.yv(column) && !StringUtil.yv(value))
                {
                    sql.NV(" WHERE ").NV("[").NV(column).NV("] = @p1");
                    values.Add(new DataValue("p1", 16, value));
                }
                handle = provider.Pj(new SessionContext(SqlText.g(sql.ToString()), 1));
                result = provider.yj(handle, values, 0);
                if (this.logger != null)
                {
                    ILogSink sink = this.logger;
                    int level = 3;
                    string category = "";
                    string format = "[{0}|Q-Id]\t[{2}|{3}] Cleared the cache table '{1}.'";
                    string[] array = new string[4];
                    array[0] = this.connection.t();
                    array[1] = table;
                    array[2] = "META";
                    array[3] = "Cache ";
                    sink.LogListDetail(level, category, format, array, "META", "Cache ");
                }
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    ILogSink sink = this.logger;
                    int level = 1;
                    string category = "";
                    string format = "[{0}|Q-Id]\t[{4}|{5}] Unable to delete rows from the cache table '{1}'. Query:'{2}', Error: '{3}'";
                    string[] array = new string[6];
                    array[0] = this.connection.t();
                    array[1] = table;
                    array[2] = sql.ToString();
                    array[3] = StringUtil.vb(ex);
                    array[4] = "META";
                    array[5] = "Cache ";
                    sink.LogListDetail(level, category, format, array, "META", "Cache ");
                }
            }
            finally
            {
                // Each release has its own try, so a failure in HH does not prevent KU from
                // running and cannot replace the outcome already logged.
                if (result != null)
                {
                    try
                    {
                        result.HH();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (handle != null)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// Drops the whole table. values stays empty because the statement takes no parameters.
        /// </summary>
        private void DropTable(BaseProvider provider, string table)
        {
            if (!this.TableExists(provider, table))
            {
                return;
            }
            DbConnection2 result = null;
            ConnectionHandle handle = null;
            TextBuilder sql = new TextBuilder();
            try
            {
                DataValueCollection values = new DataValueCollection();
                // IF EXISTS keeps the statement from failing if the table disappears between the
                // TableExists check and this call.
                sql.NV("DROP TABLE IF EXISTS [").NV(table).NV("]");
                handle = provider.Pj(new SessionContext(SqlText.g(sql.ToString()), 1));
                result = provider.yj(handle, values, 0);
                if (this.logger != null)
                {
                    ILogSink sink = this.logger;
                    int level = 3;
                    string category = "";
                    string format = "[{0}|Q-Id]\t[{2}|{3}] Dropped the cache table '{1}'.";
                    string[] array = new string[4];
                    array[0] = this.connection.t();
                    array[1] = table;
                    array[2] = "META";
                    array[3] = "Cache ";
                    sink.LogListDetail(level, category, format, array, "META", "Cache ");
                }
            }
            catch (Exception ex)
            {
                if (this.logger != null)
                {
                    ILogSink sink = this.logger;
                    int level = 1;
                    string category = "";
                    string format = "[{0}|Q-Id]\t[{4}|{5}] Unable to drop the cache table '{1}'. Query:'{2}', Error: '{3}'";
                    string[] array = new string[6];
                    array[0] = this.connection.t();
                    array[1] = table;
                    array[2] = sql.ToString();
                    array[3] = StringUtil.vb(ex);
                    array[4] = "META";
                    array[5] = "Cache ";
                    sink.LogListDetail(level, category, format, array, "META", "Cache ");
                }
            }
            finally
            {
                if (result != null)
                {
                    try
                    {
                        result.HH();
                    }
                    catch (Exception)
                    {
                    }
                }
                if (handle != null)
                {
                    try
                    {
                        handle.KU();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
