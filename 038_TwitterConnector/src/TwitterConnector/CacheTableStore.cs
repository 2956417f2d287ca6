/*
 * The constructor opens a connection from the CacheSession's provider and connection string, then
 * fetches the provider's parameter format and rewrites the column names; every later call reuses
 * that connection. UpsertRecord and FindRecord first make sure the status table exists, creating
 * it if needed. They then build parameterized SQL whose placeholders p1, p2 and so on must match
 * the order of the QueryParameter list handed to Execute. The static BuildQuery, SetUrlParameter
 * and ParseUrl rebuild option strings, and Connect uses them to request Pooling=False.
 */
using System;
using System.Data;
using System.Data.Common;

namespace TwitterConnector
{
    /// <summary>
    /// Reads and writes per-table sync rows in EVDEFEN_SYNC_STATUS, next to the cached table's
    /// catalog and schema.
    /// </summary>
    class CacheTableStore
    {
        /// <summary>
        /// These start as plain names, and Connect replaces each with the result of provider.l().W.
        /// Generated SQL uses the replaced forms, but ReadRecord looks columns up by the plain
        /// names.
        /// </summary>
        private string tableNameColumn = "TableName";
        private string lastModColumn = "LastModTime";
        private string lastRunColumn = "LastRunTime";
        private string statusColumn = "Status";
        private string infoColumn = "Info";

        private DbProvider provider;
        private System.Data.Common.DbConnection connection;
        private string parameterFormat;
        /// <summary>
        /// Set only when the opened connection reports ConnectionState.Open, which lets later
        /// Connect calls return early.
        /// </summary>
        private bool connected;
        private CacheSession session;
        public CacheTableStore(CacheSession cac) : base()
        {
            this.session = cac;
            this.connected = false;
            // Because the constructor connects, a null provider or an unusable connection string
            // makes construction throw.
            Connect();
        }

        private bool Connect()
        {
            // Returning early also skips the column-name rewrite below, which would otherwise be
            // applied again to names that were already rewritten.
            if (this.connected)
            {
                return true;
            }

            this.provider = session.gS();
            String cs = session.S();

            if (this.provider != null && !StringUtil.Pl(cs))
            {
                try
                {
                    // The first attempt uses the connection string with Pooling set to False
                    // through SetUrlParameter. If rewriting or creating the connection throws, the
                    // unchanged string is used instead.
                    this.connection = this.provider.HH(SetUrlParameter(cs, "Pooling", Boolean.FalseString));
                }
                catch (Exception)
                {
                    this.connection = this.provider.HH(cs);
                }
                // Open sits outside the try block, so a failure to open propagates to the caller.
                this.connection.Open();
                this.connected = (this.connection.State == ConnectionState.Open);
            }

            // This is also reached when the provider is null or StringUtil.Pl(cs) is true, because
            // no connection was created in either case.
            if (this.connection == null || this.provider == null)
            {
                throw new System.Exception("Couldn't create a cache connection, please make sure you have set the cache settings properly.");
            }

            // FormatParameter depends on parameterFormat, so no parameterized SQL can be built
            // until this line has run.
            this.parameterFormat = this.provider.yC();
            tableNameColumn = this.provider.l().W(tableNameColumn);
            lastModColumn = this.provider.l().W(lastModColumn);
            lastRunColumn = this.provider.l().W(lastRunColumn);
            statusColumn = this.provider.l().W(statusColumn);
            this.infoColumn = this.provider.l().W(this.infoColumn);

            return this.connected;
        }

