/*
 * Wraps one server connection, held in ActiveConnection, and offers transaction control, catalog
 * queries, statement execution and batching on top of it. Most metadata methods follow one
 * pattern: pick the database name, build SQL text against INFORMATION_SCHEMA with QuoteString, run
 * it through a BinlogSession, read rows from the returned ResultSetCursor2 into info objects, and
 * close the cursor in a finally block. PacketProtocol.IsDatabaseSchema(options) decides whether
 * that database name is reported in the catalog slot or in the schema slot, and every metadata
 * method applies it the same way. Open must succeed before most calls; EnsureOpen and
 * EnsureConnected guard them, and ShouldRetry closes and reopens the connection. Batched rows
 * collect in batchWriters and are counted in batchCount, while query time limits live in a static
 * dictionary that all instances share under a lock.
 */
using System;
using System.Collections.Generic;

namespace Archiving
{
    /// <summary>
    /// Implements the metadata, metadata-source and query-host interfaces over a single
    /// ConnectionHandler. Instance state is the open connection, the options it was built from, the
    /// pending batch and the two foreign-key query templates.
    /// </summary>
    internal class DatabaseConnection : ConnectionContext2, IMetaDataProvider, IMetadataSource, IQueryHost
    {
        /// <summary>
        /// Null while closed. Open sets it, and Close or a failed Open clears it. EnsureOpen tests
        /// only this null check, while EnsureConnected also asks the handler whether it is still
        /// live.
        /// </summary>
        protected internal ConnectionHandler ActiveConnection = null;
        /// <summary>
        /// Connection options read throughout: server, credentials, SSH settings and flags such as
        /// QueryPassthrough, AllowUserVariables and EnsureKeepAlive. BuildForeignKeyQueries and the
        /// catalog/schema choice also depend on it.
        /// </summary>
        private ConnectionOptions options;
        /// <summary>
        /// Created lazily by AddBatchItem. Each writer holds one run of consecutive batch rows that
        /// share the same SQL text, so a new writer starts whenever the text changes.
        /// </summary>
        private ItemList2<ResultWriterBase> batchWriters;
        /// <summary>
        /// Total rows added across all writers since the last ClearBatch. ExecuteBatch sizes its
        /// result array with it, and the per-index lookups use it as their upper bound.
        /// </summary>
        private int batchCount = 0;
        /// <summary>
        /// Read only in GetColumns. When it equals 1, columns whose COLUMN_KEY contains "UNI" are
        /// flagged as keys alongside primary-key columns.
        /// </summary>
        private int uniqueKeyMode = 0;
        /// <summary>
        /// Static, so one dictionary is shared by every instance in the process. It maps the int
        /// key chosen in ScheduleQueryTimeout to the timer that may kill the running query, and
        /// each access locks on the dictionary itself.
        /// </summary>
        private static NameDictionary<int, KillQueryTimer> queryTimers = new NameDictionary<int, KillQueryTimer>();

        /// <summary>
        /// Template used by GetForeignKeys when the server's major version is 8 or higher. Its {0}
        /// and {1} slots receive the schema and table conditions.
        /// </summary>
        private string foreignKeyQuery;

        /// <summary>
        /// Set in the constructor from the TinyInt1Type option, with "TINYINT" passed to
        /// StringUtil2.No as the fallback. When it contains "BOOLEAN" or "BIT", signed one-digit
        /// tinyint columns and parameters get type code 3 instead of 14.
        /// </summary>
        private string tinyInt1Type = "";
        /// <summary>
        /// Template for older servers. It reads KEY_COLUMN_USAGE alone, keeps rows whose
        /// REFERENCED_COLUMN_NAME is not null, and returns NULL for PK_NAME instead of looking it
        /// up in TABLE_CONSTRAINTS.
        /// </summary>
        private string legacyForeignKeyQuery;

        /// <summary>
        /// options must be assigned before BuildForeignKeyQueries runs, because both templates test
        /// IsDatabaseSchema on it while they are built.
        /// </summary>
        public DatabaseConnection(ConnectionOptions options)
        {
            this.options = options;
            BuildForeignKeyQueries();
            this.tinyInt1Type = StringUtil2.No(this.options.lv("TinyInt1Type"), "TINYINT");
        }

        /// <summary>
        /// Builds both templates from nine string pieces. IsDatabaseSchema decides whether the
        /// referenced schema and the referencing schema appear in the *_CAT columns or the *_SCHEM
        /// columns, with NULL in the other. Because it is public, it can be called again to rebuild
        /// the templates for the current options.
        /// </summary>
        public void BuildForeignKeyQueries()
        {
            // This version joins TABLE_CONSTRAINTS B to keep only FOREIGN KEY constraints, and
            // fills PK_NAME with a correlated subquery that takes the first UNIQUE or PRIMARY KEY
            // constraint of the referenced table (LIMIT 1).
            this.foreignKeyQuery = string.Concat(new string[9]
            {
                "SELECT ",
                PacketProtocol.IsDatabaseSchema(this.options) ? "NULL" : "A.REFERENCED_TABLE_SCHEMA",
                " AS PKTABLE_CAT, ",
                PacketProtocol.IsDatabaseSchema(this.options) ? "A.REFERENCED_TABLE_SCHEMA" : "NULL",
                " AS PKTABLE_SCHEM, A.REFERENCED_TABLE_NAME AS PKTABLE_NAME, A.REFERENCED_COLUMN_NAME AS PKCOLUMN_NAME, ",
                PacketProtocol.IsDatabaseSchema(this.options) ? "NULL" : "A.TABLE_SCHEMA",
                " AS FKTABLE_CAT, ",
                PacketProtocol.IsDatabaseSchema(this.options) ? "A.TABLE_SCHEMA" : "NULL",
                " AS FKTABLE_SCHEM, A.TABLE_NAME AS FKTABLE_NAME, A.COLUMN_NAME AS FKCOLUMN_NAME, A.CONSTRAINT_NAME AS FK_NAME, (SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE TABLE_SCHEMA = A.REFERENCED_TABLE_SCHEMA AND TABLE_NAME = A.REFERENCED_TABLE_NAME AND CONSTRAINT_TYPE IN ('UNIQUE', 'PRIMARY KEY') LIMIT 1) AS PK_NAME, A.ORDINAL_POSITION AS KEY_SEQ FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE A JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS B USING (TABLE_SCHEMA, TABLE_NAME, CONSTRAINT_NAME) WHERE B.CONSTRAINT_TYPE = 'FOREIGN KEY' AND {0} AND {1}"
            });

            // Same column list as foreignKeyQuery, so GetForeignKeys can read both results by the
            // same positions 0 to 10.
            this.legacyForeignKeyQuery = string.Concat(new string[9]
            {
                "SELECT ",
                PacketProtocol.IsDatabaseSchema(this.options) ? "NULL" : "A.REFERENCED_TABLE_SCHEMA",
                " AS PKTABLE_CAT, ",
                PacketProtocol.IsDatabaseSchema(this.options) ? "A.REFERENCED_TABLE_SCHEMA" : "NULL",
                " AS PKTABLE_SCHEM, A.REFERENCED_TABLE_NAME AS PKTABLE_NAME, A.REFERENCED_COLUMN_NAME AS PKCOLUMN_NAME, ",
                PacketProtocol.IsDatabaseSchema(this.options) ? "NULL" : "A.TABLE_SCHEMA",
                " AS FKTABLE_CAT, ",
                PacketProtocol.IsDatabaseSchema(this.options) ? "A.TABLE_SCHEMA" : "NULL",
                " AS FKTABLE_SCHEM, A.TABLE_NAME AS FKTABLE_NAME, A.COLUMN_NAME AS FKCOLUMN_NAME, A.CONSTRAINT_NAME AS FK_NAME, NULL AS PK_NAME, A.ORDINAL_POSITION AS KEY_SEQ FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE A WHERE A.REFERENCED_COLUMN_NAME IS NOT NULL AND {0} AND {1}"
            });
        }

        /// <summary>
        /// Only checks that Open has assigned a handler. Liveness and the optional keep-alive ping
        /// are EnsureConnected's job, so callers usually invoke both, in this order.
        /// </summary>
        private void EnsureOpen()
        {
            if (ActiveConnection == null)
                throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("The connection is not open.", new object[0]).c(ErrorCode.ConnectionError).b(0).b());
        }

        /// <summary>
        /// Returns true only when authscheme names one of the three Azure schemes, oauthaccesstoken
        /// is blank and initiateoauth does not contain "OFF". With a blank token and "OFF" it
        /// throws instead. Callers treat true as a reason not to connect: Open returns silently,
        /// GetDatabases and GetCatalogs return empty arrays, and CreateCommand returns null.
        /// </summary>
        private bool IsOAuthPending()
        {
            string str = this.options.lv("authscheme");
            if (StringUtil2.ContainsItem(str, "AzureAD") || StringUtil2.ContainsItem(str, "AzurePassword") || StringUtil2.ContainsItem(str, "AzureMSI"))
            {
                string astring1 = this.options.lv("initiateoauth");
                string astring2 = this.options.lv("oauthaccesstoken");
                if (StringUtil2.IsBlank(astring2))
                {
                    if (!StringUtil2.ContainsItem(astring1, "OFF"))
                        return true;
                    else
                        throw ExceptionFactory.CreateDefaultError(new ErrorReport(196612, "The token for Azure doesn't exists."));
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the session variable and returns true only when the first column parses to exactly
        /// 1. It returns false when no row comes back. int.Parse throws on non-numeric text, and
        /// the cursor is still closed by the finally block.
        /// </summary>
        public bool GetAutoCommit()
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            ResultSetCursor2 wla = (ResultSetCursor2)null;
            try
            {
                // Every ad-hoc statement in this class is built as BinlogSession(text, 1,
                // connection). GetHandler runs it and yields a cursor, while GetAffectedRows runs
                // it for its effect only.
                BinlogSession wlN = new BinlogSession("SELECT @@session.autocommit", (short)1, ActiveConnection);
                wla = wlN.GetHandler();
                if (!wla.ReadNextRow())
                    return false;
                return 1 == int.Parse(wla.GetValueAt(0, 11).ToString());
            }
            finally
            {
                if (wla != null)
                    wla.CloseCursor();
            }
        }

        public void SetAutoCommit(bool autoCommit)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            // Sends "SET autocommit=1" for true and "SET autocommit=0" for false, and discards the
            // affected-row count.
            new BinlogSession("SET autocommit=" + (autoCommit ? "1" : "0"), (short)1, ActiveConnection).GetAffectedRows();
        }

        /// <summary>
        /// BeginTransaction, CommitTransaction and RollbackTransaction each send one plain SQL
        /// keyword on ActiveConnection. They keep no transaction state of their own, so nesting and
        /// pairing are left to the server.
        /// </summary>
        public void BeginTransaction()
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            new BinlogSession("BEGIN", (short)1, ActiveConnection).GetAffectedRows();
        }

