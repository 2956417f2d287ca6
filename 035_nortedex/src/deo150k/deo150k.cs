/*
 * Runs SQL and schema queries against SQLite databases and exposes the results, parameters and
 * identifier quoting that the surrounding data layer uses. gRI and gRU wrap the inherited query,
 * update and operation calls: gRI guards each call with a reader/writer lock shared per key, while
 * gRU retries calls that fail with SQLite error code 5. Their table, view and column listings read
 * DbConnection.GetSchema rows and emit one context item per row. gRL is the result shape: gRN
 * wraps a single IDataReader and gRX chains several results. gRz builds connection strings and
 * adds post-insert bookkeeping, and gRq's static constructor registers gRz's factory and three
 * listing operations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace deo150k
{
    /// <summary>
    /// Runs each query, update and operation through the base class while holding a per-key
    /// ReaderWriterLock, so work on the same key can overlap for reads but updates are exclusive.
    /// It also answers the QueryTables, QueryViews and QueryColumns operations from GetSchema.
    /// </summary>
    internal class gRI : gRe
    {
        /// <summary>
        /// Shared by every instance and subclass: maps a key string to the ReaderWriterLock for
        /// that key. All reads and writes of it happen inside Monitor.Enter/Exit on the dictionary
        /// itself.
        /// </summary>
        static gsU connectionLocks = new gsU();

        public gRI(int mode) : base(mode)
        {
            bwe = "@";

            return;
        }

        /// <summary>
        /// Returns a fresh gRc for each call; gRU overrides this to return gRo, which opens a
        /// SQLiteConnection.
        /// </summary>
        protected internal override gRD vy()
        {
            gRD connection = (gRD)new gRc();
            return connection;
        }

        /// <summary>
        /// Looks up or creates the key's lock under the dictionary monitor, then runs the query
        /// through T while holding a reader lock, so several ib or xg calls with the same key can
        /// run at once but not alongside ij.
        /// </summary>
        public override gRL ib(gBB context, string query)
        {
            System.Threading.ReaderWriterLock connectionLock = null;

            bool isNew;

            string key;

            gRL result;

            gsU locks;

            // The dictionary monitor makes check-then-insert atomic; without it two threads could
            // each create their own lock for a new key and stop excluding each other.
            System.Threading.Monitor.Enter(locks = gRI.connectionLocks);

            try
            {
                // Key is the text of m(), then "_username=", then the text of D(); instances that
                // produce the same text share one lock.
                key = this.m() + "_username=" + this.D();

                isNew = !gRI.connectionLocks.ContainsKey(key);

                if (!isNew)
                {
                    connectionLock = (System.Threading.ReaderWriterLock)gRI.V(gRI.connectionLocks, key);
                }
                else
                {
                    connectionLock = new System.Threading.ReaderWriterLock();

                    gRI.D(gRI.connectionLocks, key, connectionLock);
                }

                // Wakes any threads blocked in Monitor.Wait on the dictionary before the monitor
                // is released.
                System.Threading.Monitor.PulseAll(gRI.connectionLocks);
            }
            finally
            {
                System.Threading.Monitor.Exit(locks);
            }

            // Waits at most 200 ms; on timeout ReaderWriterLock throws ApplicationException and
            // the query is not run. The acquire sits outside the try, so a failed acquire never
            // reaches the release in the finally.
            connectionLock.AcquireReaderLock(200);

            try
            {
                result = this.T(context, query);
            }
            finally
            {
                connectionLock.ReleaseReaderLock();
            }

            return result;
        }

        /// <summary>
        /// Unlocked path to the base query; gRU calls it directly, so gRU's calls skip the per-key
        /// lock.
        /// </summary>
        protected internal gRL T(gBB context, string query)
        {
            gRL result = base.ib(context, query);
            return (gRL)result;
        }

        /// <summary>
        /// Same key lookup as ib, but the update runs under the writer lock, which waits until no
        /// reader or writer holds that key's lock.
        /// </summary>
        public override int ij(gBB context, string query)
        {
            System.Threading.ReaderWriterLock connectionLock = null;

            bool isNew;

            string key;

            int affected;

            int result;

            gsU locks;

            System.Threading.Monitor.Enter(locks = gRI.connectionLocks);

            try
            {
                key = this.m() + "_username=" + this.D();

                isNew = !gRI.connectionLocks.ContainsKey(key);

                if (!isNew)
                {
                    connectionLock = (System.Threading.ReaderWriterLock)gRI.V(gRI.connectionLocks, key);
                }
                else
                {
                    connectionLock = new System.Threading.ReaderWriterLock();

                    gRI.D(gRI.connectionLocks, key, connectionLock);
                }

                System.Threading.Monitor.PulseAll(gRI.connectionLocks);
            }
            finally
            {
                System.Threading.Monitor.Exit(locks);
            }

            affected = -1;

            // Exclusive for this key: blocks new ib and xg readers until ReleaseWriterLock runs in
            // the finally, with the same 200 ms timeout.
            connectionLock.AcquireWriterLock(200);

            try
            {
                affected = this.n(context, query);
            }
            finally
            {
                connectionLock.ReleaseWriterLock();
            }

            result = affected;
            return result;
        }

        /// <summary>
        /// Unlocked path to the base update; gRU's retry loop calls it.
        /// </summary>
        protected internal int n(gBB context, string query)
        {
            int affected = base.ij(context, query);
            return affected;
        }

        /// <summary>
        /// Runs a named operation under the key's reader lock, the same way ib runs queries.
        /// </summary>
        public override void xg(gBB context, string operation, object[] arguments)
        {
            System.Threading.ReaderWriterLock connectionLock = null;

            bool isNew;

            string key;

            gsU locks;

            System.Threading.Monitor.Enter(locks = gRI.connectionLocks);

            try
            {
                key = this.m() + "_username=" + this.D();

                isNew = !gRI.connectionLocks.ContainsKey(key);

                if (!isNew)
                {
                    connectionLock = (System.Threading.ReaderWriterLock)gRI.V(gRI.connectionLocks, key);
                }
                else
                {
                    connectionLock = new System.Threading.ReaderWriterLock();

                    gRI.D(gRI.connectionLocks, key, connectionLock);
                }

                System.Threading.Monitor.PulseAll(gRI.connectionLocks);
            }
            finally
            {
                System.Threading.Monitor.Exit(locks);
            }

            connectionLock.AcquireReaderLock(200);

            try
            {
                this.r(context, operation, arguments);
            }
            finally
            {
                connectionLock.ReleaseReaderLock();
            }

            return;
        }

        /// <summary>
        /// Unlocked path to the base operation; gRU's retry loop calls it.
        /// </summary>
        protected internal void r(gBB context, string operation, object[] arguments)
        {
            base.xg(context, operation, arguments);
            return;
        }

        /// <summary>
        /// Plain indexer read and write on any IDictionary, used on connectionLocks while the
        /// monitor is held.
        /// </summary>
        public static object V(IDictionary dictionary, object key)
        {
            object value = dictionary[key];
            return value;
        }

        public static void D(IDictionary dictionary, object key, object value)
        {
            dictionary[key] = value;
            return;
        }

        /// <summary>
        /// This value is passed to context.yN().vA once for each row of the table, view and column
        /// listings.
        /// </summary>
        public override string vL()
        {
            string name = "sqlite";
            return name;
        }

        public override string vA()
        {
            string name = "sqliteblob";
            return name;
        }

        /// <summary>
        /// vi and vd both return 1 here, and gRU inherits both.
        /// </summary>
        public override int vi()
        {
            int value = 1;
            return value;
        }

        public override int vd()
        {
            int value = 1;
            return value;
        }

        /// <summary>
        /// Dispatches by exact, case-sensitive match on the operation name; any other name does
        /// nothing. arguments must hold five items: catalog, schema, table, then a string[] of
        /// table types for tables and views or a column string for columns, and finally the item
        /// name.
        /// </summary>
        protected internal override void u(gBB context, string operation, gRD connection, object[] arguments)
        {
            bool skip = !operation.Equals("QueryTables");

            if (!skip)
            {
                this.N(context, connection, (string)arguments[0], (string)arguments[1], (string)arguments[2], (string[])arguments[3], (string)arguments[4]);
            }

            // This second check runs even after QueryTables matched. It fails in that case, so the
            // else branch then tests for QueryColumns, which also fails.
            skip = !operation.Equals("QueryViews");

            if (!skip)
            {
                this.x(context, connection, (string)arguments[0], (string)arguments[1], (string)arguments[2], (string[])arguments[3], (string)arguments[4]);
            }
            else
            {
                skip = !operation.Equals("QueryColumns");

                if (!skip)
                {
                    this.L(context, connection, (string)arguments[0], (string)arguments[1], (string)arguments[2], (string)arguments[3], (string)arguments[4]);
                }
            }

            return;
        }

        /// <summary>
        /// Lists tables. It unwraps connection.vx() to a DbConnection, reads GetSchema("tables")
        /// and emits one item per row. It does nothing when the connection or the unwrapped object
        /// is null. catalog, schema, table and tableTypes are not used.
        /// </summary>
        protected virtual void N(gBB context, gRD connection, string catalog, string schema, string table, string[] tableTypes, string itemName)
        {
            bool skip;

            DbConnection dbConnection;

            System.Data.DataTable schemaTable;

            System.Data.DataRow row;

            string name;

            skip = connection == null;

            if (!skip)
            {
                dbConnection = connection.vx() as DbConnection;

                skip = dbConnection == null;

                if (!skip)
                {
                    // GetSchema needs the connection to be open and returns one row per table.
                    schemaTable = dbConnection.GetSchema("tables");

                    int index = 0;

                    IEnumerator rows = schemaTable.Rows.GetEnumerator();

                    try
                    {
                        while (rows.MoveNext())
                        {
                            row = (System.Data.DataRow)rows.Current;

                            // Takes the table name from column 1 of the schema row; gRU's override
                            // reads column 2 instead.
                            name = row[1].ToString();

                            context.yN().vA(this.vL());

                            context.Ai("name", name);

                            // Items are numbered from zero in row order. For example, itemName
                            // "table" with two rows produces "table #0" and "table #1".
                            context.Ad(itemName + " #" + index.ToString(), (object)null);

                            index = index + 1;
                        }
                    }
                    finally
                    {
                        // DataRowCollection's enumerator may not be IDisposable, so it is disposed
                        // only when the cast succeeds.
                        IDisposable disposable = rows as IDisposable;

                        skip = disposable == null;

                        if (!skip)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Lists views exactly as N lists tables, but reads GetSchema("views") and takes the name
        /// from column 1.
        /// </summary>
        protected virtual void x(gBB context, gRD connection, string catalog, string schema, string table, string[] tableTypes, string itemName)
        {
            bool skip;

            DbConnection dbConnection;

            DataTable schemaTable;

            IEnumerator rows;

            DataRow row;

            string name;

            skip = connection == null;

            if (!skip)
            {
                dbConnection = connection.vx() as DbConnection;

                skip = dbConnection == null;

                if (!skip)
                {
                    schemaTable = dbConnection.GetSchema("views");

                    int index = 0;

                    rows = schemaTable.Rows.GetEnumerator();

                    try
                    {
                        while (rows.MoveNext())
                        {
                            row = (DataRow)rows.Current;

                            name = row[1].ToString();

                            context.yN().vA(this.vL());

                            context.Ai("name", name);

                            context.Ad(itemName + " #" + index.ToString(), (object)null);

                            index++;
                        }
                    }
                    finally
                    {
                        IDisposable disposable = rows as IDisposable;

                        skip = disposable == null;

                        if (!skip)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Lists the columns of one table. It restricts GetSchema("columns") by the table name,
        /// passed through vz, and emits columnname, datatype, pk and iskey attributes for each row.
        /// The column argument is not used.
        /// </summary>
        protected virtual void L(gBB context, gRD connection, string catalog, string schema, string table, string column, string itemName)
        {
            bool skip;

            DbConnection dbConnection;

            DataTable schemaTable;

            int index;

            IEnumerator rows;

            DataRow row;

            string columnName;

            string dataType;

            string primaryKey;

            skip = connection == null;

            if (!skip)
            {
                dbConnection = connection.vx() as DbConnection;

                skip = dbConnection == null;

                if (!skip)
                {
                    // A one-element restriction array filters on the first restriction position
                    // only.
                    schemaTable = dbConnection.GetSchema("columns", new string[1]
                    {
                        this.vz(table)
                    });

                    index = 0;

                    rows = schemaTable.Rows.GetEnumerator();

                    try
                    {
                        while (rows.MoveNext())
                        {
                            row = (DataRow)rows.Current;

                            context.yN().vA(this.vL());

                            columnName = row[1].ToString();

                            dataType = row[2].ToString();

                            // The primary-key value is read from the last column of the row,
                            // whatever its position.
                            primaryKey = row[row.ItemArray.Length - 1].ToString();

                            context.Ai("columnname", columnName);

                            context.Ai("datatype", dataType);

                            context.Ai("pk", primaryKey);

                            // iskey is "true" only when the pk text is exactly "1". For example,
                            // "0", "" and "True" all give "false".
                            context.Ai("iskey", "1".Equals(primaryKey) ? "true" : "false");

                            context.Ad(itemName + " #" + index.ToString(), (object)null);

                            index = index + 1;
                        }
                    }
                    finally
                    {
                        IDisposable disposable = rows as IDisposable;

                        skip = disposable == null;

                        if (!skip)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Wraps a table name in brackets unless gos.ha(table) is true or the name already begins
        /// with '[' and ends with ']'. For example, orders becomes [orders], and [orders] is
        /// returned unchanged.
        /// </summary>
        protected virtual string vz(string table)
        {
            string quoted;

            // Both ends must be bracketed to skip wrapping, so "[orders" becomes "[[orders]".
            bool needsQuotes = !gos.ha(table) && (!table.StartsWith("[") || !table.EndsWith("]"));

            if (!needsQuotes)
            {
                quoted = table;
            }
            else
            {
                quoted = "[" + table + "]";
            }

            return quoted;
        }
    }

    /// <summary>
    /// Connection used by gRU: opens a System.Data.SQLite connection and builds SQLite command
    /// parameters through gRA.
    /// </summary>
    internal sealed class gRo : gRc
    {
        /// <summary>
        /// Builds the command builder around this connection.
        /// </summary>
        public override gRs vN()
        {
            gRD connection = (gRD)this;
            gRA commandBuilder = new gRA(connection);
            return (gRs)commandBuilder;
        }

        /// <summary>
        /// Replaces C with a new SQLiteConnection. ParseViaFramework makes the library parse the
        /// connection string with the framework's connection-string rules rather than its own
        /// parser.
        /// </summary>
        public override void yR()
        {
            C = (DbConnection)new SQLiteConnection();

            ((SQLiteConnection)C).ParseViaFramework = true;

            // The connection string must be assigned before Open; X() supplies it.
            C.ConnectionString = this.X();

            C.Open();

            // Called only after Open succeeds, so a failed open never reaches vR(1).
            this.vR(1);

            return;
        }
    }

    /// <summary>
    /// Command builder whose only override makes every parameter a SQLiteParameter with the given
    /// name and DbType.
    /// </summary>
    internal sealed class gRA : gRM
    {
        public gRA(gRD connection) : base(connection) { return; }

        protected override DbParameter iv(string name, DbType type)
        {
            DbParameter parameter = (DbParameter)new SQLiteParameter(name, type);
            return parameter;
        }
    }

    /// <summary>
    /// SQLite variant that retries instead of locking. Its ib, ij and xg call T, n and r directly,
    /// so gRI's per-key locks are not taken. Its table, view and column listings read different
    /// schema columns from gRI's.
    /// </summary>
    internal sealed class gRU : gRI
    {
        public gRU(int mode) : base(mode) { return; }

        protected internal override gRD vy()
        {
            gRD connection = (gRD)new gRo();
            return connection;
        }

        /// <summary>
        /// Starts the retry chain at attempt 0.
        /// </summary>
        public override gRL ib(gBB context, string query)
        {
            gRL result = (gRL)this.h(context, query, 0);
            return result;
        }

        /// <summary>
        /// Runs the query. When a SQLiteException has ErrorCode 5 and attempt is below 3, it sleeps
        /// 200 ms and calls itself with attempt + 1; any other exception, or a fourth failure, is
        /// rethrown.
        /// </summary>
        public gRL h(gBB context, string query, int attempt)
        {
            try
            {
                gRL result = (gRL)this.T(context, query);
                return result;
            }
            catch (SQLiteException ex)
            {
                bool retry;

                // Trace: attempt 0 fails with 5, sleep, attempt 1, sleep, attempt 2, sleep,
                // attempt 3 fails and is rethrown. That is at most four runs and about 600 ms of
                // sleeping.
                retry = ex.ErrorCode == 5 && attempt < 3;

                if (!retry)
                {
                    throw ex;
                }

                // Sleep blocks the calling thread; the retry depth is bounded by the attempt
                // limit, so the recursion cannot grow without end.
                Thread.Sleep(200);
                gRL result = (gRL)this.h(context, query, ++attempt);
                return result;
            }
        }

        public override int ij(gBB context, string query)
        {
            int affected = this.D(context, query, 0);
            return affected;
        }

        /// <summary>
        /// Same retry rule as h, applied to the unlocked update n: up to four runs for error code
        /// 5, and every other failure is rethrown at once.
        /// </summary>
        public int D(gBB context, string query, int attempt)
        {
            try
            {
                int affected;

                affected = this.n(context, query);

                return affected;
            }
            catch (SQLiteException ex)
            {
                // Equivalent to h's retry test written negatively: rethrow unless the code is 5
                // and fewer than three retries have been made.
                if (ex.ErrorCode != 5 || attempt >= 3)
                {
                    throw ex;
                }

                Thread.Sleep(200);

                int affected;

                affected = this.D(context, query, ++attempt);

                return affected;
            }
        }

        public override void xg(gBB context, string operation, object[] arguments)
        {
            this.P(context, operation, arguments, 0);

            return;
        }

        /// <summary>
        /// Same retry rule for named operations through r; it returns nothing, so a later
        /// successful attempt simply ends the chain.
        /// </summary>
        public void P(gBB context, string operation, object[] arguments, int attempt)
        {
            try
            {
                this.r(context, operation, arguments);
            }
            catch (SQLiteException ex)
            {
                if (ex.ErrorCode != 5 || attempt >= 3)
                {
                    throw ex;
                }

                Thread.Sleep(200);

                this.P(context, operation, arguments, ++attempt);
            }

            return;
        }

        /// <summary>
        /// Table listing for this connection type; it differs from gRI.N only in taking the name
        /// from column 2 of each schema row.
        /// </summary>
        protected override void N(gBB context, gRD connection, string catalog, string schema, string table, string[] tableTypes, string itemName)
        {
            bool skip;

            DbConnection dbConnection;

            DataTable schemaTable;

            DataRow row;

            string name;

            skip = connection == null;

            if (!skip)
            {
                dbConnection = connection.vx() as DbConnection;

                skip = dbConnection == null;

                if (!skip)
                {
                    int index = 0;

                    schemaTable = dbConnection.GetSchema("tables");

                    IEnumerator rows = schemaTable.Rows.GetEnumerator();

                    try
                    {
                        while (rows.MoveNext())
                        {
                            row = (System.Data.DataRow)rows.Current;

                            // Column 2 here against column 1 in gRI.N; changing either changes
                            // which schema field ends up as the item's name.
                            name = row[2].ToString();

                            context.yN().vA(this.vL());

                            context.Ai("name", name);

                            context.Ad(itemName + " #" + index.ToString(), (object)null);

                            index = index + 1;
                        }
                    }
                    finally
                    {
                        IDisposable disposable = rows as IDisposable;

                        skip = disposable == null;

                        if (!skip)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// View listing that, like N above, takes the name from column 2 of each row of
        /// GetSchema("views").
        /// </summary>
        protected override void x(gBB context, gRD connection, string catalog, string schema, string table, string[] tableTypes, string itemName)
        {
            bool skip;

            DbConnection dbConnection;

            DataTable schemaTable;

            IEnumerator rows;

            DataRow row;

            string name;

            skip = connection == null;

            if (!skip)
            {
                dbConnection = connection.vx() as DbConnection;

                skip = dbConnection == null;

                if (!skip)
                {
                    schemaTable = dbConnection.GetSchema("views");

                    int index = 0;

                    rows = schemaTable.Rows.GetEnumerator();

                    try
                    {
                        while (rows.MoveNext())
                        {
                            row = (DataRow)rows.Current;

                            name = row[2].ToString();

                            context.yN().vA(this.vL());

                            context.Ai("name", name);

                            context.Ad(itemName + " #" + index.ToString(), (object)null);

                            index++;
                        }
                    }
                    finally
                    {
                        IDisposable disposable = rows as IDisposable;

                        skip = disposable == null;

                        if (!skip)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Column listing for this connection type. It restricts on the third of four restriction
        /// positions and reads the column name, type and key from fixed positions in each row.
        /// </summary>
        protected override void L(gBB context, gRD connection, string catalog, string schema, string table, string column, string itemName)
        {
            bool skip;

            DbConnection dbConnection;

            DataTable schemaTable;

            int index;

            IEnumerator rows;

            DataRow row;

            string columnName;

            string dataType;

            string primaryKey;

            skip = connection == null;

            if (!skip)
            {
                dbConnection = connection.vx() as DbConnection;

                skip = dbConnection == null;

                if (!skip)
                {
                    // Catalog, schema and column restrictions are null, so they do not filter;
                    // only the table name, left unquoted by this class's vz, filters the result.
                    schemaTable = dbConnection.GetSchema("columns", new string[4]
                    {
                        null,
                        null,
                        this.vz(table),
                        null
                    });

                    index = 0;

                    rows = schemaTable.Rows.GetEnumerator();

                    try
                    {
                        while (rows.MoveNext())
                        {
                            row = (System.Data.DataRow)rows.Current;

                            context.yN().vA(this.vL());

                            // Fixed positions: column name at 3, data type at 11, and the key flag
                            // fourth from the end. Any change to the schema layout shifts these.
                            columnName = row[3].ToString();

                            dataType = row[11].ToString();

                            primaryKey = row[row.ItemArray.Length - 4].ToString();

                            context.Ai("columnname", columnName);

                            context.Ai("datatype", dataType);

                            context.Ai("pk", primaryKey);

                            // Unlike gRI.L, iskey receives the raw pk text rather than "true" or
                            // "false".
                            context.Ai("iskey", primaryKey);

                            context.Ad(itemName + " #" + index.ToString(), (object)null);

                            index = index + 1;
                        }
                    }
                    finally
                    {
                        IDisposable disposable = rows as IDisposable;

                        skip = disposable == null;

                        if (!skip)
                        {
                            disposable.Dispose();
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Returns the table name unchanged, so the column restriction uses the name exactly as
        /// given.
        /// </summary>
        protected override string vz(string table)
        {
            string quoted = table;

            return quoted;
        }
    }

    /// <summary>
    /// Operation that describes and runs a record update against a SQLite file. It picks gRU or gRI
    /// to do the database work.
    /// </summary>
    internal class gRP : gNR, LY
    {
        /// <summary>
        /// Joins eight pieces in order: fixed XML, the pieces from F, O, K and three U calls, and
        /// the closing tag. The inputs and outputs it lists come from these literals and helper
        /// results.
        /// </summary>
        public string Ao()
        {
            string info;

            string[] parts = new string[8]
            {
                "<rsb:info desc='Updates the specified record in a table or view.'><input name=database source='sqlite_datafile' desc='The path to the Sqlite database file.' required='TRUE'/>",
                this.F("sqlite", "", false, false),
                "<input name=table desc='Table (or view) to delete the record from.' required=true/><input name=new:* desc='The record attributes that will be used for the update.' required=true/><input name='timeout' desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout. This attribute defaults to 60.' required='false' default='60' /><input name=map:* desc='Optional column mappings. You must use this attribute if column names in the table are different from the ones that you provided.' default=''/><input name=rec:* desc='The record attributes that will be used for searching.' default=''/>",
                this.O("String,Integer,Double,Blob", "String"),
                this.K("sqlite", "SqliteOps", ""),
                this.U("sqlite", "affectedrows", "The number of rows updated."),
                this.U("sqlite", "table", "The table affected by the update."),
                "</rsb:info>"
            };

            info = string.Concat(parts);

            return info;
        }

        /// <summary>
        /// Configures a new database object from values read off the context, then calls V to do
        /// the update with the same context.
        /// </summary>
        public void io(gBB context)
        {
            string name = this.r(context);

            gRe database;

            // G() picks the retrying gRU when true, otherwise the locking gRI; both are built with
            // mode 4.
            database = (gRe)((!this.G()) ? new gRI(4) : new gRU(4));

            // The calls after this one depend on the setup done by k.
            database.k(((gNN)this).r(context), name, this.h(context), this.p(context));

            database.n(this.rS(context));

            database.m(this.rh(context));

            database.S(this.rW(context), this.n(4, context));

            database.V(context, this.e(context), this.rr(context), this.D(0, context));

            return;
        }
    }

    /// <summary>
    /// Holds no members.
    /// </summary>
    internal class gRV
    {
    }

    /// <summary>
    /// Base result. R and f hold output names and values at matching indexes, and subclasses supply
    /// the row and column access.
    /// </summary>
    internal abstract class gRL
    {
        /// <summary>
        /// Output names; entry i of R pairs with entry i of f.
        /// </summary>
        protected gsc R = new gsc();

        protected gsc f = new gsc();

        /// <summary>
        /// Closed flag for the base class; vf sets it and vw reports it.
        /// </summary>
        protected internal bool C = false;

        /// <summary>
        /// Becomes true once a() has recorded any output and is never reset here; J() reports it.
        /// </summary>
        protected bool bww = false;

        private string message = null;

        public abstract bool vv();

        public abstract int vb();

        public abstract string bN(int p0);

        public abstract object bx(int p0);

        public abstract string bL(int p0);

        public abstract string bA(int p0);

        /// <summary>
        /// The base has no further result set, so it always reports false; gRX overrides this to
        /// move between results.
        /// </summary>
        public virtual bool vj()
        {
            bool hasNext = false;
            return hasNext;
        }

        public virtual bool vw()
        {
            bool closed = this.C;
            return closed;
        }

        public virtual void vf()
        {
            this.C = true;

            return;
        }

        public bool J()
        {
            bool hasOutputs = this.bww;
            return hasOutputs;
        }

        public virtual void S(string value)
        {
            this.message = value;

            return;
        }

        public virtual string vt()
        {
            string value = this.message;
            return value;
        }

        /// <summary>
        /// Number of recorded outputs; T(i) and D(i) read the name and value at index i.
        /// </summary>
        public int B()
        {
            int count = this.R.X();
            return count;
        }

        public string T(int index)
        {
            string name = (string)this.R.n(index);
            return name;
        }

        public object D(int index)
        {
            object value = this.f.n(index);
            return value;
        }

        /// <summary>
        /// Appends the name and the value together, so R and f keep the same length.
        /// </summary>
        public void a(string name, object value)
        {
            this.R.Add((object)name);

            this.f.Add(value);

            this.bww = true;

            return;
        }
    }

    /// <summary>
    /// Chains several results and forwards row and column calls to the one at position. vj moves to
    /// the next result.
    /// </summary>
    internal sealed class gRX : gRL
    {
        /// <summary>
        /// Created on the first O call; it stays null until then, and D() reports that state.
        /// </summary>
        private gsc results = null;

        /// <summary>
        /// Index of the current result, starting at the first.
        /// </summary>
        private int position = 0;

        /// <summary>
        /// Appends a result, creating the list if needed; null results are skipped, so the list
        /// never holds nulls.
        /// </summary>
        public void O(gRL result)
        {
            bool missing = this.results == null;

            if (missing)
            {
                this.results = new gsc();
            }

            missing = result == null;

            if (!missing)
            {
                this.results.Add((object)result);
            }

            return;
        }

        /// <summary>
        /// Row and column calls go to the current result; when position is out of range they return
        /// false, 0 or null.
        /// </summary>
        public override bool vv()
        {
            gRL current = this.GetCurrent();

            bool hasRow = current != null && current.vv();

            return hasRow;
        }

        public override int vb()
        {
            gRL current = this.GetCurrent();

            int count = 0;

            if (current != null)
            {
                count = current.vb();
            }

            return count;
        }

        public override string bN(int index)
        {
            gRL current = this.GetCurrent();

            string name = null;

            if (current != null)
            {
                name = current.bN(index);
            }

            return name;
        }

        public override object bx(int index)
        {
            gRL current = this.GetCurrent();

            object value = null;

            if (current != null)
            {
                value = current.bx(index);
            }

            return value;
        }

        public override string bL(int index)
        {
            gRL current = this.GetCurrent();

            string value = null;

            if (current != null)
            {
                value = current.bL(index);
            }

            return value;
        }

        public override string bA(int index)
        {
            gRL current = this.GetCurrent();

            string typeName = null;

            if (current != null)
            {
                typeName = current.bA(index);
            }

            return typeName;
        }

        public override string vt()
        {
            gRL current = this.GetCurrent();

            string value = null;

            if (current != null)
            {
                value = current.vt();
            }

            return value;
        }

        /// <summary>
        /// Reports the closed state of the first non-null result only, or true when there are no
        /// results.
        /// </summary>
        public override bool vw()
        {
            int index;

            gRL result;

            bool empty = this.results == null;

            if (!empty)
            {
                index = 0;

                while (index < this.results.X())
                {
                    result = (gRL)this.results.n(index);

                    if (result != null)
                    {
                        return result.vw();
                    }

                    index++;
                }
            }

            return true;
        }

        /// <summary>
        /// Closes every non-null result in order.
        /// </summary>
        public override void vf()
        {
            int index;

            gRL result;

            bool empty = this.results == null;

            if (!empty)
            {
                index = 0;

                while (true)
                {
                    // The loop keeps going while index is below the count; empty here actually
                    // holds "still in range".
                    empty = index < this.results.X();

                    if (!empty)
                    {
                        break;
                    }

                    result = (gRL)this.results.n(index);

                    empty = result == null;

                    if (!empty)
                    {
                        result.vf();
                    }

                    index++;
                }
            }

            return;
        }

        /// <summary>
        /// Moves to the next result when one exists. For example, with three results position goes
        /// 0→1 (true), 1→2 (true), then stays at 2 (false).
        /// </summary>
        public override bool vj()
        {
            bool hasNext;

            bool atEnd = this.position + 1 >= this.results.X();

            if (!atEnd)
            {
                this.position++;

                hasNext = true;
            }
            else
            {
                hasNext = false;
            }

            return hasNext;
        }

        /// <summary>
        /// True only when no O call has been made yet.
        /// </summary>
        public bool D()
        {
            bool empty = this.results == null;
            return empty;
        }

        /// <summary>
        /// Returns the result at position, or null when position is negative or at or past the
        /// count.
        /// </summary>
        private gRL GetCurrent()
        {
            gRL current;

            bool outOfRange = this.position <= -1 || !(this.position < this.results.X());

            if (!outOfRange)
            {
                current = (gRL)this.results.n(this.position);
            }
            else
            {
                current = null;
            }

            return current;
        }
    }

    /// <summary>
    /// Result backed by a single IDataReader; once vf runs, every call returns the empty default.
    /// </summary>
    internal sealed class gRN : gRL
    {
        private IDataReader reader = null;

        public gRN(IDataReader dataReader)
        {
            this.reader = dataReader;

            return;
        }

        /// <summary>
        /// Each call advances the reader by one row, so callers must call it before reading the
        /// first row.
        /// </summary>
        public override bool vv()
        {
            bool hasRow;

            bool missing = this.reader == null;

            if (missing)
            {
                hasRow = false;
            }
            else
            {
                hasRow = this.reader.Read();
            }

            return hasRow;
        }

        public override bool vw()
        {
            bool closed;

            bool missing = this.reader == null;

            if (missing)
            {
                closed = true;
            }
            else
            {
                closed = this.reader.IsClosed;
            }

            return closed;
        }

        /// <summary>
        /// Closes the reader and drops it, so later calls behave as if there were never a reader.
        /// </summary>
        public override void vf()
        {
            bool missing = this.reader == null;

            if (!missing)
            {
                this.reader.Close();
            }

            this.reader = null;

            return;
        }

        public override int vb()
        {
            int count;

            bool missing = this.reader == null;

            if (missing)
            {
                count = 0;
            }
            else
            {
                count = this.reader.FieldCount;
            }

            return count;
        }

        public override string bN(int index)
        {
            string name;

            bool missing = this.reader == null;

            if (missing)
            {
                name = null;
            }
            else
            {
                name = this.reader.GetName(index);
            }

            return name;
        }

        /// <summary>
        /// Values whose declared type is CLOB come back as UTF-8 bytes of their string value, and
        /// as null if the value is not a string (for example DBNull). Every other type is returned
        /// from GetValue as is.
        /// </summary>
        public override object bx(int index)
        {
            string typeName;

            string text;

            object value;

            bool check = this.reader == null;

            if (check)
            {
                value = null;
            }
            else
            {
                typeName = this.reader.GetDataTypeName(index);

                check = !typeName.Equals("CLOB");

                if (!check)
                {
                    text = this.reader.GetValue(index) as string;

                    check = text == null;

                    if (!check)
                    {
                        value = Encoding.UTF8.GetBytes(text);
                    }
                    else
                    {
                        value = null;
                    }
                }
                else
                {
                    value = this.reader.GetValue(index);
                }
            }

            return value;
        }

        /// <summary>
        /// A database NULL comes back as an empty string rather than null, so callers cannot tell
        /// NULL from ''.
        /// </summary>
        public override string bL(int index)
        {
            string value;

            bool check = this.reader == null;

            if (check)
            {
                value = null;
            }
            else
            {
                check = !this.reader.IsDBNull(index);

                if (!check)
                {
                    value = string.Empty;
                }
                else
                {
                    value = this.reader.GetString(index);
                }
            }

            return value;
        }

        public override string bA(int index)
        {
            string typeName;

            bool missing = this.reader == null;

            if (missing)
            {
                typeName = null;
            }
            else
            {
                typeName = this.reader.GetDataTypeName(index);
            }

            return typeName;
        }
    }

    /// <summary>
    /// One named parameter with its type, value, direction and size. The accessors below convert
    /// the value to string, int, double or byte array and report failures as goB.
    /// </summary>
    internal class gRR
    {
        private int type;

        private string name;

        private object value;

        private int direction;

        private int size;

        public gRR(int type, string name, object value, int direction, int size)
        {
            this.type = type;

            this.name = name;

            this.value = value;

            this.direction = direction;

            this.size = size;

            return;
        }

        public int K()
        {
            int result = this.type;
            return result;
        }

        public string n()
        {
            string result = this.name;
            return result;
        }

        public object h()
        {
            object result = this.value;
            return result;
        }

        public int V()
        {
            int result = this.size;
            return result;
        }

        public int l()
        {
            int result = this.direction;
            return result;
        }

        /// <summary>
        /// Only a string value passes; any other type makes the cast fail, which is reported as goB
        /// naming the parameter.
        /// </summary>
        public string X()
        {
            string text;

            string result;

            bool missing = this.value == null;

            if (missing)
            {
                result = null;
            }
            else
            {
                try
                {
                    text = (string)this.value;

                    result = text;
                }
                catch (Exception)
                {
                    throw new goB("The value of parameter \'" + this.name + "\' is not a valid string value.");
                }
            }

            return result;
        }

        /// <summary>
        /// An int is returned as is, "" gives null, and a string is parsed with int.Parse. Any
        /// other type, such as a long, fails the string cast and ends in goB.
        /// </summary>
        public object B()
        {
            object result;

            bool check = this.value == null;

            if (check)
            {
                result = null;
            }
            else
            {
                check = this.value is int;

                if (check)
                {
                    result = (int)this.value;
                }
                else
                {
                    // The empty string is handled before parsing, so it yields null rather than a
                    // parse failure.
                    check = !"".Equals(this.value);

                    if (!check)
                    {
                        result = null;
                    }
                    else
                    {
                        try
                        {
                            result = int.Parse((string)this.h());
                        }
                        catch (Exception)
                        {
                            throw new goB("The value of parameter \'" + this.name + "\' is not a valid integer value.");
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Same rules as B for double: a double passes, "" gives null, a string is parsed with
        /// double.Parse under the current culture, and anything else ends in goB.
        /// </summary>
        public object I()
        {
            object result;

            bool check = this.value == null;

            if (check)
            {
                result = null;
            }
            else
            {
                check = this.value is double;

                if (check)
                {
                    result = (double)this.value;
                }
                else
                {
                    check = !"".Equals(this.value);

                    if (!check)
                    {
                        result = null;
                    }
                    else
                    {
                        try
                        {
                            result = double.Parse((string)this.h());
                        }
                        catch (Exception)
                        {
                            throw new goB("The value of parameter \'" + this.name + "\' is not a valid double value.");
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Only a byte array is accepted; null gives null, and any other type throws goB even when
        /// it is a string.
        /// </summary>
        public byte[] m()
        {
            byte[] result;

            bool check = this.value == null;

            if (check)
            {
                result = null;
            }
            else
            {
                check = this.value is byte[];

                if (check)
                {
                    result = (byte[])this.value;
                }
                else
                {
                    throw new goB("The value of parameter \'" + this.name + "\' is not a valid binaray data.");
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Quotes identifiers with a configurable bracket pair. F forces quoting in a(), and n or a
    /// separator character forces quoting in both a() and J().
    /// </summary>
    internal class gRY
    {
        /// <summary>
        /// When true, a() quotes every identifier.
        /// </summary>
        protected internal bool F = true;

        /// <summary>
        /// When true, S reports every non-empty identifier as needing quotes; it is set through I.
        /// </summary>
        protected internal bool n = false;

        /// <summary>
        /// Opening and closing quote characters; index 0 goes before the name and index 1 after it.
        /// </summary>
        protected internal char[] A = new char[2]
        {
            '[',
            ']'
        };

        /// <summary>
        /// Characters whose presence forces quoting; by default only a space.
        /// </summary>
        protected internal string G = " ";

        public void I(bool value)
        {
            this.n = value;

            return;
        }

        /// <summary>
        /// S runs first, so a null or empty name throws even when F is set. With the defaults,
        /// "name" becomes "[name]".
        /// </summary>
        public virtual string a(string identifier)
        {
            string text = identifier;

            string result;

            bool plain = !this.S(text) && !this.F;

            if (!plain)
            {
                text = this.T(text, this.A);
            }

            result = text;
            return result;
        }

        /// <summary>
        /// Quotes only when S says so. For example, "my col" becomes "[my col]" and "col" is
        /// unchanged unless n is set.
        /// </summary>
        public virtual string J(string identifier)
        {
            string text = identifier;

            string result;

            bool plain = !this.S(text);

            if (!plain)
            {
                text = this.A[0] + text + this.A[1];
            }

            result = text;
            return result;
        }

        /// <summary>
        /// Throws goB for a null or empty name, then returns true when n is set or when the name
        /// contains any character of G.
        /// </summary>
        protected internal virtual bool S(string identifier)
        {
            char[] separators;

            int index;

            bool hasName = identifier != null && identifier.Length != 0;

            if (!hasName)
            {
                throw new goB("identifier: Identifier name not specified in query.");
            }

            if (this.n)
            {
                return true;
            }

            separators = this.G.ToCharArray();

            index = 0;

            while (index < separators.Length)
            {
                if (identifier.IndexOf(separators[index]) != -1)
                {
                    return true;
                }

                index++;
            }

            return false;
        }

        /// <summary>
        /// Adds quotes[0] and quotes[1] around the name without escaping any quote already inside
        /// it.
        /// </summary>
        protected virtual string T(string identifier, char[] quotes)
        {
            string quoted = quotes[0] + identifier + quotes[1];
            return quoted;
        }

        /// <summary>
        /// Returns the identifier unchanged; subclasses may override it.
        /// </summary>
        public virtual string B(string identifier)
        {
            string result = identifier;
            return result;
        }
    }

    /// <summary>
    /// Listing operation registered in gRq; it has no descriptor and hands a new gNJ to the gBD
    /// context's Ay together with context.dz().
    /// </summary>
    internal class gRF : LY
    {
        public string Ao()
        {
            string info = null;
            return info;
        }

        public void io(gBB context)
        {
            ((gBD)context).Ay((LY)new gNJ(), context.dz());

            return;
        }
    }

    /// <summary>
    /// Registered for the table-listing name in gRq; it passes a new gNq to Ay the same way.
    /// </summary>
    internal class gRH : LY
    {
        public string Ao()
        {
            string info = null;
            return info;
        }

        public void io(gBB context)
        {
            ((gBD)context).Ay((LY)new gNq(), context.dz());

            return;
        }
    }

    /// <summary>
    /// Registered for the view-listing name in gRq; it passes a new gNz to Ay the same way.
    /// </summary>
    internal class gRJ : LY
    {
        public string Ao()
        {
            string info = null;
            return info;
        }

        public void io(gBB context)
        {
            ((gBD)context).Ay((LY)new gNz(), context.dz());

            return;
        }
    }

    /// <summary>
    /// Static settings. The static constructor loads B, registers gYT with JK and maps three
    /// operation names to their types in m.
    /// </summary>
    internal class gRq
    {
        public static bool r = true;

        public static bool U = true;

        public static string[] y = null;

        public static string[] D = null;

        public static gsP<string, Type> m = new gsP<string, Type>();

        public static gsP<string, Type> L = null;

        public static Nz B = new Nz();

        /// <summary>
        /// Runs once, before first use of any gRq static member, so these registrations exist only
        /// after gRq has been touched.
        /// </summary>
        static gRq()
        {
            gRq.B.a("QueryProcessor=System.Data.SQLite");

            gRq.B.a("AltQueryProcessor=System.Data.SQLite.SQLiteFactory,System.Data.SQLite;" + HP.d.J());

            gRq.B.a("IndividualInsert=False");

            // Registers the factory that produces gRz for each settings set.
            JK.a(new gYT());

            // The names are uppercase keys; a lookup whose case differs may not match, depending
            // on gsP.
            gRq.m.W("MELMETRO.SQLITEADOOPS.LISTTABLES", typeof(gRH));

            gRq.m.W("MELMETRO.SQLITEADOOPS.LISTCOLUMNS", typeof(gRF));

            gRq.m.W("MELMETRO.SQLITEADOOPS.LISTVIEWS", typeof(gRJ));
        }
    }

    /// <summary>
    /// System.Data.SQLite database object. It chooses the connection-string format by provider,
    /// marks key columns in result schemas, and records the newest row after each update.
    /// </summary>
    internal sealed class gRz : JB
    {
        public gRz(gsP<string, string> settings) : base("System.Data.SQLite", gRz.W(settings, true))
        {
            // Set after the base constructor has run, so anything the base constructor does comes
            // before this variable exists.
            SetPreloadBaseDirectory();

            bool primary = this.IsPrimaryProvider();

            if (!primary)
            {
                this.n().C(gRz.W(settings, false));
            }

            return;
        }

        /// <summary>
        /// System.Data.SQLite reads this variable when preloading its native library; pointing it
        /// at this assembly's folder makes the library look there.
        /// </summary>
        private static void SetPreloadBaseDirectory()
        {
            Environment.SetEnvironmentVariable("PreLoadSQLite_BaseDirectory", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

            return;
        }

        /// <summary>
        /// Primary when the name from the current provider's J() begins with HP.Y's.
        /// </summary>
        private bool IsPrimaryProvider()
        {
            HP provider = this.n().Gb();

            bool primary = provider.J().StartsWith(HP.Y.J());

            return primary;
        }

        /// <summary>
        /// For non-primary providers, sets IsKey to true on schema rows whose column the stored
        /// metadata marks as a key. Matching ignores case, and rows are never set back to false.
        /// </summary>
        internal override DataTable k(Hg query, IDataReader reader, gsN<Xq> parameters)
        {
            DataTable schemaTable = reader.GetSchemaTable();

            bool check = this.IsPrimaryProvider();

            if (!check)
            {
                gsN<gKs> columns = R.TR(query.axp.d);

                List<string> keyColumns = new List<string>();

                gsY<gKs> enumerator = columns.I();

                try
                {
                    while (true)
                    {
                        check = enumerator.MoveNext();

                        if (!check)
                        {
                            break;
                        }

                        gKs column = enumerator.get_Current();

                        check = gFA.K(column.vN("IsKey"));

                        if (check)
                        {
                            // Names are lowercased on both sides. For example, a stored key "ID"
                            // marks a schema row named "id".
                            keyColumns.Add(column.vN("ColumnName").ToLower());
                        }
                    }
                }
                finally
                {
                    check = (object)enumerator == null;

                    if (!check)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                IEnumerator rows = schemaTable.Rows.GetEnumerator();

                try
                {
                    while (true)
                    {
                        check = rows.MoveNext();

                        if (!check)
                        {
                            break;
                        }

                        DataRow row = (System.Data.DataRow)rows.Current;

                        check = !keyColumns.Contains(row["ColumnName"].ToString().ToLower());

                        if (!check)
                        {
                            row["IsKey"] = true;
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = rows as IDisposable;

                    check = (object)disposable == null;

                    if (!check)
                    {
                        disposable.Dispose();
                    }
                }
            }

            DataTable result = schemaTable;
            return result;
        }

        /// <summary>
        /// Uses sqliteconnectionstring verbatim when present. Otherwise it needs a non-empty
        /// database path to an existing file and builds the string from it. Missing or nonexistent
        /// paths throw a plain Exception.
        /// </summary>
        internal static string W(gsP<string, string> settings, bool standardFormat)
        {
            string database;

            gsK file;

            gMK builder;

            string connectionString;

            bool check = gos.ha(settings.W("sqliteconnectionstring"));

            if (!check)
            {
                connectionString = settings.W("sqliteconnectionstring");
            }
            else
            {
                database = settings.W("database");

                check = database != null && database.Length > 0;

                if (!check)
                {
                    throw new Exception("You must provide a value for the database to connect to.");
                }

                file = new gsK(database);

                check = file.O();

                if (!check)
                {
                    throw new Exception("The specified database could not be found: " + database + ".");
                }

                builder = new gMK();

                check = standardFormat;

                if (!check)
                {
                    builder.vf("data source=file://").vf(database);
                }
                else
                {
                    builder.vf("Data Source=").vf(database).vf(";Version=3;");
                }

                connectionString = builder.ToString();
            }

            return connectionString;
        }

        /// <summary>
        /// Runs the update first, then reads the newest row of the statement's target table and
        /// passes it to R.Yu. The count from the update is returned whether or not the follow-up
        /// succeeds.
        /// </summary>
        public override int Lj(string sql, gsN<Xq> parameters)
        {
            int affected = base.Lj(sql, parameters);

            Hg query;

            try
            {
                query = Hg.D(sql);

                string table = query.axp.d;

                // Doubling ']' keeps the name inside one bracket pair. For example, a]b becomes
                // [a]]b].
                string quotedTable = table == null ? null : table.Replace("]", "]]");

                // Uses the highest rowid as the most recent row, so tables without a rowid make
                // this query fail.
                string select = "SELECT * FROM [" + quotedTable + "] ORDER BY rowid DESC LIMIT 1";

                gKs record = YV.r();

                IDataReader reader = this.T(select, CommandBehavior.Default, new gsN<Xq>());

                bool check;

                try
                {
                    check = !reader.Read();

                    if (!check)
                    {
                        int index = 0;

                        while (true)
                        {
                            check = index < reader.FieldCount;

                            if (!check)
                            {
                                break;
                            }

                            string name = reader.GetName(index);

                            object value = reader.GetValue(index);

                            // Column names go through gos.hN; a null value becomes "".
                            record.AR(gos.hN(name), (value == null) ? "" : value.ToString());

                            index++;
                        }
                    }
                }
                finally
                {
                    check = reader == null;

                    if (!check)
                    {
                        reader.Dispose();
                    }
                }

                // If the table had no rows, the record from YV.r() is still passed on with nothing
                // added.
                gsN<gKs> records = new gsN<gKs>();

                records.Add(record);

                // Any failure in this follow-up, from parsing the SQL to R.Yu, is caught and
                // ignored, so only base.Lj's errors reach the caller.
                R.Yu(table, records);
            }
            catch (Exception)
            {

            }

            int result = affected;
            return result;
        }
    }

    /// <summary>
    /// Factory registered by gRq; it builds a new gRz from each settings set.
    /// </summary>
    internal sealed class gYT : JD
    {
        public override JB du(gsP<string, string> settings)
        {
            JB database = (JB)new gRz(settings);
            return database;
        }
    }

    /// <summary>
    /// gYg through gYs, and gYe below, have only empty constructors and hold no state.
    /// </summary>
    internal class gYg
    {
        public gYg()
        {
            return;
        }
    }

    internal class gYW
    {
        public gYW()
        {
            return;
        }
    }

    internal class gYB
    {
        public gYB() { return; }
    }

    internal class gYD
    {
        public gYD() { return; }
    }

    internal class gYK
    {
        public gYK() { return; }
    }

    internal class gYc
    {
        public gYc() { return; }
    }

    internal class gYs
    {
        public gYs() { return; }
    }

    /// <summary>
    /// Abstract NI subclass whose subclasses implement iz for a gKs; its nested jt holds no
    /// members.
    /// </summary>
    internal abstract class gYM : NI
    {
        private sealed class jt
        {
            public jt() { return; }
        }

        public abstract void iz(gKs p0);
    }

    internal class gYe
    {

        public gYe()
        {
            return;
        }
    }

    /// <summary>
    /// Operation that takes a connectionid input and passes the context's value for it to gYP.h.
    /// </summary>
    internal class gYI : LY
    {
        public string Ao()
        {
            string info = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
            return info;
        }

        public void io(gBB context)
        {
            // The value is read with context.yg and passed on unchecked; the descriptor marks it
            // as required.
            gYP.h(context.yg("connectionid"));

            return;
        }
    }
}