        private bool TableExists(ITableNameRef adap)
        {
            if (this.connection == null || this.provider == null)
            {
                return false;
            }

            string fullTableName = session.g(adap);

            // WHERE 0=1 returns no rows but still fails if the table cannot be resolved. Any
            // exception, not only one for a missing table, is reported as false.
            string test_query = "SELECT * FROM " + fullTableName + " WHERE 0=1";
            DbDataReader reader = null;
            bool ret;
            try
            {
                DbCommand cmd = this.connection.CreateCommand();
                cmd.CommandText = test_query;
                reader = cmd.ExecuteReader();
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            return ret;

        }


        /// <summary>
        /// Creates the status table under catalog arg0 and schema arg1 when TableExists reports it
        /// missing. Returns true if it existed or was created, and false only when there is no
        /// connection or provider.
        /// </summary>
        private bool EnsureStatusTable(string arg0, string arg1)
        {
            if (this.connection == null || this.provider == null)
            {
                return false;
            }

            ITableNameRef table = new ITableNameRef(arg0, arg1, "EVDEFEN_SYNC_STATUS");
            if (!this.TableExists(table))
            {
                // the table does not exist, create it
                string sql = "CREATE TABLE " + session.g(table) + " ({4} {0}, {5} {1}, {6} {1}, {7} {2}, {8} {3}, PRIMARY KEY ({4}))";
                // The placeholders follow the argument order of the TZ call. {4} to {8} are
                // TableName, LastModTime, LastRunTime, Status and Info, and {0} to {3} are the
                // four provider results. So TableName takes {0} and is the primary key, both time
                // columns take {1}, Status takes {2} and Info takes {3}.
                sql = StringUtil.TZ(sql, this.provider.DI(true, 250), this.provider.yA(), this.provider.DI(false, 1), this.provider.yu(), this.tableNameColumn, this.lastModColumn, this.lastRunColumn, this.statusColumn, this.infoColumn);
                // Execute either returns true or throws, so a failed creation surfaces as an
                // exception rather than false.
                return this.Execute(sql, new List2<CacheTableStore.QueryParameter>());
            }

            return true;
        }

        /// <summary>
        /// Binds data[k] as parameter p(k+1) in list order and ignores QueryParameter.name, so
        /// placeholders in the SQL must be numbered by list position.
        /// </summary>
        private bool Execute(string sql, List2<CacheTableStore.QueryParameter> data)
        {
            try
            {
                DbCommand stmt = this.connection.CreateCommand();
                stmt.CommandText = sql;
                for (int index = 0; index < data.Count; index++)
                {
                    DbParameter parameter = stmt.CreateParameter();
                    parameter.ParameterName = FormatParameter("p" + (index + 1));

                    if(data[index].value is ExcelDate)
                    {
                        // ExcelDate values are replaced inside the caller's list with their GH()
                        // result, so the list has changed after this call.
                        data[index].value = (data[index].value as ExcelDate).GH();
                    }

                    // null becomes DBNull.Value, which ADO.NET requires in order to send SQL NULL.
                    parameter.Value = data[index].value == null ? DBNull.Value : data[index].value;
                    CacheSession.v(provider, parameter);

                    stmt.Parameters.Add(parameter);
                }
                stmt.ExecuteNonQuery();

                return true;
            }
            catch (Exception e)
            {
                // Every failure is rethrown as a plain Exception whose message holds the SQL text
                // and the inner message.
                throw new System.Exception("Query: [" + sql + "] failed. Details: " + e.Message);
            }
        }

        /// <summary>
        /// Deletes the row whose TableName equals arg0.i() from the status table beside arg0. With
        /// a null arg0, the DELETE has no WHERE clause, so every row is removed from the status
        /// table with null catalog and schema. It uses the constructor's connection and does not
        /// create the status table.
        /// </summary>
        public bool DeleteRecord(ITableNameRef arg0)
        {
            // its the parameter
            ITableNameRef table = this.GetStatusTable(arg0);
            List2<CacheTableStore.QueryParameter> data = new List2<CacheTableStore.QueryParameter>();
            string sql = "DELETE FROM " + session.g(table) + (arg0 == null ? "" : (" WHERE " + this.tableNameColumn + " = " + this.FormatParameter("p1")));
            if (arg0 != null)
            {
                data.Add(new CacheTableStore.QueryParameter(this.tableNameColumn, arg0.i()));
            }

            bool ret = this.Execute(sql, data);

            return ret;
        }

        private void AppendValue(StringBuilderList u, List2<CacheTableStore.QueryParameter> v, string name, object value)
        {
            AppendParameter(u, v, name, value, false);
        }

        /// <summary>
        /// Adds name=placeholder to u and the value to v, and does nothing at all for a null value,
        /// so a null field is left out of an UPDATE. When constrait is true the comma is skipped,
        /// which the WHERE predicate needs right after " WHERE ".
        /// </summary>
        private void AppendParameter(StringBuilderList u, List2<CacheTableStore.QueryParameter> v, string name, object value, bool constrait)
        {
            if (value != null)
            {
                if (!constrait && u.O() > 0)
                {
                    u.Cn(",");
                }
                v.Add(new CacheTableStore.QueryParameter(name, value));
                // The number comes from v.g() after the Add. It must equal the parameter's 1-based
                // position in v, because Execute binds by position.
                u.Cn(name).Cn("=").Cn(FormatParameter("p" + v.g()));
            }
        }

        /// <summary>
        /// Writes tableStatus with an INSERT when FindRecord returns null, and otherwise with an
        /// UPDATE of only its non-null fields. Returns false without running SQL when Connect or
        /// EnsureStatusTable fails, or when update is false.
        /// </summary>
        public bool UpsertRecord(CacheTableStore.SyncRecord tableStatus)
        {
            if (!this.Connect() || !this.EnsureStatusTable(tableStatus.table.c(), tableStatus.table.h()))
            {
                return false;
            }

            // update is true when either time is set, or when StringUtil.Pl returns false for
            // status or info.
            bool update = ((tableStatus.lastModified != null) || (tableStatus.lastRun != null) ||
                                !StringUtil.Pl(tableStatus.status) || !StringUtil.Pl(tableStatus.info)) && tableStatus.table != null;
            List2<CacheTableStore.QueryParameter> data = new List2<CacheTableStore.QueryParameter>();
            // the table does not exist, insert it
            string sql = "";
            if (this.FindRecord(tableStatus.table) == null)
            {
                // The INSERT binds all five columns as p1 to p5 in column order; fields that are
                // null are sent as NULL by Execute.
                String values = this.FormatParameter("p1") + "," + this.FormatParameter("p2") + "," + this.FormatParameter("p3") + "," + this.FormatParameter("p4") + "," + this.FormatParameter("p5");
                String query = "INSERT INTO " + this.GetStatusTableName(tableStatus.table) + " (" + tableNameColumn + ", " + lastModColumn + ", " + lastRunColumn + ", " + statusColumn + ", " + this.infoColumn + ") VALUES (" + values + ")";
                data.Add(new CacheTableStore.QueryParameter(tableNameColumn, tableStatus.table.i()));
                data.Add(new CacheTableStore.QueryParameter(lastModColumn, tableStatus.lastModified));
                data.Add(new CacheTableStore.QueryParameter(lastRunColumn, tableStatus.lastRun));
                data.Add(new CacheTableStore.QueryParameter(statusColumn, tableStatus.status));
                data.Add(new CacheTableStore.QueryParameter(this.infoColumn, tableStatus.info));
                sql = query;
            }
            else
            {
                // Example: with both times null, status "ok" and info "", this builds SET
                // Status=p1,Info=p2 WHERE TableName=p3 (using the provider's placeholder and
                // column text), with three parameters in that order.
                StringBuilderList u = new StringBuilderList();
                this.AppendValue(u, data, this.lastModColumn, tableStatus.lastModified);
                this.AppendValue(u, data, this.lastRunColumn, tableStatus.lastRun);
                this.AppendValue(u, data, this.statusColumn, tableStatus.status);
                this.AppendValue(u, data, this.infoColumn, tableStatus.info);
                u.Cn(" WHERE ");
                this.AppendParameter(u, data, this.tableNameColumn, tableStatus.table.i(), true);
                // The UPDATE prefix is passed to u.j with index 0 only after the SET and WHERE
                // parts exist. AppendParameter adds a comma whenever u.O() is above zero, so
                // adding the prefix earlier would put a comma before the first SET item.
                u.j(0, "UPDATE " + this.GetStatusTableName(tableStatus.table) + " SET ");

                sql = u.ToString();
            }

            // When update is false, Execute is never called, so neither an INSERT of empty fields
            // nor an UPDATE with an empty SET list is sent.
            return update && this.Execute((sql), data);
        }

        private string GetStatusTableName(ITableNameRef ns)
        {
            string ret = session.g(this.GetStatusTable(ns));
            return ret;
        }

        /// <summary>
        /// Puts the status table in the catalog and schema of the given table, or in null ones for
        /// a null table. Each catalog and schema pair therefore has its own status table.
        /// </summary>
        private ITableNameRef GetStatusTable(ITableNameRef table)
        {
            string objectCatalog = (table == null) ? null : table.c();
            string objectSchema = (table == null) ? null : table.h();
            ITableNameRef ret = new ITableNameRef(objectCatalog, objectSchema, "EVDEFEN_SYNC_STATUS", "EVDEFEN_SYNC_STATUS");
            return ret;
        }

        /// <summary>
        /// Applies parameterFormat to the placeholder through StringUtil.TZ. The same text is used
        /// in the SQL and as DbParameter.ParameterName.
        /// </summary>
        public string FormatParameter(string placeholer)
        {
            string result = StringUtil.TZ(this.parameterFormat, placeholer);
            return result;
        }

        /// <summary>
        /// Returns the status row for the table, or null when no row matches or EnsureStatusTable
        /// returns false. Only the first row read is used.
        /// </summary>
        public CacheTableStore.SyncRecord FindRecord(ITableNameRef table)
        {
            if (!this.EnsureStatusTable(table.c(), table.h()))
            {
                // the cache info table EVDEFEN_SYNC_STATUS does not exist.
                return null;
            }

            SyncRecord ret;
            // This record is always replaced, either by ReadRecord's result or by null, so the
            // table assigned to it never reaches the caller.
            ret = new SyncRecord();
            ret.table = table;
            String sql = "SELECT * FROM " + this.GetStatusTableName(table) + " WHERE " + tableNameColumn + " =" + this.FormatParameter("p1");
            IDataReader resultSet = null;
            try
            {
                DbCommand command = this.connection.CreateCommand();
                command.CommandText = sql;
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = this.FormatParameter("p1");
                // A null table name is bound as DBNull. Under SQL comparison rules "= NULL"
                // matches no row, so null is returned.
                parameter.Value = table.i() == null ? (object)DBNull.Value : table.i();
                CacheSession.v(provider, parameter);
                command.Parameters.Add(parameter);
                resultSet = command.ExecuteReader();
                if (resultSet.Read())
                {
                    ret = this.ReadRecord((DbDataReader)resultSet, table.c(), table.h());
                }
                else
                {
                    ret = null;
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
            return ret;
        }

        /// <summary>
        /// Builds a SyncRecord from the current row, keeping the caller's catalog and schema and
        /// using the row's TableName as the table name. NULL or empty times come back from
        /// ReadColumn as DateTime.MinValue, so lastRun and lastModified are never null here.
        /// </summary>
        private CacheTableStore.SyncRecord ReadRecord(DbDataReader rs, string arg0, string arg2)
        {
            SyncRecord rowObject = new SyncRecord();
            // The plain column names are used here rather than the rewritten fields; ReadColumn
            // adjusts their case instead.
            String inf = (string)ReadColumn(rs, "Info", false);
            String status = (string)ReadColumn(rs, "Status", false);
            DateTime lastRunTime = (DateTime)ReadColumn(rs, "LastRunTime", true);
            DateTime lastModTime = (DateTime)ReadColumn(rs, "LastModTime", true);
            String tableName = (string)ReadColumn(rs, "TableName", false);
            
            rowObject.info = inf;
            rowObject.status = status;
            rowObject.lastRun = new ExcelDate(lastRunTime);
            rowObject.lastModified = new ExcelDate(lastModTime);
            rowObject.table = new ITableNameRef(arg0, arg2, tableName, tableName);

            return rowObject;
        }

        /// <summary>
        /// Closes the connection if there is one, and returns false only when Close throws.
        /// </summary>
        public bool Disconnect()
        {
            if (this.connection != null)
            {
                try
                {
                    this.connection.Close();
                }
                catch (Exception)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Upper-cases the name when provider.yG() is true and lower-cases it when provider.K() is
        /// true; if both are true, lower case wins because it is applied last.
        /// </summary>
        private Object ReadColumn(DbDataReader rs, String columnName, bool isDate)
        {
            Object data = null;

            if (this.provider.yG())
            {
                columnName = columnName.ToUpper();
            }

            if (this.provider.K())
            {
                columnName = columnName.ToLower();
            }


            // DBNull.ToString() returns an empty string, so a NULL is handled like an empty value.
            // It gives "" or, when isDate is true, DateTime.MinValue.
            if (rs[columnName] == null || rs[columnName].ToString().Equals(""))
            {
                data = "";
                if (isDate)
                {
                    data = DateTime.MinValue;
                }
            }
            else
            {
                data = rs[columnName];
            }

            return data;
        }

        // Parses a query and separates the parameterized query text to be replaced from the options required to build a cache.
        // Returns the new query with any encountered cache options replaced with the parameter text.
        public static string BuildQuery(ConnectionPropertySet queryToken, string modifiedQuery, string cacheOptions, string replaceWith)
        {
            StringBuilderList queryBuilder = new StringBuilderList(modifiedQuery != null ? modifiedQuery : "");
            ConnectionStringWriter returnOptions = new ConnectionStringWriter();
            // Walks every key of queryToken. When modifiedQuery is set, the result is
            // modifiedQuery followed by ?key=val&key=val. When it is null, the pairs go to a
            // ConnectionStringWriter, with values passed to StringUtil.b along with a pattern that
            // matches a leading or trailing single or double quote. Example: modifiedQuery "q",
            // keys a=1 and Cache=x, and cacheOptions "cache" give q?a=1&Cache=y (in iterator
            // order) for replaceWith "y", and q?a=1 for replaceWith "".
            IEnumeratorWrapper keysIterator = queryToken.Y();

            bool isFirst = true;
            while (keysIterator.CM())
            {
                string key = keysIterator.Cq().ToString();
                // Keys are compared case-insensitively, and cacheOptions must not be null because
                // ToLower is called on it for each key.
                string val = key.ToLower().Equals(cacheOptions.ToLower()) ? replaceWith : (String)queryToken.E(key);
                // Skips the replaced option when no replacement value is given.
                bool isCacheZeroOption = key.ToLower().Equals(cacheOptions.ToLower()) &&
                                                                    (replaceWith == null || replaceWith.Equals(""));
                if (!isCacheZeroOption)
                {
                    if (modifiedQuery != null)
                    {
                        queryBuilder.Cn(isFirst ? "?" : "&").Cn(key).Cn("=").Cn(val);
                        isFirst = false;
                    }
                    else
                    {
                        returnOptions.i(key, StringUtil.b(val, "^\"|\"$|^'|'$", ""));
                    }
                }
            }// end while

            string ret1 = modifiedQuery != null ? queryBuilder.ToString() : returnOptions.K();
            return ret1;
        }

        /// <summary>
        /// Rebuilds the given options string with the value of one option replaced.
        /// </summary>
        public static string SetUrlParameter(string origQuery, string cacheOptions, string replaceWith)
        {
            // ParseUrl always leaves cacheKey[0] null, so BuildQuery takes its
            // ConnectionStringWriter branch here. Only keys already present are walked, so when
            // the string has no Pooling key, Connect's call adds none.
            String[] cacheKey = new String[1];
            ConnectionPropertySet qt = ParseUrl(origQuery, cacheKey);
            string s = BuildQuery(qt, cacheKey[0], cacheOptions, replaceWith);
            return s;
        }

        /// <summary>
        /// Fills queryToken from ConnectionHelper2.Q and always writes null into cacheKey[0], so
        /// cacheKey needs at least one slot.
        /// </summary>
        public static ConnectionPropertySet ParseUrl(string origQuery, String[] cacheKey)
        {
            ConnectionPropertySet queryToken = new ConnectionPropertySet();
            String cacheName = null;
            queryToken = ConnectionHelper2.Q(origQuery);
            
            cacheKey[0] = cacheName;
            ConnectionPropertySet ret1 = queryToken;
            return ret1;
        }

        internal sealed class QueryParameter
        {
            public string name;
            public object value;

            public QueryParameter(string actionName, object value)
            {
                name = actionName;
                this.value = value;
            }
        }

        /// <summary>
        /// The parameterless constructor leaves table and both times null and sets status and info
        /// to "".
        /// </summary>
        public sealed class SyncRecord
        {
            public ITableNameRef table;
            public ExcelDate lastModified;
            public ExcelDate lastRun;
            public string status;
            public string info;

            /// <summary>
            /// Returns an empty instance
            /// </summary>
            public SyncRecord() : this(null, null, null, "", "")
            {
            }

            public SyncRecord(ITableNameRef table, ExcelDate lastModTime, ExcelDate lastRunTime, string status, string Info)
            {
                this.table = table;
                this.lastModified = lastModTime;
                this.lastRun = lastRunTime;
                this.status = status;
                this.info = Info;
            }
        }
    }
}