        public void CommitTransaction()
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            new BinlogSession("COMMIT", (short)1, ActiveConnection).GetAffectedRows();
        }

        public void RollbackTransaction()
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            new BinlogSession("ROLLBACK", (short)1, ActiveConnection).GetAffectedRows();
        }

        /// <summary>
        /// Checks the connection, then returns -1 whatever the server's level is.
        /// SetTransactionIsolation accepts -1 and treats it like 65536.
        /// </summary>
        public int GetTransactionIsolation()
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            return -1;
        }

        /// <summary>
        /// Maps the numeric level to SQL text. For example, 4096 sends "SET SESSION TRANSACTION
        /// ISOLATION LEVEL READ COMMITTED", and -1 or 65536 send REPEATABLE READ. Any value outside
        /// the five listed throws an InvalidRequest error before anything is sent.
        /// </summary>
        public void SetTransactionIsolation(int level)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            string aString1;
            switch (level)
            {
                case -1:
                case 65536:
                    aString1 = "REPEATABLE READ";
                    break;
                case 256:
                    aString1 = "READ UNCOMMITTED";
                    break;
                case 4096:
                    aString1 = "READ COMMITTED";
                    break;
                case 1048576:
                    aString1 = "SERIALIZABLE";
                    break;
                default:
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.InvalidRequest, 0, MessageFormatter2.gg("Feature is not supported.", new object[] { "" })));
            }
            new BinlogSession("SET SESSION TRANSACTION ISOLATION LEVEL " + aString1, (short)1, ActiveConnection).GetAffectedRows();
        }

        /// <summary>
        /// Does nothing and keeps no warnings.
        /// </summary>
        public void ClearWarnings()
        {
        }

        /// <summary>
        /// In database-as-schema mode this returns an empty array, and the same names are returned
        /// by GetCatalogs as SchemaInfo entries. Otherwise each name from SHOW DATABASES becomes an
        /// entry.
        /// </summary>
        public NamedValueSet[] GetDatabases()
        {
            // The OAuth check runs before EnsureOpen so that an unopened, token-pending connection
            // yields an empty list instead of a "not open" error.
            if (ActiveConnection == null && this.IsOAuthPending())
                return new NamedValueSet[0];
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            if (PacketProtocol.IsDatabaseSchema(options))
                return new NamedValueSet[0];
            return ListDatabases();
        }

        /// <summary>
        /// The venue argument is not read. Schemas are listed only in database-as-schema mode, one
        /// SchemaInfo per database with the name in the second constructor slot; otherwise the
        /// result is empty.
        /// </summary>
        public SchemaInfo[] GetCatalogs(string venue)
        {
            if (ActiveConnection == null && this.IsOAuthPending())
                return new SchemaInfo[0];

            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            List<SchemaInfo> list = new List<SchemaInfo>();
            if (PacketProtocol.IsDatabaseSchema(options))
            {
                foreach (NamedValueSet fwg in ListDatabases())
                    list.Add(new SchemaInfo(null, fwg.GetName(), null));
                return (SchemaInfo[])list.ToArray();
            }
            return new SchemaInfo[0];
        }

        /// <summary>
        /// With no types given it asks for "TABLE" and "VIEW". Each requested type is matched with
        /// StringUtil2.ContainsItem against the three supported labels, and the results go into one
        /// TableCollection. A type matching none of the labels adds nothing.
        /// </summary>
        public TableInfo[] GetTables(string venue, string spec, string searchPattern, string[] types)
        {
            if (types == null || types.Length == 0)
            {
                types = new string[2] { "TABLE", "VIEW" };
            }

            TableCollection tables = new TableCollection();

            foreach (string type in types)
            {
                if (StringUtil2.ContainsItem("TABLE", type))
                {
                    tables.X(GetTablesByType(venue, spec, searchPattern, "TABLE"));
                }
                else if (StringUtil2.ContainsItem("VIEW", type))
                {
                    tables.X(GetViews(venue, spec, searchPattern));
                }
                else if (StringUtil2.ContainsItem("SYSTEM VIEW", type))
                {
                    tables.X(GetTablesByType(venue, spec, searchPattern, "SYSTEM VIEW"));
                }
            }

            return tables.GetAllTables();
        }

        /// <summary>
        /// Returns one TableInfo per row of INFORMATION_SCHEMA.TABLES in the chosen database,
        /// filtered by table type. It reads the schema, name and comment columns; the TableName
        /// argument is not read.
        /// </summary>
        public TableInfo[] GetTablesByType(string Catalog, string Schema, string TableName, string TableType)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            // In database-as-schema mode the database comes from Schema, otherwise from Catalog.
            // Only null falls back to the current database, so an empty string skips the schema
            // filter.
            string aString1 = !PacketProtocol.IsDatabaseSchema(options) ? Catalog : Schema;
            if (aString1 == null)
            {
                aString1 = this.ActiveConnection.GetDatabase();
            }

            string str = null;
            if (StringUtil2.ContainsItem("TABLE", TableType))
            {
                // A "TABLE" request also matches system-versioned tables, so both kinds are
                // reported as tables.
                str = "(TABLE_TYPE='BASE TABLE' OR TABLE_TYPE='SYSTEM VERSIONED')";
            }
            else if (StringUtil2.ContainsItem("SYSTEM VIEW", TableType))
            {
                str = "TABLE_TYPE='SYSTEM VIEW'";
            }

            TextBuilder2 wry = new TextBuilder2();
            wry.pF("SELECT TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, TABLE_COMMENT AS `remarks` FROM INFORMATION_SCHEMA.TABLES");
            if (!StringUtil2.IsBlank(str))
            {
                wry.pF(" WHERE ").pF(str);
            }
            if (!StringUtil2.IsBlank(aString1))
            {
                // QuoteString gives a single-quoted literal with quotes and backslashes doubled.
                // For example, db o'k becomes 'o''k'.
                wry.pF(" AND TABLE_SCHEMA = ").pF(QuoteString(aString1, "'")).pF(" ");
            }

            // Positions in the select list: 1 is `schema`, 2 is `name` and 3 is `remarks`.
            // Position 0, `catalog`, is not read.
            int index1 = 1;
            int index2 = 2;
            int index3 = 3;

            TextBuilder2 wry1 = wry;
            ResultSetCursor2 wla = (ResultSetCursor2)null;
            BinlogSession wlN = new BinlogSession(wry1.ToString(), (short)1, ActiveConnection);

            try
            {
                wla = wlN.GetHandler();
                List<TableInfo> list = new List<TableInfo>();
                while (wla.ReadNextRow())
                {
                    string index4 = (string)wla.GetValueAt(index1, 16);
                    // The same database name lands in exactly one of the two slots, chosen by
                    // IsDatabaseSchema, and the other slot is null.
                    string aString2 = !PacketProtocol.IsDatabaseSchema(options) ? index4 : null;
                    string str2 = !PacketProtocol.IsDatabaseSchema(options) ? null : index4;
                    string index5 = (string)wla.GetValueAt(index2, 16);
                    string index6 = (string)wla.GetValueAt(index3, 16);
                    list.Add(new TableInfo(aString2, str2, index5, "TABLE", null, index6, false, null));
                }
                return list.ToArray();
            }
            finally
            {
                wla?.CloseCursor();
            }
        }

        /// <summary>
        /// Lists views from INFORMATION_SCHEMA.VIEWS in the chosen database, one TableInfo each
        /// with type "VIEW" and no remarks. IS_UPDATABLE and the definition are selected but not
        /// read, and the TableName argument is not used.
        /// </summary>
        public TableInfo[] GetViews(string Catalog, string Schema, string TableName)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            string aString1 = !PacketProtocol.IsDatabaseSchema(options) ? Catalog : Schema;
            if (aString1 == null)
            {
                aString1 = this.ActiveConnection.GetDatabase();
            }

            TextBuilder2 wry1 = new TextBuilder2();
            wry1.pF("select TABLE_CATALOG AS `catalog`, TABLE_SCHEMA AS `schema`, TABLE_NAME AS `name`, IS_UPDATABLE, VIEW_DEFINITION AS definition FROM INFORMATION_SCHEMA.VIEWS");
            if (!StringUtil2.IsBlank(aString1))
            {
                wry1.pF(" WHERE TABLE_SCHEMA = ").pF(QuoteString(aString1, "'")).pF(" ");
            }

            // Position 1 is the schema and position 2 the view name.
            int index1 = 1;
            int index2 = 2;

            TextBuilder2 wry2 = wry1;
            ResultSetCursor2 wla = (ResultSetCursor2)null;
            BinlogSession wlN = new BinlogSession(wry2.ToString(), (short)1, ActiveConnection);

            try
            {
                wla = wlN.GetHandler();
                List<TableInfo> list = new List<TableInfo>();
                while (wla.ReadNextRow())
                {
                    string index5 = (string)wla.GetValueAt(index1, 16);
                    string aString2 = !PacketProtocol.IsDatabaseSchema(options) ? index5 : null;
                    string str = !PacketProtocol.IsDatabaseSchema(options) ? null : index5;
                    string index6 = (string)wla.GetValueAt(index2, 16);
                    list.Add(new TableInfo(aString2, str, index6, "VIEW", null, null, false, null));
                }
                return list.ToArray();
            }
            finally
            {
                wla?.CloseCursor();
            }
        }

        /// <summary>
        /// Builds the column list for a table or a whole database. COLUMNS is left-joined to
        /// STATISTICS on the PRIMARY index so one query shows primary-key membership. Each row's
        /// DATA_TYPE goes through PacketCodec.ParseSqlType to get a code, and the switch turns that
        /// code into a type code, a display size, a precision and a scale. Rows come back in
        /// ordinal order and are deduplicated per schema, table and column.
        /// </summary>
        public ColumnDefinition[] GetColumns(string Catalog, string Schema, string TableName, string ColumnPattern)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            string aString1 = !PacketProtocol.IsDatabaseSchema(options) ? Catalog : Schema;
            if (aString1 == null)
                aString1 = this.ActiveConnection.GetDatabase();

            TextBuilder2 wry1 = new TextBuilder2();
            wry1.pF("SELECT c.TABLE_SCHEMA AS `catalogname`, c.TABLE_NAME AS `tablename`, c.COLUMN_NAME AS `columnname`, c.DATA_TYPE AS `datatype`, c.COLUMN_TYPE AS `columntype`, c.IS_NULLABLE, c.COLUMN_KEY, c.CHARACTER_MAXIMUM_LENGTH as `columnsize`, c.NUMERIC_PRECISION as `precision`, c.NUMERIC_SCALE as `scale`, c.EXTRA as `extra`, c.COLUMN_COMMENT as `description`, s.INDEX_NAME, c.CHARACTER_SET_NAME, c.COLUMN_DEFAULT ");
            wry1.pF("FROM INFORMATION_SCHEMA.COLUMNS c LEFT JOIN INFORMATION_SCHEMA.STATISTICS s ");
            wry1.pF("ON s.TABLE_SCHEMA = c.TABLE_SCHEMA AND s.TABLE_NAME = c.TABLE_NAME  AND s.COLUMN_NAME = c.COLUMN_NAME AND s.INDEX_NAME = 'PRIMARY' ");
            // The WHERE clause appears only when at least one filter is set. With both set, the
            // text is "WHERE c.TABLE_NAME = 't' AND c.TABLE_SCHEMA = 'db' ", and ORDER BY follows.
            bool flag1 = !StringUtil2.IsBlank(TableName);
            bool flag2 = !StringUtil2.IsBlank(aString1);
            if (flag1 || flag2)
            {
                wry1.pF("WHERE ");
                if (flag1)
                    wry1.pF("c.TABLE_NAME = ").pF(QuoteString(TableName, "'")).pF(" ");
                if (flag1 && flag2)
                    wry1.pF("AND ");
                if (flag2)
                    wry1.pF("c.TABLE_SCHEMA = ").pF(QuoteString(aString1, "'")).pF(" ");
            }
            wry1.pF(" ORDER BY c.ORDINAL_POSITION");

            // These follow the select list in order: 0 schema, 1 table, 2 column, 3 DATA_TYPE, 4
            // COLUMN_TYPE, 5 IS_NULLABLE, 6 COLUMN_KEY, 7 max length, 8 precision, 9 scale, 10
            // EXTRA, 11 comment, 12 INDEX_NAME, 13 charset, 14 default.
            int index1 = 0;
            int index2 = 1;
            int index3 = 2;
            int index4 = 3;
            int index5 = 4;
            int index6 = 5;
            int index7 = 6;
            int index8 = 7;
            int index9 = 8;
            int index10 = 9;
            int index11 = 10;
            int index12 = 11;
            int index13 = 12;
            int index14 = 13;
            int index15 = 14;

            // When the options object is an EvdeFenConnection, its own mapping supplies the
            // display sizes through q(typeCode). Otherwise a fresh TypeMapping built with null
            // options is used.
            ITypeMapping typeMapping = (ITypeMapping)null;
            if ((object)this.options is EvdeFenConnection)
                typeMapping = ((EvdeFenConnection)(object)this.options).GetEventSink();
            else
                typeMapping = new TypeMapping((ConnectionOptions)null);

            TextBuilder2 wry2 = wry1;
            ResultSetCursor2 wla = (ResultSetCursor2)null;
            BinlogSession wlN = new BinlogSession(wry2.ToString(), (short)1, ActiveConnection);

            try
            {
                wla = wlN.GetHandler();
                List<ColumnDefinition> list = new List<ColumnDefinition>();
                int num = 0;
                // A one-element array that ParseSqlType fills as an extra result. The string-type
                // cases read it to choose type code 1 or 16.
                bool[] metaFlag = new bool[1];

                // Holds a key of the form schema, NUL, table, NUL, column for each column already
                // added. The NUL separator keeps names from running together (db\0t\0c). A
                // repeated row for a column is skipped, so only the first row counts.
                HashSet<string> stringSet = new HashSet<string>();

                while (wla.ReadNextRow())
                {
                    // DATA_TYPE is uppercased before parsing. COLUMN_TYPE is uppercased into
                    // asrcStr for the "UNSIGNED" and "(1)" checks, and the same text is lowercased
                    // into aString7 for the SystemDataType entry.
                    string astring = ((string)wla.GetValueAt(index4, 16)).ToUpper();
                    int systemDataType = PacketCodec.ParseSqlType(astring, metaFlag);
                    string asrcStr = ((string)wla.GetValueAt(index5, 16)).ToUpper();
                    string str1 = (string)wla.GetValueAt(index15, 16);
                    bool flag3 = asrcStr.IndexOf("UNSIGNED") > -1;
                    string aString7 = astring.ToLower();
                    string index16 = (string)wla.GetValueAt(index3, 16);
                    string charsetName = (string)wla.GetValueAt(index14, 16);
                    bool aBool1 = StringUtil2.ContainsItem("YES", (string)wla.GetValueAt(index6, 16));
                    // A column is flagged as a key only when COLUMN_KEY contains "PRI" and the
                    // joined STATISTICS row names the PRIMARY index. Without the join match,
                    // INDEX_NAME is null.
                    bool flag4 = StringUtil2.ContainsItem("PRI", (string)wla.GetValueAt(index7, 16)) && StringUtil2.ContainsItem("PRIMARY", (string)wla.GetValueAt(index13, 16));
                    if (this.uniqueKeyMode == 1)
                        flag4 = flag4 | StringUtil2.ContainsItem("UNI", (string)wla.GetValueAt(index7, 16));
                    string tableName = (string)wla.GetValueAt(index2, 16);
                    string aString8 = (string)wla.GetValueAt(index1, 16);
                    string aString9 = aString8 + "\0" + tableName + "\0" + index16;
                    if (stringSet.Contains(aString9))
                        continue;
                    stringSet.Add(aString9);

                    string aString2;
                    string aString3;
                    if (PacketProtocol.IsDatabaseSchema(options))
                    {
                        aString2 = (string)null;
                        aString3 = aString8;
                    }
                    else
                    {
                        aString2 = aString8;
                        aString3 = (string)null;
                    }

                    int num3;
                    int aInt1;
                    int aInt2;
                    int aInt3;

                    // In every branch, num3 is the type code, aInt1 the display size, aInt2 the
                    // length or precision, and aInt3 the scale, with -1 meaning none. Numeric
                    // cases read NUMERIC_PRECISION and NUMERIC_SCALE, and string cases read
                    // CHARACTER_MAXIMUM_LENGTH.
                    switch (systemDataType)
                    {
                        case 0:
                        case 246:
                            num3 = 7;
                            aInt1 = typeMapping.q(num3);
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            aInt3 = StringUtil2.Nc((string)wla.GetValueAt(index10, 16), -1);
                            break;
                        case 1:
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            // oneDigit is true only for non-blank, signed COLUMN_TYPE text ending
                            // in "(1)". For example, with tinyInt1Type "BOOLEAN", TINYINT(1) gives
                            // type 3, while TINYINT(1) UNSIGNED or TINYINT(4) gives 14.
                            bool oneDigit = !flag3 && !StringUtil2.IsBlank(asrcStr) ? asrcStr.EndsWith("(1)") : false;
                            if ((StringUtil2.ContainsItem(this.tinyInt1Type, "BOOLEAN") || StringUtil2.ContainsItem(this.tinyInt1Type, "BIT")) && oneDigit)
                                num3 = 3;
                            else
                                num3 = 14;
                            aInt1 = typeMapping.q(num3);
                            aInt3 = 0;
                            break;
                        case 2:
                            num3 = 10;
                            aInt1 = typeMapping.q(num3);
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            aInt3 = 0;
                            break;
                        case 3:
                        case 9:
                            num3 = 11;
                            aInt1 = typeMapping.q(num3);
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            aInt3 = 0;
                            break;
                        case 4:
                            num3 = 15;
                            aInt1 = typeMapping.q(num3);
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            aInt3 = StringUtil2.Nc((string)wla.GetValueAt(index10, 16), -1);
                            // A reported scale of 31 or more is replaced by -1, so large scales
                            // are reported as unknown.
                            if (aInt3 >= 31)
                                aInt3 = -1;
                            break;
                        case 5:
                            num3 = 8;
                            aInt1 = typeMapping.q(num3);
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            aInt3 = StringUtil2.Nc((string)wla.GetValueAt(index10, 16), -1);
                            if (aInt3 >= 31)
                                aInt3 = -1;
                            break;
                        case 7:
                        case 12:
                        case 17:
                        case 18:
                            // These codes get a fixed size of 19. The scale is the
                            // fractional-seconds digits parsed from COLUMN_TYPE by
                            // GetFractionalPrecision; for example, DATETIME(3) gives 3.
                            num3 = 6;
                            aInt1 = 19;
                            aInt2 = 19;
                            aInt3 = this.GetFractionalPrecision(wla, index5);
                            break;
                        case 8:
                            num3 = 12;
                            aInt1 = typeMapping.q(num3);
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            aInt3 = 0;
                            break;
                        case 10:
                        case 14:
                            num3 = 5;
                            // These codes get a fixed size of 10 and no scale.
                            aInt1 = 10;
                            aInt2 = 10;
                            aInt3 = -1;
                            break;
                        case 11:
                        case 19:
                            // These codes get a fixed size of 8, and the scale is the fractional
                            // digits from COLUMN_TYPE.
                            num3 = 17;
                            aInt1 = 8;
                            aInt2 = 8;
                            aInt3 = this.GetFractionalPrecision(wla, index5);
                            break;
                        case 13:
                            num3 = 10;
                            aInt1 = typeMapping.q(num3);
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            aInt3 = 0;
                            break;
                        case 16:
                            // Precision 1 or less makes the column type 3 with the mapped display
                            // size. A larger precision makes it type 1 with the size equal to the
                            // precision; for example, precision 8 gives type 1 and size 8.
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), -1);
                            aInt1 = aInt2;
                            if (aInt2 <= 1)
                            {
                                num3 = 3;
                                aInt1 = typeMapping.q(3);
                            }
                            else
                                num3 = 1;
                            aInt3 = -1;
                            break;
                        case 245:
                            num3 = 16;
                            // This code gets a fixed size of 1073741824 for both size fields.
                            aInt1 = 1073741824;
                            aInt2 = 1073741824;
                            aInt3 = -1;
                            break;
                        case 247:
                        case 248:
                            num3 = 16;
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index8, 16), -1);
                            aInt1 = aInt2;
                            aInt3 = -1;
                            break;
                        case 249:
                        case 253:
                            // metaFlag, set by ParseSqlType for this row, picks type 1 when true
                            // and 16 when false. The size is CHARACTER_MAXIMUM_LENGTH, or -1 when
                            // it does not parse.
                            num3 = metaFlag[0] ? 1 : 16;
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index8, 16), -1);
                            aInt1 = aInt2;
                            aInt3 = -1;
                            break;
                        case 250:
                            num3 = metaFlag[0] ? 1 : 16;
                            // The size read is guarded, so a thrown parse error counts as -1. Any
                            // value of -1 or less then falls back to 16777215. Cases 251, 252 and
                            // 254 do the same with int.MaxValue, 65535 and 1073741824 as their
                            // fallbacks.
                            try
                            {
                                aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index8, 16), -1);
                            }
                            catch (Exception)
                            {
                                aInt2 = -1;
                            }
                            if (aInt2 <= -1)
                                aInt2 = 16777215;
                            aInt1 = aInt2;
                            aInt3 = -1;
                            break;
                        case 251:
                            num3 = metaFlag[0] ? 1 : 16;
                            try
                            {
                                aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index8, 16), -1);
                            }
                            catch (Exception)
                            {
                                aInt2 = -1;
                            }
                            if (aInt2 <= -1)
                                aInt2 = int.MaxValue;
                            aInt1 = aInt2;
                            aInt3 = -1;
                            break;
                        case 252:
                            num3 = metaFlag[0] ? 1 : 16;
                            try
                            {
                                aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index8, 16), -1);
                            }
                            catch (Exception)
                            {
                                aInt2 = -1;
                            }
                            if (aInt2 <= -1)
                                aInt2 = (int)ushort.MaxValue;
                            aInt1 = aInt2;
                            aInt3 = -1;
                            break;
                        case 254:
                            num3 = metaFlag[0] ? 1 : 16;
                            aInt2 = StringUtil2.Nc((string)wla.GetValueAt(index8, 16), -1);
                            if (aInt2 <= -1)
                                aInt2 = 1073741824;
                            aInt1 = aInt2;
                            aInt3 = -1;
                            break;
                        case 255:
                            num3 = 1;
                            aInt1 = 25;
                            aInt2 = 25;
                            aInt3 = -1;
                            break;
                        // Codes not listed above get type 13 with zero sizes and no scale.
                        default:
                            num3 = 13;
                            aInt1 = 0;
                            aInt2 = 0;
                            aInt3 = -1;
                            break;
                    }

                    bool flag9 = false;
                    // EXTRA is split on commas. If any part contains AUTO_INCREMENT, the column is
                    // marked auto-increment; a null split result leaves the flag false.
                    string[] extras = StringUtil2.WI((string)wla.GetValueAt(index11, 16), ",");
                    if (extras != null)
                    {
                        foreach (string strA in extras)
                        {
                            if (!StringUtil2.ContainsItem("AUTO_INCREMENT", strA))
                                continue;
                            flag9 = true;
                            break;
                        }
                    }
                    string sourceForObject = (string)wla.GetValueAt(index12, 16);
                    // A flat list of name/value pairs. For example, a varchar column with charset
                    // utf8mb4 and default x gives [SystemDataType, varchar, other:storedcharset,
                    // utf8mb4, DefaultValue, x]. Blank charset or default values leave their pair
                    // out.
                    List<string> list1 = new List<string>();
                    list1.Add("SystemDataType");
                    list1.Add(aString7);
                    if (!StringUtil2.IsBlank(charsetName))
                    {
                        list1.Add("other:storedcharset");
                        list1.Add(charsetName);
                    }
                    if (!StringUtil2.IsBlank(str1))
                    {
                        list1.Add("DefaultValue");
                        list1.Add(str1);
                    }
                    // Ordinals start at 0 and count only the rows that were kept, so skipped
                    // duplicates leave no gaps.
                    int index32 = num++;
                    ColumnDefinition fwn = new ColumnDefinition(index32, aString2, aString3, tableName, index16, num3, 0, aInt1, aInt2, aInt3, false, false, false, aBool1, false, flag4, flag9, sourceForObject, (string)null, (IList<string>)list1);
                    list.Add(fwn);
                }
                return list.ToArray();
            }
            finally
            {
                wla?.CloseCursor();
            }
        }

        /// <summary>
        /// Returns one TableSchema per index column from STATISTICS for the named table, optionally
        /// limited to a database. Rows are ordered unique indexes first (NON_UNIQUE 0), then by
        /// index name and by position within the index.
        /// </summary>
        public TableSchema[] GetIndexes(string Catalog, string Schema, string TableName)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            string localCat = !PacketProtocol.IsDatabaseSchema(options) ? Catalog : Schema;
            if (localCat == null)
            {
                localCat = this.ActiveConnection.GetDatabase();
            }

            TextBuilder2 sql = new TextBuilder2();
            sql.pF("SELECT `TABLE_SCHEMA` AS `TABLE_CAT`, NULL AS `TABLE_SCHEM`, `TABLE_NAME`, `NON_UNIQUE`, NULL AS `INDEX_QUALIFIER`, `INDEX_NAME`, 3 AS `TYPE`, `SEQ_IN_INDEX` AS `ORDINAL_POSITION`, `COLUMN_NAME`, `COLLATION` AS `ASC_OR_DESC`, `CARDINALITY`, 0 AS `PAGES`, NULL AS `FILTER_CONDITION` FROM `INFORMATION_SCHEMA`.`STATISTICS` ");
            sql.pF("WHERE ").pF("`TABLE_NAME` = ").pF(QuoteString(TableName, "'")).pF(" ");
            if (!StringUtil2.IsBlank(localCat))
            {
                sql.pF("AND `TABLE_SCHEMA` = ").pF(QuoteString(localCat, "'")).pF(" ");
            }
            sql.pF("ORDER BY `NON_UNIQUE`, `INDEX_NAME`, `SEQ_IN_INDEX`");

            // Positions in the select list. TABLE_SCHEM (1), INDEX_QUALIFIER (4), CARDINALITY,
            // PAGES and FILTER_CONDITION are selected but not read.
            int catCol = 0;
            int tableCol = 2;
            int nonUniqueCol = 3;
            int indexNameCol = 5;
            int indexTypeCol = 6;
            int ordPosCol = 7;
            int columnNameCol = 8;
            int ascOrDescCol = 9;

            ResultSetCursor2 wla = null;
            List<TableSchema> list = new List<TableSchema>();

            BinlogSession wlN = new BinlogSession(sql.ToString(), (short)1, ActiveConnection);
            try
            {
                wla = wlN.GetHandler();
                while (wla.ReadNextRow())
                {
                    string str1 = (string)wla.GetValueAt(catCol, 16);
                    string aString1 = !PacketProtocol.IsDatabaseSchema(options) ? str1 : null;
                    string str2 = !PacketProtocol.IsDatabaseSchema(options) ? null : str1;
                    string index2 = (string)wla.GetValueAt(tableCol, 16);
                    bool aBool1 = true;
                    // NON_UNIQUE defaults to 0 when it does not parse, so aBool1 is true only for
                    // a non-zero value. The constructor receives !aBool1 as the uniqueness flag.
                    if (StringUtil2.Nc((string)wla.GetValueAt(nonUniqueCol, 16), 0) == 0)
                        aBool1 = false;
                    string indexName = (string)wla.GetValueAt(indexNameCol, 16);
                    bool aBool2 = false;
                    // Any index whose name contains "PRIMARY" is reported as the primary key.
                    if (StringUtil2.ContainsItem(indexName, "PRIMARY"))
                        aBool2 = true;
                    // The query selects the constant 3 AS TYPE, and 3 is also the fallback, so
                    // this is 3 unless the column text changes.
                    int num1 = StringUtil2.Nc((string)wla.GetValueAt(indexTypeCol, 16), 3);
                    // SEQ_IN_INDEX starts at 1, and subtracting 1 makes positions start at 0. For
                    // example, the first column of an index gets 0, and an unparsable value gives
                    // -1.
                    int num2 = StringUtil2.Nc((string)wla.GetValueAt(ordPosCol, 16), 0) - 1;
                    string columnName = (string)wla.GetValueAt(columnNameCol, 16);
                    string str3 = (string)wla.GetValueAt(ascOrDescCol, 16);
                    list.Add(new TableSchema(aString1, str2, index2, indexName, columnName, !aBool1, aBool2, num1, str3, num2, (string)null));
                }
                return list.ToArray();
            }
            finally
            {
                wla?.CloseCursor();
            }
        }

        public ProcedureInfo[] GetProcedures(string Catalog, string Schema, string ProcedureName)
        {
            return this.GetRoutines(Catalog, Schema, ProcedureName, false);
        }

        public ProcedureInfo[] GetFunctions(string Catalog, string Schema, string FuncName)
        {
            return this.GetRoutines(Catalog, Schema, FuncName, true);
        }

        /// <summary>
        /// Shared by GetProcedures and GetFunctions. IsFunc picks the ROUTINE_TYPE filter, and the
        /// database filter is added when a name is available. Each row gives one ProcedureInfo with
        /// the name, the routine type text and the schema in the catalog or schema slot.
        /// </summary>
        private ProcedureInfo[] GetRoutines(string Catalog, string Schema, string Name, bool IsFunc)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            string aString1 = !PacketProtocol.IsDatabaseSchema(options) ? Catalog : Schema;
            if (aString1 == null)
            {
                aString1 = this.ActiveConnection.GetDatabase();
            }

            TextBuilder2 wry1 = new TextBuilder2();
            wry1.pF("SELECT routine_name as name, routine_schema as `schema`, routine_type as type, routine_catalog as catalog FROM INFORMATION_SCHEMA.Routines WHERE ROUTINE_TYPE=");
            if (IsFunc)
            {
                wry1.pF("'FUNCTION'");
            }
            else
            {
                wry1.pF("'PROCEDURE'");
            }
            if (!StringUtil2.IsBlank(aString1))
            {
                wry1.pF(" AND routine_schema = ").pF(QuoteString(aString1, "'")).pF(" ");
            }

            // Position 0 is the routine name, 1 the schema and 2 the routine type.
            // routine_catalog, at 3, is not read.
            int index1 = 0;
            int index2 = 1;
            int index3 = 2;

            TextBuilder2 wry2 = wry1;
            ResultSetCursor2 wla = (ResultSetCursor2)null;
            BinlogSession wlN = new BinlogSession(wry2.ToString(), (short)1, ActiveConnection);

            try
            {
                wla = wlN.GetHandler();
                List<ProcedureInfo> list = new List<ProcedureInfo>();
                while (wla.ReadNextRow())
                {
                    string index4 = (string)wla.GetValueAt(index2, 16);
                    string aString2 = !PacketProtocol.IsDatabaseSchema(options) ? index4 : null;
                    string str1 = !PacketProtocol.IsDatabaseSchema(options) ? null : index4;
                    string index5 = (string)wla.GetValueAt(index1, 16);
                    string index6 = (string)wla.GetValueAt(index3, 16);
                    list.Add(new ProcedureInfo(aString2, str1, index5, index6, (string)null, (IList<string>)null));
                }
                return list.ToArray();
            }
            finally
            {
                wla?.CloseCursor();
            }
        }

        /// <summary>
        /// Both parameter lookups go through GetRoutineParametersFromSchema, which picks the query
        /// path by server version. Only the routine-type flag differs between them.
        /// </summary>
        public ParameterInfo2[] GetProcedureParameters(string Catalog, string Schema, string ProcedureName)
        {
            return this.GetRoutineParametersFromSchema(Catalog, Schema, ProcedureName, false);
        }

        public ParameterInfo2[] GetFunctionParameters(string Catalog, string Schema, string FuncName)
        {
            return this.GetRoutineParametersFromSchema(Catalog, Schema, FuncName, true);
        }

        /// <summary>
        /// Picks the connection for a new command. With verbose logging, or for a request of kind 4
        /// whose text contains SYS_COM_BINLOG_DUMP, a dedicated connection is created with the flag
        /// true and opened. Otherwise the command shares ActiveConnection. The chosen connection is
        /// checked and bound to the returned BinlogSession.
        /// </summary>
        public CommandContext2 CreateCommand(QueryRequest command)
        {
            ConnectionHandler wly = (ConnectionHandler)null;
            // Returns null without touching the network while an Azure token is still pending.
            // Callers must handle a null command.
            if (ActiveConnection == null && IsOAuthPending())
                return null;

            this.EnsureOpen();
            if (ActiveConnection.IsVerboseLogging())
            {
                wly = DatabaseConnection.CreateConnection(options, true);
                wly.OpenConnection();
            }
            else if (command.q() == 4 && command.O().GetSourceText().Contains("SYS_COM_BINLOG_DUMP"))
            {
                wly = DatabaseConnection.CreateConnection(options, true);
                wly.OpenConnection();
            }
            else
                wly = ActiveConnection;

            this.EnsureConnected(wly);

            return new BinlogSession(wly, command);
        }

        /// <summary>
        /// Resets the session's command to the request's original source text in mode 1 and runs
        /// it. No rewriting, parameter binding or timeout scheduling happens on this path, unlike
        /// ExecuteQuery.
        /// </summary>
        public QueryResult ExecuteStatement(CommandContext2 ysr)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);
            QueryRequest fvf = ysr.kk();
            BinlogSession wlN = (BinlogSession)ysr;
            wlN.SetCommand(fvf.O().GetSourceText(), (short)1);
            return wlN.ExecuteQuery();
        }

        /// <summary>
        /// Throws a retry-type "not open" error when the handler is null or FC() reports it
        /// unusable. When EnsureKeepAlive is on, it also sends a ping packet on ActiveConnection's
        /// protocol session and fails if no packet returns or the reply's command byte is 255.
        /// Sessions without a protocol connection skip the ping.
        /// </summary>
        private void EnsureConnected(ConnectionBase aTbVar)
        {
            // This error is built through RetryErrorHelper, while EnsureOpen uses
            // ExceptionFactory. ShouldRetry asks RetryErrorHelper.IsRetryException before it
            // reconnects.
            if (aTbVar == null || !aTbVar.FC())
                throw RetryErrorHelper.CreateDefaultError(MessageFormatter2.gh("The connection is not open.", new object[0]).c(ErrorCode.ConnectionError).b(0).b());

            if (!StringUtil2.ParseBool(this.options.lv("EnsureKeepAlive"), false))
                return;

            CharsetRegistry aTq = this.ActiveConnection.GetSession();
            ProtocolSession2 aTr = aTq.GetConnection();

            if (aTr == null)
                return;

            BufferWriter inPacket = (BufferWriter)new TokenWriter();
            PacketCodec.WritePingCommand(inPacket);

            byte[] recPacket = PacketCodec.FramePacket(inPacket.FW(), (byte)0);
            PacketQueue packet = aTr.ResetAndRead(recPacket, true);
            // ResetAndRead returns null when nothing usable came back, and this is reported as a
            // connection error.
            if (packet == null)
                throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("No expected response packet from server.", new object[0]).c(ErrorCode.ConnectionError).b(0).b());

            byte[] numArray2 = packet.ReadChunk(true);
            if (PacketCodec.ReadCommandByte(numArray2) == 255)
                throw RetryErrorHelper.CreateDefaultError(MessageFormatter2.gh("The connection is not open.", new object[0]).c(ErrorCode.ConnectionError).b(0).b());
        }

        /// <summary>
        /// Removes the timer entry for the given key under the shared lock, then passes the
        /// dictionary to StringUtil2.BB while the lock is still held.
        /// </summary>
        public static void ReleaseKeepAlive(int dwE)
        {
            NameDictionary<int, KillQueryTimer> dictCommandToTimer = queryTimers;
            lock (dictCommandToTimer)
            {
                queryTimers.b(dwE);
                StringUtil2.BB(queryTimers);
            }
        }

        /// <summary>
        /// Arms a one-shot timer that kills the current query. The key comes from the connection's
        /// GetServerCapabilities, and the limit in seconds from dwJ.GetId(). For example, 30 gives
        /// a due time of 30000 ms with period -1, so the timer fires only once. A limit of 0 or
        /// less schedules nothing, but a prior timer for the same key has already been stopped by
        /// then.
        /// </summary>
        private void ScheduleQueryTimeout(BinlogSession dwJ, ConnectionHandler connection)
        {
            int key = connection.GetServerCapabilities();
            lock (queryTimers)
            {
                if (queryTimers.ContainsKey(key))
                    queryTimers.e(key).StopTimer();
            }

            int num = dwJ.GetId();
            if (num <= 0)
                return;

            DatabaseConnection.KeepAliveState state = new DatabaseConnection.KeepAliveState();
            SessionStateTracker tracker = new SessionStateTracker();
            state.Entry = new KillQueryTimer(this.options, key, tracker);

            lock (queryTimers)
                queryTimers.e(key, state.Entry);

            // KeepAliveState carries the entry into the TimerCallback, so Expire can call
            // TriggerKill when the timer fires. The tracker is linked to the same entry and
            // registered on the connection's packet buffer.
            state.Entry.SetTimer(new System.Threading.Timer(new System.Threading.TimerCallback(state.Expire), (object)null, 1000 * num, -1));
            tracker.SetQueryKiller(state.Entry);
            connection.GetSession().GetConnection().GetPacketBuffer().e(tracker);
        }

        /// <summary>
        /// Runs a command. The order matters: RewriteNativeQuery may replace the statement first,
        /// then the session's own connection is checked, then the timeout is armed before any
        /// packet is sent. A session holding a BoundStatement takes the prepared path; otherwise
        /// SQL text is produced and sent. Plain statements, inserts, updates and deletes, and
        /// procedure calls each return a different result shape.
        /// </summary>
        public ExecutionResult ExecuteQuery(CommandContext2 dwJ, ParameterCollection dwK, int dwL)
        {
            this.EnsureOpen();
            QueryRequest fvf = dwJ.kk();
            this.RewriteNativeQuery(fvf);
            BinlogSession wlN = (BinlogSession)dwJ;
            ConnectionHandler connection = wlN.GetConnection();
            this.EnsureConnected(connection);

            this.ScheduleQueryTimeout(wlN, connection);

            BoundStatement wqk;
            if ((wqk = (BoundStatement)wlN.GetResult()) != null)
            {
                // A query block goes through ExecutePrepared and returns a cursor. Anything else
                // goes through ExecutePreparedUpdate, and when AsDelete() is non-null its target
                // ColumnInfo is passed along so column definitions can be looked up.
                bool flag1 = fvf.O().AsQueryBlock() != null;
                bool flag2 = fvf.O().AsDelete() != null;
                ColumnDefinition[] fwnArray = wqk.QN();
                ExecutionResult ar;

                if (!flag1)
                {
                    ResultSetReader wqb = (ResultSetReader)this.ExecutePreparedUpdate(connection, wqk.GetIndex(), dwK, flag2 ? fvf.O().AsDelete().NN() : (ColumnInfo)null, fwnArray);
                    // ExecutePreparedUpdate returns null for a reply that is neither OK nor error,
                    // so caching is skipped then. The reader's row count and source text become
                    // the cache arguments.
                    if (flag2 && wqb != null)
                    {
                        ColumnInfo aTj1 = fvf.O().AsDelete().NN();
                        ColumnDefinition[] re = this.options.WQ(aTj1.V(), aTj1.n(), aTj1.H());
                        this.CacheInsertedKey(fvf.O(), wqb.GetRowCount(), wqb.GetSourceText(), re);
                    }
                    ar = (ExecutionResult)wqb;
                }
                else
                    ar = this.ExecutePrepared(connection, wqk.GetIndex(), dwK, fwnArray);

                return ar;
            }
            else
            {
                string aString = fvf.O().GetSourceText();
                // A parsed node is turned back into SQL text. dwL 2 and 8 run it through the MySQL
                // generator after kW with the number 0 or 1. Any other value keeps the original
                // text when QueryPassthrough is on, or generates text for the dialect set on the
                // command, given either as a CommandTarget or as a dialect name.
                if (fvf.O().GetNode() != null)
                {
                    switch (dwL)
                    {
                        case 2:
                            ExpressionFactory2 aTt = ExpressionFactory2.D("MySQL");
                            aTt.K(fvf.O().GetNode());
                            aTt.kW(new AggregateNode(ValueKind.Number, "0"), (ColumnInfo)null);
                            aString = aTt.QW();
                            break;
                        case 8:
                            ExpressionFactory2 aTv = ExpressionFactory2.D("MySQL");
                            aTv.K(fvf.O().GetNode());
                            aTv.kW(new AggregateNode(ValueKind.Number, "1"), (ColumnInfo)null);
                            aString = aTv.QW();
                            break;
                        default:
                            if (StringUtil2.ParseBool(this.options.lv("QueryPassthrough"), false))
                            {
                                aString = fvf.O().GetSourceText();
                                break;
                            }
                            object ysH = dwJ.kW().Sm(SettingKey.SqlDialect);
                            ExpressionFactory2 aTy = ysH is CommandTarget ? ExpressionFactory2.U((CommandTarget)ysH) : ExpressionFactory2.D((string)ysH);
                            aTy.K(fvf.O().GetNode());
                            aString = aTy.QW();
                            break;
                    }
                }

                BinlogSession dwM = (BinlogSession)dwJ;

                if (!fvf.O().IsCommand())
                {
                    // Parameters are bound after SetCommand, so they attach to the final text.
                    dwM.SetCommand(aString, (short)1);

                    this.BindQueryParameters(dwM, dwK);
                    StatementKind tdVar = fvf.O().GetKind();

                    // For an insert, the rows affected and the last insert id are read and the
                    // cursor is closed before returning. Column definitions are looked up only
                    // when an id exists and AsDelete() gives a target. The id is cached through
                    // CacheInsertedKey and returned in the reader as text.
                    if (tdVar == StatementKind.Insert)
                    {
                        ResultSetCursor2 wla = dwM.GetHandler();
                        try
                        {
                            int gv = wla.GetRowsAffected();

                            string str = null;
                            if (wla.GetLastInsertId() != null)
                                str = wla.GetLastInsertId().ToString();

                            ColumnCollection aIDQ = null;
                            ColumnDefinition[] re = null;

                            if (str != null && fvf.O().AsDelete() != null)
                            {
                                ColumnInfo aTj1 = fvf.O().AsDelete().NN();
                                re = this.options.WQ(aTj1.V(), aTj1.n(), aTj1.H());
                                aIDQ = new ColumnCollection(re);
                            }

                            this.CacheInsertedKey(fvf.O(), gv, str, re);

                            return (ExecutionResult)new ResultSetReader(gv, aIDQ, str);
                        }
                        finally
                        {
                            wla.CloseCursor();
                        }
                    }
                    else if (tdVar != StatementKind.Delete && tdVar != StatementKind.Update)
                    {
                        // Statements other than insert, update or delete return the live cursor
                        // after SetLogLevel, so closing it is up to the caller.
                        dwM.SetLogLevel(tdVar);
                        return (ExecutionResult)dwM.GetHandler();
                    }
                    else
                    {
                        // Updates and deletes return only the affected-row count.
                        int num = dwM.GetAffectedRows();
                        return (ExecutionResult)new ResultSetReader(num);
                    }
                }
                else
                {
                    // The call path. Without a parsed node, the procedure name is taken from the
                    // raw text by ParseProcedureName and the caller's values are used as they are,
                    // but only when their count equals the declared parameter count. A parsed node
                    // binds values by position or by name into aTx.
                    StatementNode node = fvf.O().GetNode();
                    ColumnInfo aTj1 = node == null ? this.ParseProcedureName(aString) : node.NN();

                    ParameterCollection aTx = new ParameterCollection();

                    ParameterInfo2[] fviArray = this.GetProcedureParameters(aTj1.V(), aTj1.n(), aTj1.H());
                    if (node == null)
                    {
                        if (fviArray.Length == dwK.L())
                        {
                            aTx.A(dwK);
                        }
                        else
                            throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("The number of parameter names and values do not match.", new object[0]).c(ErrorCode.InvalidRequest).b(0).b());
                    }
                    else if (node is IPositionalParameters)
                        this.BindPositionalParameters(aTx, (IPositionalParameters)node, fviArray, dwK);
                    else
                        this.BindNamedParameters(aTx, (ExecParameterSource)(object)node, fviArray, dwK);

                    // This special name first switches off binlog checksums with a SET on the same
                    // connection and then sends the command in mode 18. Any other procedure is
                    // sent in mode 4 with its name quoted by backticks through V('`').
                    if (aTj1.H().Equals("SYS_COM_BINLOG_DUMP"))
                    {
                        BinlogSession wlN2 = new BinlogSession("SET @master_binlog_checksum = 'NONE', @source_binlog_checksum = 'NONE'", (short)1, dwM.GetConnection());
                        wlN2.GetAffectedRows();
                        dwM.SetCommand("SYS_COM_BINLOG_DUMP", (short)18);
                    }
                    else
                    {
                        dwM.SetCommand(aTj1.V('`'), (short)4);
                    }
                    this.BindProcedureParameters(dwM, fviArray, aTx);

                    ResultSetCursor2 aPS = dwM.GetHandler();

                    // A ProcedureResultSet is given the caller's original collection dwK, not the
                    // rebuilt aTx. Any other cursor type is returned as it is.
                    if (!(aPS is ProcedureResultSet))
                        return (ExecutionResult)aPS;

                    ProcedureResultSet wqG = (ProcedureResultSet)aPS;
                    wqG.SetParameters(dwK);
                    return (ExecutionResult)wqG;
                }
            }
        }

        /// <summary>
        /// Does nothing when QueryPassthrough is on or when the statement's query block is not a
        /// call to something named NativeQuery. Otherwise the statement must have the narrow form
        /// "SELECT * FROM NativeQuery('...')": the single argument's text becomes a new Select
        /// statement with no parse node, which replaces the request's statement. Any other form
        /// throws an InvalidRequest error.
        /// </summary>
        private void RewriteNativeQuery(QueryRequest fvf)
        {
            if (StringUtil2.ParseBool(this.options.lv("QueryPassthrough"), false) || fvf.O() == null || fvf.O().AsQueryBlock() == null || fvf.O().AsQueryBlock().NN() == null || !fvf.O().AsQueryBlock().NN().ni() || !StringUtil2.ContainsItem(fvf.O().AsQueryBlock().NN().H(), "NativeQuery"))
                return;

            QueryBlock aFKP = fvf.O().AsQueryBlock();
            // Every check must pass: a ColumnNode with no NE part, Nu() false, exactly one NQ
            // entry, valid syntax, no order items, no U part, no column or H lists, no start or
            // end expression, and exactly one argument to the call.
            if (aFKP is ColumnNode
                && aFKP.NE() == null
                && !aFKP.Nu()
                && aFKP.NQ().L() == 1
                && aFKP.HasValidSyntax()
                && (aFKP.GetOrderItems() == null || aFKP.GetOrderItems().L() == 0)
                && ((ColumnNode)(object)aFKP).U() == null
                && (aFKP.GetColumns() == null || aFKP.GetColumns().L() == 0)
                && (aFKP.H() == null || aFKP.H().L() == 0)
                && aFKP.GetStartExpression() == null
                && aFKP.GetEndExpression() == null
                && aFKP.NN().O().b().L() == 1)
            {
                string str = aFKP.NN().O().b().w(0).Nx().Cg("");
                fvf.L(new SqlStatement(str, (StatementNode)null, StatementKind.Select));
            }
            else
                throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.", new object[0]).c(ErrorCode.InvalidRequest).b(0).b());
        }

        /// <summary>
        /// Acts only when the insert produced a non-blank id, column definitions are known and the
        /// options are ProviderOptions. The id is stored under the alias of the first column whose
        /// IsReadOnly() is true, in a one-row list handed to the provider cache together with the
        /// statement key and the affected-row count. With no such column, nothing is cached.
        /// </summary>
        private void CacheInsertedKey(SqlStatement aFkA, int dwD, string dwE, ColumnDefinition[] soQ)
        {
            if (StringUtil2.IsBlank(dwE) || soQ == null || !((object)this.options is ProviderOptions))
                return;

            string rc = null;

            foreach (ColumnDefinition soR in soQ)
            {
                if (!soR.IsReadOnly())
                    continue;

                rc = soR.AliasName();
                break;
            }

            if (StringUtil2.IsBlank(rc))
                return;

            ItemList2<DataRow> sqD = new ItemList2<DataRow>();
            DataRow wup = (DataRow)new BatchItemImpl(new RowPayload(), true);
            wup.Sl(rc, dwE);
            sqD.Add(wup);

            ProviderOptions tN = (ProviderOptions)(object)this.options;
            CacheManager cache = tN.hE();
            cache.Wh(CacheStatementBase.V(tN, aFkA, (short)1), cache.O(), sqD, dwD);
        }

        /// <summary>
        /// Walks the declared parameters in order and takes the argument at the same index from the
        /// call node. For a placeholder argument, where U() is true, the caller's value is found by
        /// name through HmacProvider.D. If no value is found, the name is sent as a user variable
        /// when AllowUserVariables is on; otherwise a count-mismatch error is thrown. A literal is
        /// bound under the declared parameter's name.
        /// </summary>
        private void BindPositionalParameters(ParameterCollection aFcs, IPositionalParameters boL, ParameterInfo2[] soS, ParameterCollection boK)
        {
            for (int index = 0; index < soS.Length; ++index)
            {
                ParameterInfo2 soT = soS[index];

                AggregateNode aB = (boL.U().w(index));
                if (aB.U())
                {
                    ArgumentValue aFcX1 = HmacProvider.D(boK, aB.w());
                    if (aFcX1 != null)
                        aFcs.Add(aFcX1);
                    else
                    {
                        if (StringUtil2.ParseBool(this.options.lv("AllowUserVariables"), false))
                            aFcs.Add(new TextValue(aB.w()));
                        else
                            throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("The number of parameter names and values do not match.", new object[0]).c(ErrorCode.InvalidRequest).b(0).b());
                    }
                }
                else
                    aFcs.Add(new ArgumentValue(soT.M(), (object)aB.s()));
            }
        }

        /// <summary>
        /// Like BindPositionalParameters, but each declared parameter is matched to the argument
        /// whose name satisfies StringUtil2.ContainsItem with it. A declared parameter with no
        /// matching argument throws the count-mismatch error before any further binding.
        /// </summary>
        private void BindNamedParameters(ParameterCollection aFcs, ExecParameterSource bpb, ParameterInfo2[] soS, ParameterCollection boK)
        {
            for (int index = 0; index < soS.Length; ++index)
            {
                ParameterInfo2 obj = soS[index];

                ColumnExpression aWR1 = null;
                ItemEnumerator<ColumnInfo3> enumerator = bpb.NQ().M();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnInfo3 aWR2 = enumerator.Current;
                        if (StringUtil2.ContainsItem(obj.M(), aWR2.D()))
                        {
                            aWR1 = (ColumnExpression)(object)aWR2;
                            break;
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }

                if (aWR1 == null)
                    throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("The number of parameter names and values do not match.", new object[0]).c(ErrorCode.InvalidRequest).b(0).b());

                AggregateNode aB = (AggregateNode)(object)aWR1.Na();
                if (aB.U())
                {
                    ArgumentValue aFcX1 = HmacProvider.D(boK, aB.w());
                    if (aFcX1 != null)
                        aFcs.Add(aFcX1);
                    else
                    {
                        if (StringUtil2.ParseBool(this.options.lv("AllowUserVariables"), false))
                            aFcs.Add(new TextValue(aB.w()));
                        else
                            throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("The number of parameter names and values do not match.", new object[0]).c(ErrorCode.InvalidRequest).b(0).b());
                    }
                }
                else
                    aFcs.Add(new ArgumentValue(obj.M(), (object)aB.s()));
            }
        }

        /// <summary>
        /// Checks the server version over the open connection when it is live. Otherwise it opens a
        /// temporary connection, created with the flag false, and closes it in the finally block
        /// whether the check passes or throws.
        /// </summary>
        public void TestConnection()
        {
            if (ActiveConnection != null && ActiveConnection.IsConnected())
                CheckVersion(ActiveConnection);
            else
            {
                ConnectionHandler wlb = (ConnectionHandler)null;
                try
                {
                    wlb = DatabaseConnection.CreateConnection(options, false);
                    wlb.OpenConnection();
                    CheckVersion(wlb);
                }
                finally
                {
                    if (wlb != null)
                        wlb.CloseConnection();
                }
            }
        }

        /// <summary>
        /// Returns quietly, leaving ActiveConnection null, while an Azure token is pending. Opening
        /// twice throws instead of replacing the live handler.
        /// </summary>
        public void Open()
        {
            if (IsOAuthPending())
                return;
            if (ActiveConnection != null)
                throw ExceptionFactory.CreateDefaultError(MessageFormatter2.gh("The connection is already open.", new object[0]).c(ErrorCode.ConnectionError).b(0).b());
            try
            {
                // ActiveConnection is assigned before OpenConnection so the catch block can close
                // it. After a failed open the field is cleared, so a later Open call can try again.
                ActiveConnection = DatabaseConnection.CreateConnection(options, false);
                ActiveConnection.OpenConnection();
            }
            catch (Exception ex)
            {
                if (ActiveConnection != null)
                {
                    ConnectionHandler failedConnection = ActiveConnection;
                    ActiveConnection = (ConnectionHandler)null;
                    // An exception recorded on the failed handler takes precedence over the caught
                    // one and is read before the handler is closed. If there is none, the caught
                    // exception is wrapped as a connection error.
                    Exception originalException = failedConnection.GetStreamInfo();
                    failedConnection.CloseConnection();
                    if (originalException != null)
                        throw originalException;
                }
                throw ExceptionFactory.WrapWithOption(ex, ErrorCode.ConnectionError);
            }
        }

        /// <summary>
        /// Can be called when already closed. The field is cleared in either case, so Open can be
        /// called again afterwards.
        /// </summary>
        public void Close()
        {
            if (ActiveConnection != null)
                ActiveConnection.CloseConnection();
            ActiveConnection = (ConnectionHandler)null;
        }

        /// <summary>
        /// Always returns null; there is no enclosing host.
        /// </summary>
        public ConnectionContext2 GetHost()
        {
            return (ConnectionContext2)null;
        }

        /// <summary>
        /// Does nothing. Commands created by CreateCommand are not tracked here, so nothing is
        /// released.
        /// </summary>
        public void ReleaseStatement(CommandContext2 ysr)
        {
        }

        public void AddBatch(CommandContext2 ysr, SqlStatement fka)
        {
            this.AddBatchItem(ysr, fka, (ParameterCollection)null);
        }

        /// <summary>
        /// Appends one row to the batch. If the SQL text matches the last writer's statement, that
        /// writer is reused; otherwise a new session and writer are made. For example, adding A, A,
        /// B, A gives writers [A with 2 rows, B with 1, A with 1] and a batchCount of 4. A parsed
        /// statement is regenerated as MySQL text with "?" placeholders, and a prepared session
        /// gets an InsertStatementBuilder where other sessions get a RowWriter.
        /// </summary>
        public void AddBatchItem(CommandContext2 ysr, SqlStatement fka, ParameterCollection dwK)
        {
            this.EnsureConnected(this.ActiveConnection);

            if (batchWriters == null)
            {
                batchWriters = new ItemList2<ResultWriterBase>();
            }

            ResultWriterBase wld = batchWriters.GetLength() <= 0 ? null : batchWriters.GetItem(batchWriters.GetLength() - 1);
            SqlStatement fka1 = wld != null ? wld.GetFactory() : null;

            if (fka1 == null || !string.Equals(fka1.GetSourceText(), fka.GetSourceText()))
            {
                BinlogSession wlN = null;
                if (fka.GetNode() != null)
                {
                    ExpressionFactory2 aTt = ExpressionFactory2.D("MySQL");
                    CommandBuilder aTu = CommandBuilder.W.H();
                    aTu.D("?");
                    aTt.I(aTu);
                    wlN = new BinlogSession(aTt.pJ(fka.GetNode()), (short)1, this.ActiveConnection);
                }
                else
                    wlN = new BinlogSession(fka.GetSourceText(), (short)1, this.ActiveConnection);

                if (this.ActiveConnection.GetSession().IsPrepared())
                    wld = (ResultWriterBase)new InsertStatementBuilder(wlN, fka);
                else
                    wld = (ResultWriterBase)new RowWriter(wlN, fka);

                // Each writer is told the catalog/schema mode through SetDone before any rows are
                // written to it.
                wld.SetDone(PacketProtocol.IsDatabaseSchema(options));
                batchWriters.Add(wld);
            }

            wld.WriteRows(dwK);
            batchCount += 1;
        }

        /// <summary>
        /// Empties the writer list and resets the count. The list object itself is kept, so
        /// ExecuteBatch afterwards returns an empty array and not the early null result.
        /// </summary>
        public void ClearBatch()
        {
            if (batchWriters != null)
            {
                batchWriters.Clear();
                batchCount = 0;
            }
        }

        /// <summary>
        /// Sends every writer's rows in order: Stop on its session, then SendCommand. The results
        /// are then flattened into one array in the order the rows were added. With writers of 2, 1
        /// and 1 rows, the slots are 0 and 1 from the first writer, 2 from the second and 3 from
        /// the third. The array is sized by batchCount, so the writers' row counts must add up to
        /// it.
        /// </summary>
        public int[] ExecuteBatch()
        {
            if (batchWriters == null)
                return new int[0];

            this.EnsureConnected(this.ActiveConnection);
            foreach (ResultWriterBase wld in batchWriters)
            {
                BinlogSession wN = wld.GetConnection();
                wN.Stop();
                wN.SendCommand(wld);
            }

            int[] numArray = new int[batchCount];
            int aInt2 = 0;
            int index1 = 0;

            while (index1 < batchWriters.GetLength())
            {
                ResultWriterBase fdu = batchWriters.GetItem(index1);

                for (int index2 = 0; index2 < fdu.GetRowCount(); ++index2)
                    numArray[aInt2 + index2] = fdu.GetPosition(index2);

                aInt2 = aInt2 + fdu.GetRowCount();
                index1 = index1 + 1;
            }

            return numArray;
        }

        /// <summary>
        /// Maps a flat row index to its writer by subtracting each writer's row count in turn. For
        /// example, with counts 2, 1 and 1, index 2 becomes index 0 of the second writer. An index
        /// outside 0 to batchCount-1, or no batch at all, gives 0.
        /// </summary>
        public int GetBatchUpdateCount(int aInt1)
        {
            if (batchWriters == null)
                return 0;

            if (aInt1 > -1 && aInt1 < batchCount)
            {
                int aInt2 = 0;
                int index = aInt1;
                while (aInt2 < batchWriters.GetLength())
                {
                    if (index < batchWriters.GetItem(aInt2).GetRowCount())
                        return batchWriters.GetItem(aInt2).GetPosition(index);
                    index -= batchWriters.GetItem(aInt2).GetRowCount();
                    aInt2++;
                }
            }
            return 0;
        }

        /// <summary>
        /// Same index walk as GetBatchUpdateCount, returning that row's error. It returns null for
        /// an out-of-range index or when no batch exists.
        /// </summary>
        public Exception GetBatchError(int aInt1)
        {
            if (batchWriters == null)
                return null;

            if (aInt1 > -1 && aInt1 < batchCount)
            {
                int aInt2 = 0;
                int index = aInt1;
                while (aInt2 < batchWriters.GetLength())
                {
                    if (index < batchWriters.GetItem(aInt2).GetRowCount())
                        return batchWriters.GetItem(aInt2).GetError(index);
                    index -= batchWriters.GetItem(aInt2).GetRowCount();
                    aInt2++;
                }
            }
            return null;
        }

        public int GetBatchCount()
        {
            int aInt = this.batchCount;
            return aInt;
        }

        /// <summary>
        /// Does nothing; no session variable is set.
        /// </summary>
        public void SetSessionVariable(string aString, string incoming)
        {
        }

        /// <summary>
        /// Returns null, so no prepared statement is created here. PrepareCall below does the same.
        /// </summary>
        public ExecutionResult PrepareStatement(string Catalog) => null;

        public ExecutionResult PrepareCall(string Catalog) => null;

        /// <summary>
        /// Switches the default database with USE. A blank name throws before anything is sent.
        /// Backticks in the name are doubled, so a`b is sent as USE `a``b`.
        /// </summary>
        public void SelectDatabase(string Catalog)
        {
            if (StringUtil2.IsBlank(Catalog))
                throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.ConnectionError, 0, "No database selected"));

            BinlogSession wlN = new BinlogSession("USE `" + Catalog.Replace("`", "``") + "`", (short)1, this.ActiveConnection);

            ResultSetCursor2 wla = (ResultSetCursor2)null;
            try
            {
                wla = wlN.GetHandler();
            }
            finally
            {
                if (wla != null)
                    wla.CloseCursor();
            }
        }

        /// <summary>
        /// Returns one PrimaryKeyInfo per column of the PRIMARY index. It inner-joins COLUMNS to
        /// STATISTICS, uses DISTINCT to fold duplicate join rows, and orders by column name, not
        /// key sequence.
        /// </summary>
        public PrimaryKeyInfo[] GetPrimaryKeys(string Catalog, string Schema, string Table)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            List<PrimaryKeyInfo> list = new List<PrimaryKeyInfo>();
            string aString = !PacketProtocol.IsDatabaseSchema(options) ? Catalog : Schema;
            if (aString == null)
            {
                aString = this.ActiveConnection.GetDatabase();
            }

            TextBuilder2 wry = new TextBuilder2();
            wry.pF("SELECT DISTINCT c.TABLE_SCHEMA AS `catalogname`, c.TABLE_NAME AS `tablename`, c.COLUMN_NAME AS `columnname`, s.SEQ_IN_INDEX AS `keyseq`, s.INDEX_NAME AS `keyname` ");
            wry.pF("FROM INFORMATION_SCHEMA.COLUMNS c INNER JOIN INFORMATION_SCHEMA.STATISTICS s ");
            wry.pF("ON s.TABLE_SCHEMA = c.TABLE_SCHEMA AND s.TABLE_NAME = c.TABLE_NAME  AND s.COLUMN_NAME = c.COLUMN_NAME ");
            // WHERE is always written. The filters, when present, are followed by "AND ", so the
            // index condition always completes the clause. A table only gives "WHERE c.TABLE_NAME
            // = 't' AND s.INDEX_NAME = 'PRIMARY' ", and no filters gives "WHERE s.INDEX_NAME =
            // 'PRIMARY' ".
            wry.pF("WHERE ");
            bool flag1 = !StringUtil2.IsBlank(Table);
            bool flag2 = !StringUtil2.IsBlank(aString);
            if (flag1 || flag2)
            {
                if (flag1)
                    wry.pF("c.TABLE_NAME = ").pF(QuoteString(Table, "'")).pF(" ");
                if (flag1 && flag2)
                    wry.pF("AND ");
                if (flag2)
                    wry.pF("c.TABLE_SCHEMA = ").pF(QuoteString(aString, "'")).pF(" ");
                wry.pF("AND ");
            }
            wry.pF("s.INDEX_NAME = 'PRIMARY' ");
            wry.pF("ORDER BY columnname");

            int index1 = 0;
            int index2 = 1;
            int index3 = 2;
            int index4 = 3;
            int index5 = 4;

            TextBuilder2 wry1 = wry;
            ResultSetCursor2 wla = (ResultSetCursor2)null;
            BinlogSession wlN = new BinlogSession(wry1.ToString(), (short)1, ActiveConnection);

            try
            {
                wla = wlN.GetHandler();

                while (wla.ReadNextRow())
                {
                    string aString1 = (string)wla.GetValueAt(index3, 16);
                    string aString2 = (string)wla.GetValueAt(index2, 16);
                    string str1 = (string)wla.GetValueAt(index1, 16);
                    // SEQ_IN_INDEX is kept as it is, starting at 1, and falls back to -1 when it
                    // does not parse.
                    short aSht = StringUtil2.NJ((string)wla.GetValueAt(index4, 16), (short)-1);
                    string aString3 = (string)wla.GetValueAt(index5, 16);
                    bool flag3 = PacketProtocol.IsDatabaseSchema(options);
                    string str2;
                    string str3;
                    if (!flag3)
                    {
                        str2 = str1;
                        str3 = null;
                    }
                    else
                    {
                        str2 = null;
                        str3 = str1;
                    }
                    list.Add(new PrimaryKeyInfo(aSht, aString3, str2, str3, aString2, aString1, null));
                }
            }
            finally
            {
                if (wla != null)
                    wla.CloseCursor();
            }
            return list.ToArray();
        }

        /// <summary>
        /// Chooses the template by the server's major version, the text before the first dot. For
        /// example, "8.0.36" gives 8 and uses foreignKeyQuery, while "5.7.44" gives 5 and uses the
        /// legacy one. axt 2 filters on the referenced side (REFERENCED_TABLE_SCHEMA and
        /// REFERENCED_TABLE_NAME); any other value filters on the referencing table's own schema
        /// and name.
        /// </summary>
        public ColumnMetadata2[] GetForeignKeys(string a, string s, string t, int axt)
        {
            this.EnsureConnected(this.ActiveConnection);

            KeyCollection2 irk1 = new KeyCollection2();
            string str1 = this.ActiveConnection.GetServerVersion();
            string str2 = StringUtil2.Nc(StringHelper.b(str1, 0, str1.IndexOf(".")), -1) >= 8 ? this.foreignKeyQuery : this.legacyForeignKeyQuery;

            BinlogSession axu = (BinlogSession)null;

            if (axt == 2)
            {
                string[] args = new string[2];
                // A blank filter becomes the literal 1, so "AND {0} AND {1}" stays valid SQL. The
                // schema comes from s in database-as-schema mode and from a otherwise.
                args[0] = PacketProtocol.IsDatabaseSchema(options) ? (StringUtil2.IsBlank(s) ? "1" : "A.REFERENCED_TABLE_SCHEMA = " + QuoteString(s, "'")) : (StringUtil2.IsBlank(a) ? "1" : "A.REFERENCED_TABLE_SCHEMA = " + QuoteString(a, "'"));
                args[1] = StringUtil2.IsBlank(t) ? "1" : "A.REFERENCED_TABLE_NAME = " + QuoteString(t, "'");
                axu = new BinlogSession(StringUtil2.lk(str2, args), (short)1, this.ActiveConnection);
            }
            else
            {
                string[] args = new string[2];
                args[0] = PacketProtocol.IsDatabaseSchema(options) ? (StringUtil2.IsBlank(s) ? "1" : "A.TABLE_SCHEMA = " + QuoteString(s, "'")) : (StringUtil2.IsBlank(a) ? "1" : "A.TABLE_SCHEMA = " + QuoteString(a, "'"));
                args[1] = StringUtil2.IsBlank(t) ? "1" : "A.TABLE_NAME = " + QuoteString(t, "'");
                axu = new BinlogSession(StringUtil2.lk(str2, args), (short)1, this.ActiveConnection);
            }

            ResultSetCursor2 smx = axu.GetHandler();
            try
            {
                while (smx.ReadNextRow())
                {
                    // Columns are read by position in the templates' select order: 0 and 1 the
                    // referenced catalog and schema, 2 and 3 the referenced table and column, 4 to
                    // 7 the referencing catalog, schema, table and column, 8 FK_NAME, 9 PK_NAME
                    // and 10 KEY_SEQ, which falls back to 1.
                    string str3 = (string)smx.ReadValue(0, 16);
                    string str4 = (string)smx.ReadValue(1, 16);
                    string index1 = (string)smx.ReadValue(4, 16);
                    string str5 = (string)smx.ReadValue(5, 16);
                    string str6 = (string)smx.ReadValue(2, 16);
                    string str7 = (string)smx.ReadValue(3, 16);
                    string str8 = (string)smx.ReadValue(6, 16);
                    string str9 = (string)smx.ReadValue(7, 16);
                    string str10 = (string)smx.ReadValue(8, 16);
                    string index2 = (string)smx.ReadValue(9, 16);
                    short aSht = StringUtil2.NJ((string)smx.ReadValue(10, 16), (short)1);
                    ColumnMetadata2 smy = new ColumnMetadata2(aSht, str3, str4, str6, str7, index1, str5, str8, str9, index2, str10, 7, null);
                    irk1.e(smy);
                }
            }
            finally
            {
                smx.CloseCursor();
            }

            return irk1.GetAllKeys();
        }

        /// <summary>
        /// A null string gives the bare SQL keyword NULL, not a quoted literal. Otherwise the text
        /// is trimmed, backslashes are doubled when the quote is "'", and each quote character is
        /// doubled. For example, " it's " becomes 'it''s', and a\b becomes 'a\\b'.
        /// </summary>
        public static string QuoteString(string a, string c)
        {
            if (a == null)
                return "NULL";
            string aString = a.Trim();
            if (c == "'")
                aString = aString.Replace("\\", "\\\\");
            return c + StringUtil2.RegexReplace(aString, c, c + c) + c;
        }

        internal static ConnectionHandler CreateConnection(ConnectionOptions bMVar, bool fry)
        {
            string str1 = Convert.ToString(bMVar.lv("server"));
            if (StringUtil2.IsBlank(str1))
                str1 = Convert.ToString(bMVar.lv("host"));
            if (StringUtil2.IsBlank(str1))
                str1 = "127.0.0.1";
            int aInt = StringUtil2.Nc(bMVar.lv("port"), 3306);
            string astring1 = Convert.ToString(bMVar.lv("database"));
            string astring2 = Convert.ToString(bMVar.lv("user"));
            string astring3 = Convert.ToString(bMVar.lv("password"));
            bool bool1 = StringUtil2.ParseBool(bMVar.lv("UseSSH"), false);
            string astring4 = Convert.ToString(bMVar.lv("SSHServer"));
            int port = StringUtil2.Nc(bMVar.lv("SSHPort"), 22);
            string astring5 = Convert.ToString(bMVar.lv("SSHUser"));
            string astring6 = Convert.ToString(bMVar.lv("SSHPassword"));
            string astring7 = Convert.ToString(bMVar.lv("SSHServerFingerPrint"));

            ConnectionHandler wly = new ConnectionHandler(bMVar, str1, aInt, astring1, astring2, astring3, bool1, astring4, port, astring5, astring6, astring7, fry);
            foreach (string str3 in bMVar.hd())
                wly.ApplySetting(str3, Convert.ToString(bMVar.lv(str3)));

            string str2 = Convert.ToString(bMVar.lv("NetWriteTimeout"));
            if (!StringUtil2.IsBlank(str2))
                wly.ApplySetting("net_write_timeout", str2 ?? "");

            string str4 = Convert.ToString(bMVar.lv("MaxBytesInFlight"));
            if (!StringUtil2.IsBlank(str4))
                wly.ApplySetting("max_bytes_in_flight", str4 ?? "");

            return wly;
        }

        /// <summary>
        /// Used for servers not newer than 5.5.3. The parameter list comes from the handler's
        /// GetProcedureMetadata, not from INFORMATION_SCHEMA. Sizes come from
        /// PacketProtocol.GetColumnDimensions and the type code from PacketCodec.MapToProtocolType,
        /// using tinyInt1Type. Each name is qualified as routine.parameter, and ordinals start at
        /// 0.
        /// </summary>
        protected internal ParameterInfo2[] GetRoutineParameters(string venue, string spec, string pHI, bool soh)
        {
            string aString1 = !PacketProtocol.IsDatabaseSchema(options) ? venue : spec;
            if (aString1 == null)
            {
                aString1 = this.ActiveConnection.GetDatabase();
            }

            ItemList2<ParameterInfo2> list = new ItemList2<ParameterInfo2>();

            string str1 = !soh ? "PROCEDURE" : "FUNCTION";
            ResultList<QueryParameter2> wdl = this.ActiveConnection.GetProcedureMetadata(ColumnInfo.O(aString1, (string)null, pHI).QT(), str1);

            int num = 0;
            string ins = aString1;
            foreach (QueryParameter2 wlP in wdl)
            {
                string aString2 = wlP.GetName();

                string aString3;
                string aString4;
                if (PacketProtocol.IsDatabaseSchema(options))
                {
                    aString3 = (string)null;
                    aString4 = ins;
                }
                else
                {
                    aString3 = ins;
                    aString4 = (string)null;
                }

                string aString5 = pHI;

                int index1 = 1;
                // Translates the metadata's position value into the direction code: 1 stays 1, 2
                // becomes 4, 3 becomes 2, 6 becomes 5, and any other value keeps the default 1.
                switch (wlP.GetPosition())
                {
                    case 1:
                        index1 = 1;
                        break;
                    case 2:
                        index1 = 4;
                        break;
                    case 3:
                        index1 = 2;
                        break;
                    case 6:
                        index1 = 5;
                        break;
                }

                string aString6 = wlP.GetTypeName();
                string charset = wlP.GetCharacterSet();
                string collation = wlP.GetCollation();

                int[] numArray = PacketProtocol.GetColumnDimensions(aString6, charset, collation, wlP.GetExtraInfo());
                int aInt3 = numArray[0];
                int aInt4 = numArray[1];
                int aInt5 = numArray[2];

                int aInt6 = PacketCodec.MapToProtocolType(wlP.GetTypeCode(), this.tinyInt1Type, aInt3);

                ParameterInfo2 soF = new ParameterInfo2(num++, pHI + "." + aString2, aString3, aString4, aString5, aString2, index1, aInt6, aInt3, aInt4, aInt5, true, false, aString6, (string)null, (IList<string>)null);
                list.Add(soF);
            }

            return list.ToTypedArray(typeof(ParameterInfo2));
        }

        /// <summary>
        /// Runs SHOW DATABASES and collects the first column of each row in server order. Only
        /// EnsureOpen is checked here; the callers run EnsureConnected first.
        /// </summary>
        private NamedValueSet[] ListDatabases()
        {
            this.EnsureOpen();

            BinlogSession wlN = new BinlogSession("SHOW DATABASES", (short)1, ActiveConnection);

            ResultSetCursor2 wla = (ResultSetCursor2)null;
            try
            {
                wla = wlN.GetHandler();

                ItemList2<string> myx = new ItemList2<string>();

                while (wla.ReadNextRow())
                {
                    string index = (string)wla.GetValueAt(0, 16);
                    myx.Add(index);
                }

                return NamedValueSet.FromNames(myx.ToTypedArray(typeof(string)));
            }
            finally
            {
                wla?.CloseCursor();
            }
        }

        /// <summary>
        /// Sends an execute packet for prepared statement id dfJ, with parameters encoded in the
        /// session's client encoding, and wraps the reply in a buffered cursor after reading its
        /// header. The three cursor switches are copied from the connection's settings. The soR
        /// argument is not read.
        /// </summary>
        private ExecutionResult ExecutePrepared(ConnectionHandler connection, int dfJ, ParameterCollection dfI, ColumnDefinition[] soR)
        {
            CharsetRegistry aTq = connection.GetSession();
            ProtocolSession2 aTr = aTq.GetConnection();

            BufferWriter inPacket = (BufferWriter)new TokenWriter();
            PacketCodec.WriteExecuteStatement(inPacket, dfJ, dfI, aTq.GetClientEncoding());

            byte[] recPacket = PacketCodec.FramePacket(inPacket.FW(), (byte)0);
            PacketQueue packet = aTr.ResetAndRead(recPacket, true);
            if (packet == null)
                throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("No expected response packet from server.", new object[0]).c(ErrorCode.ConnectionError).b(0).b());

            ResultSetCursor2 wla = new ResultSetCursor2(null, connection);
            wla.Initialize(connection.GetSession(), packet);
            wla.ReadResultHeader();
            wla.SetBuffered(true);
            wla.SetEnableBinary(connection.GetZeroDatesToNull());
            wla.SetStrictMode(connection.GetReplaceInvalidDates());
            wla.SetIncludeWarnings(connection.GetConvertDateTimeToGmt());

            return (ExecutionResult)wla;
        }

        /// <summary>
        /// Executes a prepared non-query. For an OK reply with at least one affected row, it
        /// returns a reader with the field count, the column definitions (looked up from boH when
        /// not passed in) and the affected-row count as text. An OK reply with no affected rows
        /// returns a reader with only the field count. An error reply throws, and any other first
        /// byte returns null.
        /// </summary>
        private ExecutionResult ExecutePreparedUpdate(ConnectionHandler connection, int dfJ, ParameterCollection dfI, ColumnInfo boH, ColumnDefinition[] soR)
        {
            CharsetRegistry session = connection.GetSession();
            ProtocolSession2 soV = session.GetConnection();

            BufferWriter inPacket = (BufferWriter)new TokenWriter();
            PacketCodec.WriteExecuteStatement(inPacket, dfJ, dfI, session.GetClientEncoding());

            byte[] recPacket = PacketCodec.FramePacket(inPacket.FW(), (byte)0);
            PacketQueue packet = soV.ResetAndRead(recPacket, true);
            if (packet == null)
                throw ExceptionFactory.CreateDefaultError(MessageTranslator.CreateException("No expected response packet from server.", new object[0]).c(ErrorCode.ConnectionError).b(0).b());

            byte[] numArray2 = packet.ReadChunk(true);
            if (PacketCodec.ReadCommandByte(numArray2) == 0)
            {
                OkPacket wM = PacketCodec.ReadOkPacket((IPacketReader)new PacketReader(numArray2), session.GetFlags(), session.GetServerEncoding());

                if (wM.GetAffectedRows() > 0L)
                {
                    if (boH != null && soR == null)
                        soR = this.options.WQ(boH.V(), boH.n(), boH.H());

                    return (ExecutionResult)new ResultSetReader(wM.GetFieldCount(), soR != null ? new ColumnCollection(soR) : (ColumnCollection)null, wM.GetAffectedRows() + "");
                }
                else
                    return (ExecutionResult)new ResultSetReader(wM.GetFieldCount());
            }

            if (PacketCodec.ReadCommandByte(numArray2) == 255)
            {
                ErrorPacket wzP = PacketCodec.ReadHandshake((IPacketReader)new PacketReader(numArray2), session.GetFlags(), session.GetServerEncoding());
                // ThrowIfFailed runs first. If it does not throw, the packet's display text
                // becomes a connection error, so an error reply never returns normally.
                wzP.ThrowIfFailed();
                throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.ConnectionError, 0, wzP.ToDisplayString()));
            }

            return null;
        }

        /// <summary>
        /// Sends each argument to the session in collection order. TextValue entries are sent as
        /// user-variable names, entries with q() equal to 1 go through SendInitDb, and the rest are
        /// formatted as text with a type code. Dates use ActiveConnection's time-zone converter. A
        /// null collection binds nothing.
        /// </summary>
        private void BindQueryParameters(BinlogSession wlN, ParameterCollection dwK)
        {
            if (dwK != null)
            {
                ItemEnumerator<ArgumentValue> enumerator = dwK.M();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        ArgumentValue aFcX = enumerator.Current;
                        if (aFcX is TextValue)
                        {
                            wlN.SendText(aFcX.e());
                        }
                        else if (aFcX.q() == 1)
                        {
                            wlN.SendInitDb(aFcX.e());
                        }
                        else
                        {
                            string mg = (string)null;
                            if (aFcX.A() is MySqlDateTime)
                            {
                                TimeZoneConverter wqN = this.ActiveConnection.GetSession().GetConverter();
                                MySqlDateTime aUp = (MySqlDateTime)aFcX.A();
                                mg = DateTimeHelper.FormatTimeValue(aUp, wqN);
                            }
                            else if (aFcX.A() is DataValue)
                            {
                                DataValue interval = (DataValue)aFcX.A();
                                mg = interval.ToString();
                            }
                            else
                                mg = aFcX.U();

                            // The default code is 254, which is kept for null values. Otherwise
                            // b() selects the code: 3 gives 16, 14 gives 1, 10 gives 2, 11 gives
                            // 3, 12 gives 8, and 1 gives 252 with the text wrapped as a hex
                            // literal, so ABCD is sent as X'ABCD'.
                            short fwdType = 254;
                            if (mg != null)
                            {
                                int index = aFcX.b();
                                if (index == 3)
                                {
                                    fwdType = 16;
                                }
                                else if (index == 14)
                                {
                                    fwdType = 1;
                                }
                                else if (index == 10)
                                {
                                    fwdType = 2;
                                }
                                else if (index == 11)
                                {
                                    fwdType = 3;
                                }
                                else if (index == 12)
                                {
                                    fwdType = 8;
                                }
                                else if (index == 1)
                                {
                                    fwdType = 252;
                                    mg = "X'" + mg + "'";
                                }
                            }
                            wlN.SendRequest(aFcX.e(), (int)fwdType, mg);
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                        ((IDisposable)enumerator).Dispose();
                }
            }
        }

        /// <summary>
        /// Binds the caller's values to the declared procedure parameters. Caller names are indexed
        /// in upper case for the first num entries. Declared parameters with b() equal to 4 are
        /// sent by name through SendInitDb and get no value. The others take the caller's value
        /// with the same name, matched without regard to case, or the value at the same position
        /// when no name matches.
        /// </summary>
        private void BindProcedureParameters(BinlogSession wlN, ParameterInfo2[] soS, ParameterCollection dwK)
        {
            if (dwK != null)
            {
                int num = soS == null ? 0 : soS.Length;

                NameDictionary<string, int> dictStrToId = new NameDictionary<string, int>();
                for (int index = 0; index < num; ++index)
                {
                    string aString = dwK.w(index).e();

                    dictStrToId.e(aString.ToUpper(), index);
                }

                for (int index = 0; index < num; ++index)
                {
                    ParameterInfo2 obj = soS[index];

                    if (obj.b() == 4)
                    {
                        wlN.SendInitDb(obj.M());

                        continue;
                    }

                    string aString = obj.M();
                    int id = index;
                    if (dictStrToId.ContainsKey(aString.ToUpper()))
                        id = dictStrToId.e(aString.ToUpper());

                    ArgumentValue aFcx = dwK.w(id);

                    if (aFcx is TextValue)
                    {
                        wlN.SendText(aFcx.e());
                    }
                    else
                    {
                        string mg = (string)null;
                        if (aFcx.A() is MySqlDateTime)
                        {
                            TimeZoneConverter wqN = this.ActiveConnection.GetSession().GetConverter();
                            MySqlDateTime aUp = (MySqlDateTime)aFcx.A();
                            mg = DateTimeHelper.FormatTimeValue(aUp, wqN);
                        }
                        else if (aFcx.A() is DataValue)
                        {
                            DataValue interval = (DataValue)aFcx.A();
                            mg = interval.ToString();
                        }
                        else
                            mg = aFcx.U();

                        // Text values default to code 254. A declared BOOLEAN type switches to 16,
                        // and a DATETIME value is reparsed and re-emitted as "yyyy-MM-dd HH:mm:ss"
                        // while keeping 254.
                        short fwdType = 254;
                        if (mg != null)
                        {
                            string aString1 = obj.X();
                            if (StringHelper.w(aString1, "BOOLEAN"))
                            {
                                fwdType = 16;
                            }
                            else if (StringHelper.w(aString1, "DATETIME"))
                            {
                                MySqlDateTime aUp = MySqlDateTime.e(mg);
                                mg = aUp.Rk("yyyy-MM-dd HH:mm:ss");
                            }
                        }

                        wlN.SendRequest(obj.M(), (int)fwdType, mg);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a procedure name from raw call text. An optional leading "{" and then an optional
        /// CALL keyword are skipped before CallParser reads the name. The schema falls back from
        /// n() to V() through StringUtil2.No, and then to the current database when both are null.
        /// </summary>
        private ColumnInfo ParseProcedureName(string str)
        {
            SqlTokenizer tokenizer = new SqlTokenizer(str);
            SqlToken token = tokenizer.b();
            if (token.c("{"))
            {
                tokenizer.K();
                token = tokenizer.b();
            }
            if (token.c("CALL"))
            {
                tokenizer.K();
            }

            ColumnInfo aTj2 = CallParser.L(tokenizer);
            string schema = StringUtil2.No(aTj2.n(), aTj2.V());
            string name = aTj2.H();
            if (schema == null)
            {
                schema = this.ActiveConnection.GetDatabase();
            }

            return ColumnInfo.O(schema, (string)null, name).QT();
        }

        /// <summary>
        /// The special name SYS_COM_BINLOG_DUMP returns fixed columns from BinlogDownloader.
        /// Servers not newer than 5.5.3 use GetRoutineParameters. Newer servers query
        /// information_schema.parameters ordered by position; from 5.6.0 the query also selects
        /// DATETIME_PRECISION at position 9, which is read only then.
        /// </summary>
        private ParameterInfo2[] GetRoutineParametersFromSchema(string venue, string spec, string a, bool soh)
        {
            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            if (a.Equals("SYS_COM_BINLOG_DUMP"))
            {
                return BinlogDownloader.GetColumns2();
            }

            if (!this.ActiveConnection.IsServerVersionNewer(5, 5, 3))
            {
                return this.GetRoutineParameters(venue, spec, a, soh);
            }

            bool flag = false;
            if (this.ActiveConnection.IsServerVersionNewer(5, 6, 0))
            {
                flag = true;
            }

            this.EnsureOpen();
            this.EnsureConnected(this.ActiveConnection);

            string aString1 = !PacketProtocol.IsDatabaseSchema(options) ? venue : spec;
            if (aString1 == null)
            {
                aString1 = this.ActiveConnection.GetDatabase();
            }

            TextBuilder2 sql = new TextBuilder2();
            sql.pF("SELECT `p`.`SPECIFIC_SCHEMA` AS `catalogname`, `p`.`SPECIFIC_NAME` AS `procname`, `p`.`PARAMETER_NAME` AS `parametername`, `p`.`PARAMETER_MODE` AS `parametermode`, `p`.`DATA_TYPE` AS `datatype`, `p`.`DTD_IDENTIFIER` AS `datatypename`, `p`.`CHARACTER_MAXIMUM_LENGTH` AS `charactermaximumlength`, `p`.`NUMERIC_PRECISION` AS `numericprecision`, `p`.`NUMERIC_SCALE` AS `numericscale`");
            if (flag)
            {
                sql.pF(", `p`.`DATETIME_PRECISION` AS `datetimeprecision`");
            }
            sql.pF(" FROM `information_schema`.`parameters` AS `p`");
            sql.pF(" WHERE");
            if (soh)
            {
                sql.pF(" `p`.`ROUTINE_TYPE`='FUNCTION'");
            }
            else
            {
                sql.pF(" `p`.`ROUTINE_TYPE`='PROCEDURE'");
            }
            sql.pF(" AND `p`.`SPECIFIC_NAME`=").pF(QuoteString(a, "'"));
            if (!StringUtil2.IsBlank(aString1))
            {
                sql.pF(" AND `p`.`SPECIFIC_SCHEMA`=").pF(QuoteString(aString1, "'"));
            }
            sql.pF(" ORDER BY `p`.`ORDINAL_POSITION`");

            int index1 = 0;
            int index2 = 1;
            int index3 = 2;
            int index4 = 3;
            int index5 = 4;
            int index6 = 5;
            int index7 = 6;
            int index8 = 7;
            int index9 = 8;
            int index10 = 9;
            TextBuilder2 wry2 = sql;
            ResultSetCursor2 wla = (ResultSetCursor2)null;
            BinlogSession wlN = new BinlogSession(wry2.ToString(), (short)1, ActiveConnection);
            try
            {
                wla = wlN.GetHandler();
                List<ParameterInfo2> atb = new List<ParameterInfo2>();
                int num1 = 0;
                bool[] upper = new bool[1];

                while (wla.ReadNextRow())
                {
                    // DTD_IDENTIFIER, the full type text, is uppercased for the UNSIGNED and "(1)"
                    // checks. DATA_TYPE is uppercased before parsing and lowercased again for the
                    // SystemDataType entry.
                    string asrcStr = ((string)wla.GetValueAt(index6, 16)).ToUpper();
                    string astring = ((string)wla.GetValueAt(index5, 16)).ToUpper();
                    int systemDataType = PacketCodec.ParseSqlType(astring, upper);
                    bool flag1 = asrcStr.IndexOf("UNSIGNED") > -1;
                    string aString7 = astring.ToLower();
                    string index11 = (string)wla.GetValueAt(index3, 16);
                    string index12 = (string)wla.GetValueAt(index2, 16);
                    string index13 = (string)wla.GetValueAt(index1, 16);
                    string aString2 = !PacketProtocol.IsDatabaseSchema(options) ? index13 : null;
                    string aString3 = !PacketProtocol.IsDatabaseSchema(options) ? null : index13;

                    int aInt6 = 0;
                    if (flag)
                    {
                        aInt6 = StringUtil2.Nc((string)wla.GetValueAt(index10, 16), -1);
                    }

                    // Precision defaults to -1, scale to 0 and character length to -1 when the
                    // text does not parse. The switch below overwrites them for many type codes.
                    int aInt7 = StringUtil2.Nc((string)wla.GetValueAt(index8, 16), -1);
                    int aInt8 = StringUtil2.Nc((string)wla.GetValueAt(index9, 16), 0);
                    int aInt9 = StringUtil2.Nc((string)wla.GetValueAt(index7, 16), -1);

                    int num3;
                    int aInt1;
                    // Follows the GetColumns mapping but uses fixed display sizes for more types:
                    // 5 for code 2, 10 for code 3, 19 for code 8, and 7 with type 11 for code 9.
                    // Temporal scale comes from DATETIME_PRECISION on 5.6.0 and newer servers and
                    // is 0 otherwise.
                    switch (systemDataType)
                    {
                        case 0:
                        case 246:
                            num3 = 7;
                            aInt1 = aInt7;
                            break;
                        case 1:
                            aInt1 = aInt7;
                            bool oneDigit = !flag1 && !StringUtil2.IsBlank(asrcStr) ? asrcStr.EndsWith("(1)") : false;
                            if ((StringUtil2.ContainsItem(tinyInt1Type, "BOOLEAN") || StringUtil2.ContainsItem(tinyInt1Type, "BIT")) && oneDigit)
                                num3 = 3;
                            else
                                num3 = 14;
                            break;
                        case 2:
                            num3 = 10;
                            aInt1 = 5;
                            break;
                        case 3:
                            num3 = 11;
                            aInt1 = 10;
                            break;
                        case 4:
                            num3 = 15;
                            aInt1 = aInt7;
                            if (aInt8 >= 31)
                                aInt8 = -1;
                            break;
                        case 5:
                            num3 = 8;
                            aInt1 = aInt7;
                            if (aInt8 >= 31)
                                aInt8 = -1;
                            break;
                        case 7:
                        case 12:
                        case 17:
                        case 18:
                            num3 = 6;
                            aInt1 = 19;
                            aInt7 = 19;
                            aInt8 = flag ? aInt6 : 0;
                            break;
                        case 8:
                            num3 = 12;
                            aInt1 = 19;
                            break;
                        case 9:
                            num3 = 11;
                            aInt1 = 7;
                            break;
                        case 10:
                        case 14:
                            num3 = 5;
                            aInt1 = 10;
                            aInt7 = 10;
                            aInt8 = 0;
                            break;
                        case 11:
                        case 19:
                            num3 = 17;
                            aInt1 = 8;
                            aInt7 = 8;
                            aInt8 = flag ? aInt6 : 0;
                            break;
                        case 13:
                            num3 = 5;
                            aInt1 = 0;
                            aInt7 = 0;
                            aInt8 = 0;
                            break;
                        // For code 16, a missing precision or scale becomes 0 instead of staying
                        // -1, and the type is always 3.
                        case 16:
                            num3 = 3;
                            if (aInt7 == -1)
                                aInt7 = 0;
                            aInt1 = aInt7;
                            if (aInt8 == -1)
                                aInt8 = 0;
                            break;
                        case 247:
                        case 248:
                            num3 = 16;
                            aInt1 = aInt9;
                            aInt7 = aInt9;
                            aInt8 = 0;
                            break;
                        case 249:
                        case 253:
                        case 254:
                            num3 = upper[0] ? 1 : 16;
                            aInt1 = aInt9;
                            aInt7 = aInt9;
                            aInt8 = 0;
                            break;
                        case 250:
                            num3 = upper[0] ? 1 : 16;
                            aInt1 = aInt9;
                            aInt7 = aInt9;
                            if (aInt7 <= -1)
                            {
                                aInt1 = 16777215;
                                aInt7 = 16777215;
                            }
                            aInt8 = 0;
                            break;
                        case 251:
                            num3 = upper[0] ? 1 : 16;
                            aInt1 = aInt9;
                            aInt7 = aInt9;
                            if (aInt7 <= -1)
                            {
                                aInt1 = int.MaxValue;
                                aInt7 = int.MaxValue;
                            }
                            aInt8 = 0;
                            break;
                        case 252:
                            num3 = upper[0] ? 1 : 16;
                            aInt1 = aInt9;
                            aInt7 = aInt9;
                            if (aInt7 <= -1)
                            {
                                aInt1 = (int)ushort.MaxValue;
                                aInt7 = (int)ushort.MaxValue;
                            }
                            aInt8 = 0;
                            break;
                        case 255:
                            num3 = 1;
                            aInt1 = 25;
                            aInt7 = 25;
                            aInt8 = 0;
                            break;
                        default:
                            num3 = 13;
                            aInt1 = 0;
                            aInt7 = 0;
                            aInt8 = 0;
                            break;
                    }

                    string str2 = (string)wla.GetValueAt(index4, 16);
                    // The mode text becomes a direction code through GetParameterDirection.
                    int num19 = this.GetParameterDirection(str2);
                    // Procedure parameters are numbered from 1 and function parameters from 0. For
                    // example, a procedure with two parameters gives 1 and 2, and a function with
                    // two gives 0 and 1.
                    if (!soh && num1 == 0)
                        ++num1;
                    List<string> soN = new List<string>();
                    soN.Add("SystemDataType");
                    soN.Add(aString7);
                    int index20 = num1++;

                    atb.Add(new ParameterInfo2(index20, a + "." + index11, aString2, aString3, index12, index11, num19, num3, aInt1, aInt7, aInt8, true, false, aString7, (string)null, (IList<string>)soN));
                }
                return atb.ToArray();
            }
            finally
            {
                wla?.CloseCursor();
            }
        }

        /// <summary>
        /// A null mode gives 5. Otherwise the checks for "IN", "OUT" and "INOUT" run in that order,
        /// the first match wins, and no match gives 1.
        /// </summary>
        private int GetParameterDirection(string str)
        {
            if (str == null)
                return 5;
            if (StringUtil2.ContainsItem(str, "IN"))
                return 1;
            if (StringUtil2.ContainsItem(str, "OUT"))
                return 4;
            return StringUtil2.ContainsItem(str, "INOUT") ? 2 : 1;
        }

        /// <summary>
        /// Runs select version() and logs the result at level 3 when a logger exists. Any failure,
        /// including the "no row" case, is rethrown as a retry-type connection error carrying the
        /// original message. The cursor and session are closed either way.
        /// </summary>
        private void CheckVersion(ConnectionHandler aTbVar)
        {
            BinlogSession wlN = (BinlogSession)null;
            ResultSetCursor2 wla = (ResultSetCursor2)null;

            try
            {
                wlN = new BinlogSession("select version()", (short)1, aTbVar);
                wla = wlN.GetHandler();
                if (!wla.ReadNextRow())
                    throw ExceptionFactory.CreateDefaultError(new ErrorReport(ErrorCode.ConnectionError, 0, "Check version failed."));

                string aString = (string)wla.GetValue(0);
                if (aTbVar != null && aTbVar.GetLogger() != null)
                {
                    aTbVar.GetLogger().G(3, "testConnection", "Connection tested successfully, version: " + aString);
                }
            }
            catch (Exception ex)
            {
                throw RetryErrorHelper.CreateDefaultError(new ErrorReport(ErrorCode.ConnectionError, 0, "Test connection failed, error:" + StringUtil2.GetExceptionMessage(ex)));
            }
            finally
            {
                wla?.CloseCursor();
                wlN?.Close();
            }
        }

        /// <summary>
        /// Reads the column at position aInt, which is COLUMN_TYPE in GetColumns, and parses the
        /// text between the parentheses. For example, DATETIME(6) gives 6, DATETIME gives 0, and
        /// non-numeric text inside the parentheses gives -1. A '(' at position 0 counts as no
        /// parentheses.
        /// </summary>
        private int GetFractionalPrecision(ResultSetCursor2 atB, int aInt)
        {
            string str1 = (string)atB.GetValueAt(aInt, 16);
            if (str1.IndexOf('(') > 0)
            {
                string aString = StringHelper.b(str1, str1.IndexOf('(') + 1, str1.IndexOf(')'));
                return StringUtil2.Nc(aString, -1);
            }
            else
                return 0;
        }

        /// <summary>
        /// Only exceptions that RetryErrorHelper accepts lead to a reconnect. It runs Close and
        /// then Open; if either throws, the error is logged at level 3 and false is returned. A
        /// true result means Open returned without throwing, which also happens when Open returns
        /// early because an Azure token is pending.
        /// </summary>
        public bool ShouldRetry(Exception ex)
        {
            if (!RetryErrorHelper.IsRetryException(ex))
                return false;

            try
            {
                this.Close();
            }
            catch (Exception ex2)
            {
                if (this.options != null && this.options.hi() != null)
                    this.options.hi().dd(3, LogEntry.SourceGeneral, "[RETRY] Failed to disconnect, error: " + StringUtil2.GetExceptionMessage(ex2), new object[0]);
                return false;
            }

            try
            {
                this.Open();
            }
            catch (Exception ex2)
            {
                if (this.options != null && this.options.hi() != null)
                    this.options.hi().dd(3, LogEntry.SourceGeneral, "[RETRY] Failed to connect, error: " + StringUtil2.GetExceptionMessage(ex2), new object[0]);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Does nothing with the exception.
        /// </summary>
        public void OnException(Exception ex)
        {
        }

        /// <summary>
        /// Carries the timer entry into the TimerCallback created in ScheduleQueryTimeout. Expire
        /// matches the callback signature, ignores its state argument and calls TriggerKill on the
        /// entry.
        /// </summary>
        private sealed class KeepAliveState
        {
            public KillQueryTimer Entry;

            public KeepAliveState()
            {
            }

            public void Expire(object state) => this.Entry.TriggerKill();
        }
    }
}
