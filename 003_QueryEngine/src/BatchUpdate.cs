/*
 * Stages rows for a target table in a companion table whose name is the target's name plus
 * "_TEMP", then moves the staged rows into the target. BatchProcessor opens its own connection and
 * builds column, INSERT and UPDATE fragments from its column list. Each row passed to AddRow is
 * buffered in a DataTable, and a DbDataAdapter writes that table to the staging table in
 * transactions of CommitInterval rows; FinishBatch writes whatever is left. MergeIntoTarget then
 * copies the staged rows into the target and drops the staging table. It uses a plain INSERT ...
 * SELECT when there are no key columns; otherwise it uses the provider's merge statement or a
 * key-set comparison with per-row INSERT or UPDATE. QueryFactory is an execution context whose
 * metadata members return empty results and whose CreateWriter runs queries through a
 * DatabaseConnection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.VisualBasic;

namespace QueryEngine
{
    /// <summary>
    /// The members depend on a fixed sequence. Execute sets up the connection, adapter and staging
    /// table. AddRow is called once per row and calls FinishBatch itself after the last row.
    /// MergeIntoTarget then moves the staged rows and closes everything. Connection, transaction,
    /// adapter and buffer are held in fields, so one instance handles one pass at a time.
    /// </summary>
    class BatchProcessor
    {
        public string SourceTable = null;
        public string TempTable = null;
        public ResultList<string> ColumnNames = null;
        /// <summary>
        /// Cleared when Execute finds a leftover staging table and when MergeIntoTarget fails.
        /// </summary>
        public bool Succeeded = true;
        /// <summary>
        /// Recomputed by each Initialize from the server version. When false, MergeIntoTarget takes
        /// the row-by-row path even if the provider returns merge SQL.
        /// </summary>
        public bool SupportsMerge = true;
        public bool IsOpen = false;
        public bool IsMergeMode = false;
        /// <summary>
        /// Positions, in column order, of the columns whose SU() is true; filled by
        /// BuildStatements. An empty array makes MergeIntoTarget append with INSERT ... SELECT
        /// instead of merging.
        /// </summary>
        public int[] KeyIndexes = null;
        public string[] KeyColumnNames = null;

        /// <summary>
        /// Holds the " SET ... WHERE ..." tail. Non-key columns take parameter numbers first and
        /// key columns continue the count. Only MergeWithoutUpsert uses it.
        /// </summary>
        private String updateAssignments = null;
        /// <summary>
        /// Holds the "(columns) VALUES (parameters)" tail. It serves both the staging insert and
        /// the target insert, so both tables are written in the same column order.
        /// </summary>
        private String insertValues = null;
        private String insertSql = null;
        private String updateSql = null;

        private String columnList = null;
        private System.Data.IDataReader reader = null;
        private String parameterPrefix = null;

        private string connectionString = null;

        private DatabaseProvider provider = null;

        private DbConnection dbConnection = null;
        private int batchSize = 100;
        private int commandTimeout = 300;

        /// <summary>
        /// Rows added since the last Initialize; it decides the commit points. MergeWithoutUpsert
        /// resets it to zero.
        /// </summary>
        private long rowCount = 0;

        /// <summary>
        /// Rows per transaction, overwritten in Initialize from the options. It must be non-zero,
        /// since AddRow and FinishBatch take rowCount modulo this value.
        /// </summary>
        public int CommitInterval = 50000;

        private IAuditLog log = null;
        /// <summary>
        /// The one open transaction shared by ExecuteStatement, the adapter's commands and the
        /// merge commands. It is null between a commit and the next begin.
        /// </summary>
        public DbTransaction Transaction = null;

        private DbDataAdapter adapter = null;

        private ColumnInfo[] columns;
        private DatabaseConnection connection;
        private ISqlExpression sourceExpression = null;
        private TableSchema tableSchema = null;

        /// <summary>
        /// While true, the next AddRow or BindParameters call rebuilds tableSchema from the current
        /// row or reader.
        /// </summary>
        private bool resetSchema;
        /// <summary>
        /// Buffer of rows not yet sent to the staging table. FillSchema gives it the staging
        /// table's column layout.
        /// </summary>
        private DataTable dataTable = null;

        /// <summary>
        /// Only stores its inputs and derives the staging name, e.g. target "Orders" gives
        /// "Orders_TEMP". No connection is opened here.
        /// </summary>
        public BatchProcessor(DatabaseConnection database, ColumnInfo[] columnInfos, ISqlExpression source)
        {
            this.connection = database;
            this.columns = columnInfos;
            this.SourceTable = source.I();
            this.TempTable = this.SourceTable + "_TEMP";
            return;
        }

        public void Execute(ISqlExpression expression)
        {
            this.resetSchema = true;
            // A staging table found here (connection.f true) counts as left over from an earlier
            // pass. A connection is opened without creating tables so that the leftover can be
            // dealt with first.
            if (this.connection.f(this.TempTable))
            {
                this.Initialize(false);
                this.Succeeded = false;
                this.IsMergeMode = true;
                if (this.connection.f(this.SourceTable))
                {
                    // When the options ask to drop existing data or truncate, the leftover staged
                    // rows are discarded instead of merged.
                    if (this.connection.o().GetDropExisting() || this.connection.o().GetWithTruncate())
                    {
                        this.DropTempTable(this.TempTable);
                    }
                    else
                    {
                        // Force is needed because the Initialize(false) just above set rowCount to
                        // zero; without it MergeIntoTarget would skip the merge and only drop the
                        // staging table.
                        this.MergeIntoTarget(true);
                    }
                }
            }
            // Opens a connection again and recreates the staging table empty, since
            // CreateTempTable drops any existing one first.
            this.Initialize(true);
            this.sourceExpression = expression;
            return;
        }

        /// <summary>
        /// Order matters here. provider and parameterPrefix are read before BuildStatements, which
        /// uses both. The connection is opened before the version check, which reads ServerVersion
        /// from it. With createTables false, no adapter or DataTable is created, so AddRow and
        /// SetTransaction need an earlier Initialize(true).
        /// </summary>
        private void Initialize(bool createTables)
        {
            this.log = this.connection.brt;
            this.provider = this.connection.D().IK();
            this.connectionString = this.connection.D().I();
            this.parameterPrefix = this.connection.D().IC();
            this.batchSize = this.connection.o().GetBatchSize();
            this.commandTimeout = this.connection.o().GetCommandTimeout();

            this.dbConnection = provider.CreateConnection2(connectionString);
            this.CommitInterval = this.connection.o().GetTransactionSize();



            this.dbConnection.Open();
            this.SupportsMerge = this.IsServerVersionSupported();

            this.BuildStatements();
            this.rowCount = 0;
            this.IsOpen = true;

            if (createTables)
            {
                // The staging table must exist before FillSchema below reads its layout through
                // the adapter.
                this.CreateTempTable(this.connection.o().GetAlterSchema());

                this.insertSql = "INSERT INTO " + provider.EscapeIdentifier(this.TempTable) + this.insertValues;

                string text1 = provider.GetDefaultProviderName();

                if (text1 == "Community.CsharpSqlite.SQLiteClient.SqliteConnection")
                {
                    adapter = ProviderRegistry.l.CreateDataAdapter();
                }
                else
                {

                    adapter = System.Data.Common.DbProviderFactories.GetFactory(text1).CreateDataAdapter();
                }
                // Adapters that reject batching throw here. The failure is only logged, and the
                // adapter keeps its default of one statement per row.
                try
                {
                    adapter.UpdateBatchSize = this.batchSize;
                }
                catch (System.Exception ep)
                {
                    this.log.WriteTrace("Batch Processor: Cache server or cache driver does not support batch operations. Using single statements.", 1);
                }

                this.adapter.SelectCommand = dbConnection.CreateCommand();
                // Gives FillSchema the staging table's columns, in the same order as the insert
                // parameters.
                this.adapter.SelectCommand.CommandText = "SELECT " + columnList + " FROM " + provider.QuoteIdentifier(TempTable);
                this.adapter.SelectCommand.CommandTimeout = commandTimeout;           

                this.adapter.InsertCommand = dbConnection.CreateCommand();
                this.adapter.InsertCommand.CommandText = insertSql;
                // Batching requires UpdatedRowSource None or OutputParameters; None also skips
                // reading values back after each insert.
                this.adapter.InsertCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;
                this.adapter.InsertCommand.CommandTimeout = commandTimeout;

               
                // Parameters are created without values (last argument false). Each gets a
                // SourceColumn from ColumnNames, so adapter.Update fills them per row from the
                // matching DataTable column.
                this.BindParameters(null, adapter.InsertCommand, true, null, false);

                this.dataTable = new DataTable();
                this.adapter.FillSchema(this.dataTable, SchemaType.Source);

                // MaxLength -1 turns off the DataTable's length check on every column, so values
                // longer than the reported width can still be added.
                if (this.provider is SqliteCSharpProvider)
                {
                    int j2 = 0;
                    while (j2 < this.dataTable.Columns.Count)
                    {
                        this.dataTable.Columns[j2].MaxLength = -1;
                        j2++;
                    }
                }
            }
            return;
        } // End of BatchProcessor.Initialize

        /// <summary>
        /// Compares only the first two parts that MetadataHelper.w yields for the server's reported
        /// version and for the provider's minimum, with "." as separator. A higher first part
        /// passes, and an equal first part falls to the second. No minimum, or any exception (for
        /// example a version with only one part), gives false.
        /// </summary>
        private bool IsServerVersionSupported()
        {
            bool isUpdateable;
            try
            {
                string serverVersion1 = this.provider.GetMinimumVersion();
                if (serverVersion1 == null)
                {
                    isUpdateable = false;
                }
                else
                {
                    object obj2 = null;
                    string actualVersion1 = dbConnection.ServerVersion;

                    string[] text2 = MetadataHelper.w(actualVersion1, true, ".");
                    string[] text3 = MetadataHelper.w(serverVersion1, true, ".");
                    int num1 = MetadataHelper.HO(text2[0]);
                    int num2 = MetadataHelper.HO(text3[0]);
                    if (num1 > num2)
                    {
                        isUpdateable = true;
                    }
                    else if (num1 == num2)
                    {

                        isUpdateable = MetadataHelper.HO(text2[1]) >= MetadataHelper.HO(text3[1]);
                    }
                    else
                    {
                        isUpdateable = false;
                    }
                }
            }
            catch (System.Exception ea)
            {
                isUpdateable = false;
            }
            return isUpdateable;
        }

        /// <summary>
        /// Buffers one row in dataTable and writes the buffer to the staging table every
        /// CommitInterval rows, each write in its own transaction. Returns the result of IsAtEnd so
        /// the caller knows whether to keep feeding rows.
        /// </summary>
        public bool AddRow(IRowSet row, bool flag)
        {
            bool nullCheck = false;
            this.rowCount += 1;
            // The first row of a pass opens the transaction that the adapter's insert command runs
            // in.
            if (this.rowCount == 1)
            {
                this.SetTransaction(null);
                this.log.WriteTrace("Batch Processor: Started transaction", 1);
            }
            if (this.resetSchema)
            {
                // If both row and reader are null, resetSchema stays true so that the next call
                // tries to build the schema again.
                this.tableSchema = new TableSchema(this.reader, row, this.connection, this.dbConnection, this.SourceTable);
                if (this.reader == null && row == null)
                {
                    this.resetSchema = true;
                }
                else
                {
                    this.resetSchema = false;
                }
            }
            this.tableSchema.PopulateFrom(row, this.reader);
            // GetValues is given the DataTable column count, so the value array matches the
            // staging layout that came from FillSchema.
            this.dataTable.Rows.Add(this.tableSchema.GetValues(this.dataTable.Columns.Count));
            // With CommitInterval 50000, writes happen at rows 50000, 100000 and so on; each write
            // commits and clears the buffer.
            if (this.rowCount % this.CommitInterval == 0L)
            {
                this.adapter.Update(this.dataTable);
                this.CommitTransaction();
                this.log.WriteTrace("Batch Processor: Ended transaction", 1);
                // Update leaves the written rows Unchanged; clearing them caps memory at one
                // interval's rows.
                this.dataTable.Rows.Clear();
                nullCheck = true;
            }
            bool flag2 = row.IsAtEnd();
            // A new transaction is needed after a mid-stream commit so that later adapter inserts
            // have one. IsAtEnd advances and returns true while rows remain.
            if (flag2 && nullCheck)
            {
                this.SetTransaction(null);
                this.log.WriteTrace("Batch Processor: Started transaction", 1);
            }
            if (!flag2)
            {
                // After the last row FinishBatch writes the remaining rows. When the count hit an
                // exact multiple of CommitInterval, no transaction is open at this point, and
                // FinishBatch skips the write.
                this.FinishBatch();
            }
            return flag2;
        }

        /// <summary>
        /// Passes true, so a failed drop is logged and rethrown.
        /// </summary>
        public void DropTempTable(string text)
        {
            this.DropTable(text, true);
            return;
        }

        /// <summary>
        /// When flag is false, a failed DROP is ignored and the "Executed query" trace below is
        /// still written.
        /// </summary>
        public void DropTable(string text, bool flag)
        {
            try
            {
                this.ExecuteStatement("DROP TABLE " + this.provider.EscapeIdentifier(text));
            }
            catch (System.Exception ex)
            {
                if (flag)
                {
                    this.log.WriteTrace(MetadataHelper.Hm("Batch Processor: Failed to drop table [{0}]. Error message: [{1}].", new string[] {
						text,
						MetadataHelper.QN(ex)
					}), 1);
                    throw ex;
                }
            }
            this.log.WriteTrace(MetadataHelper.Hm("Batch Processor: Executed query: DROP TABLE [{0}].", new string[] {
				text
			}), 1);
            return;
        } // End of BatchProcessor.DropTable

        /// <summary>
        /// Releases reader, buffer, transaction, adapter and connection in that order. Each field
        /// is set to null after disposal, so a second call skips them. The transaction is disposed
        /// without a commit.
        /// </summary>
        public void Close()
        {
            BatchProcessor.CloseReader(this.reader);
            if (this.dataTable != null)
            {
                try
                {
                    this.dataTable.Dispose();
                }
                catch (System.Exception ex)
                {
                }
                this.dataTable = null;
            }
            if (this.Transaction != null)
            {
                this.Transaction.Dispose();
                this.Transaction = null;
            }
            if (this.adapter != null)
            {
                this.adapter.Dispose();
                this.adapter = null;
            }
            if (this.dbConnection != null)
            {
                try
                {
                    if (this.dbConnection.State != System.Data.ConnectionState.Closed)
                    {
                        this.dbConnection.Close();
                    }
                }
                catch (System.Exception ex)
                {
                }
                this.dbConnection.Dispose();
                this.dbConnection = null;
            }
            return;
        }

        /// <summary>
        /// Drops any existing staging table, then creates an empty copy of the target's columns.
        /// SQLite providers, and targets for which connection.f is false, go to connection.M
        /// instead.
        /// </summary>
        public void CreateTempTable(bool alterSchema)
        {
            SqlBuilder sb;
            string sourceName;
            string tempName;
            if (this.connection.f(this.TempTable))
            {
                this.DropTempTable(this.TempTable);
            }
            if (!(this.provider is SqliteCSharpProvider) && this.connection.f(this.SourceTable))
            {
                sb = new SqlBuilder();
                sourceName = provider.EscapeIdentifier(SourceTable);
                tempName = provider.EscapeIdentifier(TempTable);

                // Each branch copies the target's structure without rows, since WHERE 1=0 matches
                // nothing. The LIKE form also copies defaults, constraints and indexes.
                if (provider is MySqlProvider)
                {
                    sb.eW("CREATE TABLE ").eW(tempName).eW(" SELECT * FROM ").eW(sourceName).eW(" WHERE 1=0");
                }
                else if (provider is SqlServerProvider || provider is SqlServerDialect)
                {
                    sb.eW("SELECT * INTO ").eW(tempName).eW(" FROM ").eW(sourceName).eW(" WHERE 1=0");
                }
                else if (provider is MySqlDialect)
                { // Postgres
                    sb.eW("CREATE TABLE ").eW(tempName).eW(" ( LIKE ").eW(sourceName).eW(" INCLUDING DEFAULTS INCLUDING CONSTRAINTS INCLUDING INDEXES)");
                }
                else
                {
                    sb.eW("CREATE TABLE ").eW(tempName).eW(" AS SELECT * FROM ").eW(sourceName).eW(" WHERE 1=0");
                }

                this.ExecuteStatement(sb.ToString());
                this.log.WriteTrace(MessageResources.Format("Executed query: [{0}].", new object[]
                {
                  sb.ToString()
                }), 3);

            }
            else
            {
                this.connection.M(this.TempTable, this.sourceExpression, this.columns, alterSchema);
            }
        }

        /// <summary>
        /// Moves staged rows into the target inside one transaction, then drops the staging table
        /// and closes the connection. If rowCount is zero and force is false, the merge is skipped
        /// and only the drop and close happen.
        /// </summary>
        public void MergeIntoTarget(bool force)
        {
            String at;
            bool isInsert = (this.KeyIndexes.Length == 0);
            if (this.rowCount > 0L || force)
            {
                this.Transaction = this.dbConnection.BeginTransaction();
                try
                {
                    if (isInsert)
                    {
                        // SELECT * pairs columns by position, so this depends on the staging table
                        // having the target's column order, as the CREATE forms above give it.
                        at = "INSERT INTO " + provider.EscapeIdentifier(this.SourceTable) + " SELECT * FROM " + provider.EscapeIdentifier(this.TempTable);
                        this.log.WriteTrace("Batch Processor: Executing query: " + at, 1);
                        this.ExecuteStatement(at);
                    }
                    else
                    {
                        this.log.WriteTrace(MetadataHelper.Hm("Batch Processor: Executing merge from [{0}] to [{1}]", new string[]
                        {
                            TempTable,
                            SourceTable
                        }), 1);

                        String upsertSql = provider.BuildMergeSql(SourceTable, ColumnNames, KeyIndexes);
                        // Falls back to key comparison row by row when the merge text is rejected
                        // by MetadataHelper.Hs or the server version is below the provider's
                        // minimum.
                        if (MetadataHelper.Hs(upsertSql) || !SupportsMerge) // Upsert not supported by data provider
                        {
                            this.MergeWithoutUpsert();
                        }
                        else
                        {
                            this.log.WriteTrace("Batch Processor: Merge query: " + upsertSql, 1);
                            this.ExecuteStatement(upsertSql);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Closing here leaves the staging table and its rows in place; a later Execute
                    // that finds that table can merge it or discard it.
                    this.Succeeded = false;
                    this.Close();
                    throw ex;
                }
                // The commit sets Transaction to null, so the DROP below runs outside any
                // transaction.
                this.CommitTransaction();
                this.log.WriteTrace(MetadataHelper.Hm("Batch Processor: Executed merge from [{0}] to [{1}]. Transaction ended.", new string[]
                {
                    TempTable,
                    SourceTable
                }), 1);
            }
            this.DropTempTable(this.TempTable);
            this.Close();
        }

        /// <summary>
        /// Writes rows still buffered since the last commit and releases the adapter. A pass with
        /// no rows instead drops the staging table, closes the connection and clears
        /// connection.bru.
        /// </summary>
        public void FinishBatch()
        {
            if (this.rowCount == 0L)
            {
                this.DropTempTable(this.TempTable);
                this.Close();
                this.connection.bru = null;
                return;
            }
            // With CommitInterval 50000 and 120000 rows, AddRow already wrote 100000; the
            // remaining 20000 are written and committed here. With exactly 100000 rows the check
            // is false and nothing is written.
            if (this.rowCount % this.CommitInterval != 0L)
            {
                this.adapter.Update(this.dataTable);
                this.CommitTransaction();
                this.log.WriteTrace("Batch Processor: Ended transaction", 1);
            }
            if (this.adapter != null)
            {
                if (this.adapter.SelectCommand != null)
                {
                    this.adapter.SelectCommand.Dispose();
                }
                if (this.adapter.InsertCommand != null)
                {
                    this.adapter.InsertCommand.Dispose();
                }
                this.adapter.Dispose();
            }
            return;
        } // End of BatchProcessor.FinishBatch


        public static void CloseReader(System.Data.IDataReader dataReader)
        {
            if (dataReader != null)
            {
                try
                {
                    dataReader.Close();
                    dataReader = null;
                }
                catch (System.Exception ex)
                {
                }
            }
            return;
        }

        /// <summary>
        /// Adds one parameter per column, in the order the SQL from BuildStatements expects. When
        /// flag is true (insert), every column is bound in column order. When flag is false
        /// (update), key columns are skipped first and their values from array are appended last.
        /// Example with columns A (key), B, C: B becomes p0 and C becomes p1, taken from the row,
        /// and A becomes p2, taken from array[0]. This matches " SET B=p0,C=p1 WHERE A=p2".
        /// </summary>
        public void BindParameters(IRowSet row, System.Data.Common.DbCommand command, bool flag, object[] array, bool flag2)
        {
            // This rebuild is done on the same terms as in AddRow. In MergeWithoutUpsert row is
            // null, so the values come from this.reader, the staged row being read.
            if (this.resetSchema)
            {
                this.tableSchema = new TableSchema(this.reader, row, this.connection, this.dbConnection, this.SourceTable);
                if ((row == null) && (this.reader == null))
                {
                    this.resetSchema = true;
                }
                else
                {
                    this.resetSchema = false;
                }
            }
            this.tableSchema.PopulateFrom(row, this.reader);
            object[] array2 = this.tableSchema.GetAllValues();
            int num = 0;
            int i = 0;
            while (i < this.ColumnNames.h())
            {
                bool nullCheck = false;
                if (!flag)
                {
                    int k = 0;
                    int[] keyIndexes = this.KeyIndexes;
                    while (k < keyIndexes.Length)
                    {
                        int val = keyIndexes[k];
                        if ((i == val))
                        {
                            // Marks column i as a key column, so the loop below does not bind it
                            // among the SET values.
                            nullCheck = true;
                        }
                        k += 1;
                    }
                }
                if (!nullCheck)
                {
                    int num5 = num;
                    num = (num5 + 1);
                    this.AddParameter(command, num5, array2[i], flag2);
                }
                i += 1;
            }
            if (!flag)
            {
                int k = 0;
                // Key values come from array in KeyIndexes order, the same order in which
                // BuildStatements wrote the WHERE conditions.
                while (k < this.KeyIndexes.Length)
                {
                    int num5 = num;
                    num = (num5 + 1);
                    this.AddParameter(command, num5, array[k], flag2);
                    k += 1;
                }
            }
        }

        /// <summary>
        /// The name is the prefix plus "p" plus index, e.g. index 2 gives prefix + "p2". The value
        /// is set only when flag is true; otherwise adapter.Update fills it through SourceColumn.
        /// </summary>
        private void AddParameter(DbCommand command, int index, object obj, bool flag)
        {
            System.Data.Common.DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = this.parameterPrefix + "p" + index;
            if (flag)
            {
                parameter.Value = obj;
            }
            if (index < ColumnNames.h())
            {
                parameter.SourceColumn = ColumnNames.Ru(index);
                ParameterBinder.a(this.provider, parameter);
                command.Parameters.Add(parameter);
            }
            return;
        }

        /// <summary>
        /// Builds the statement fragments from the column list, taking the column names from r()
        /// and the key columns from SU(). Insert placeholders use each column's position. SET
        /// placeholders count only the non-key columns, and the WHERE placeholders continue that
        /// count. Example with A (key), B, C: insert tail "(A,B,C) VALUES (p0,p1,p2)", update tail
        /// " SET B=p0,C=p1 WHERE A=p2".
        /// </summary>
        public void BuildStatements()
        {
            this.ColumnNames = new ResultList<string>();
            SqlBuilder sb = new SqlBuilder();
            SqlBuilder sb2 = new SqlBuilder();
            SqlBuilder sb3 = new SqlBuilder();
            int num = this.columns.Length;
            ResultList<int> taggeddisparityArrayList = new ResultList<int>();
            ResultList<string> arrayList = new ResultList<string>();
            int num2 = 0;
            for (int i = 0; i < num; i++)
            {
                string nullableString = this.columns[i].r();
                this.ColumnNames.Add(nullableString);
                if (sb.B() > 0)
                {
                    sb.eW(",");
                }
                sb.eW(this.provider.EscapeIdentifier(nullableString));
                if (sb2.B() > 0)
                {
                    sb2.eW(",");
                }
                sb2.eW(this.parameterPrefix + "p" + i);
                if (this.columns[i].SU())
                {
                    arrayList.Add(nullableString);
                    taggeddisparityArrayList.Add(i);
                }
                else
                {
                    if (sb3.B() > 0)
                    {
                        sb3.eW(",");
                    }
                    sb3.eW(provider.EscapeIdentifier(nullableString)).eW("=").eW(this.parameterPrefix + "p" + num2++);
                }
            }
            SqlBuilder sb4 = new SqlBuilder();
            // Both arrays are sized from lists that are filled together, so they have the same
            // length and order.
            this.KeyIndexes = new int[taggeddisparityArrayList.h()];
            this.KeyColumnNames = new String[arrayList.h()];
            for (int i = 0; i < arrayList.h(); i++)
            {
                if (sb4.B() > 0)
                {
                    sb4.eW(" AND ");
                }
                sb4.eW(this.provider.EscapeIdentifier(arrayList.Ru(i))).eW("=").eW(this.parameterPrefix + "p" + num2++);
                this.KeyIndexes[i] = taggeddisparityArrayList.Ru(i);
                this.KeyColumnNames[i] = arrayList.Ru(i);
            }
            this.columnList = sb.ToString();
            // With no key columns the WHERE part is empty. This tail is used only by
            // MergeWithoutUpsert, which MergeIntoTarget reaches only when keys exist. With all
            // columns as keys the SET part is empty, and MergeWithoutUpsert then builds no UPDATE.
            this.updateAssignments = " SET " + sb3.ToString() + " WHERE " + sb4;
            this.insertValues = "(" + sb.ToString() + ") VALUES (" + sb2.ToString() + ")";
            return;
        } // End of BatchProcessor.BuildStatements

        /// <summary>
        /// Runs in the current Transaction. That is null after a commit, so statements issued then
        /// run outside any transaction.
        /// </summary>
        public void ExecuteStatement(String sql)
        {
            System.Data.Common.DbCommand command = dbConnection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = Transaction;
            command.CommandTimeout = commandTimeout;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Rolls back and releases the open transaction, if any. Errors are swallowed, and the
        /// field ends null only if the rollback succeeded.
        /// </summary>
        public void RollbackTransaction()
        {
            try
            {
                if (this.Transaction != null)
                {
                    this.Transaction.Rollback();
                    this.Transaction.Dispose();
                    this.Transaction = null;
                }
            }
            catch (System.Exception ex)
            {
            }
            return;
        } // End of BatchProcessor.RollbackTransaction

        /// <summary>
        /// Merges without a merge statement. It loads every existing target key into a set, then
        /// reads each staged row and inserts it when its key is new, or updates the target row when
        /// the key exists. All writes go through dbConnection inside the caller's Transaction.
        /// </summary>
        public void MergeWithoutUpsert()
        {
            System.Data.Common.DbConnection sqlConnection1 = null;
            this.rowCount = 0L;

            try
            {
                log.WriteTrace("Batch processor: Executing merge without upsert", 1);

                // The field now targets the source table. The adapter's InsertCommand kept its own
                // copy of the staging text, so it is not affected.
                insertSql = "INSERT INTO " + provider.EscapeIdentifier(this.SourceTable) + this.insertValues;
                // When every column is a key there is nothing to SET, so existing rows are left as
                // they are.
                if (this.KeyIndexes.Length == ColumnNames.h())
                {
                    this.updateSql = null;
                }
                else
                {
                    this.updateSql = "UPDATE " + provider.EscapeIdentifier(this.SourceTable) + this.updateAssignments;
                }

                // A key such as ("1","23") becomes "1:12:23" and ("12","3") becomes "2:121:3"; the
                // length prefixes stop different tuples from joining into the same string.
                TypedHashtable<string, string> hashtablecachingHashtable = new TypedHashtable<string, string>();
                SqlBuilder sb = new SqlBuilder();
                for (int i = 0; i < this.KeyColumnNames.Length; i++)
                {
                    if (sb.B() > 0)
                    {
                        sb.eW(",");
                    }
                    sb.eW(this.provider.EscapeIdentifier(this.KeyColumnNames[i]));
                }
                String sql = "SELECT " + sb + " FROM " + provider.EscapeIdentifier(this.SourceTable);
                var keyCommand = this.dbConnection.CreateCommand();
                keyCommand.CommandText = sql;
                keyCommand.Transaction = Transaction;
                keyCommand.CommandTimeout = commandTimeout;
                // Reads only the key columns of the target, on the main connection and inside the
                // transaction, so the key set reflects the state this merge starts from.
                this.reader = keyCommand.ExecuteReader();
                while (this.reader.Read())
                {
                    SqlBuilder sb2 = new SqlBuilder();
                    for (int j = 0; j < this.KeyIndexes.Length; j++)
                    {
                        // The composite key is the key values joined, each prefixed with its length.
                        // Ordinal j here matches position j in the key list.
                        string keyPart = ((System.Data.IDataRecord)this.reader)[j].ToString();
                        sb2.eW(keyPart.Length + ":" + keyPart);
                    }
                    hashtablecachingHashtable.Set(sb2.ToString(), "");
                }
                BatchProcessor.CloseReader(this.reader);
                keyCommand.Dispose();
                sql = "SELECT " + this.columnList + " FROM " + this.provider.EscapeIdentifier(this.TempTable);
                // A second connection lets the staging-table reader stay open while the inserts
                // and updates run on dbConnection.
                sqlConnection1 = this.provider.CreateConnection2(this.connectionString);
                sqlConnection1.Open();
                var sqlCommand1 = sqlConnection1.CreateCommand();
                sqlCommand1.CommandText = sql;
                sqlCommand1.CommandTimeout = commandTimeout;

                DbCommand command2 = null;
                this.reader = sqlCommand1.ExecuteReader();

                var oleDbCommand2 = this.dbConnection.CreateCommand();
                oleDbCommand2.CommandText = insertSql;
                oleDbCommand2.UpdatedRowSource = UpdateRowSource.None;
                oleDbCommand2.Transaction = Transaction;
                oleDbCommand2.CommandTimeout = commandTimeout;

                var oleDbCommand3 = null as DbCommand;
                if (this.updateSql != null)
                {
                    oleDbCommand3 = this.dbConnection.CreateCommand();
                    oleDbCommand3.CommandText = updateSql;
                    oleDbCommand3.UpdatedRowSource = UpdateRowSource.None;
                    oleDbCommand3.Transaction = Transaction;
                    oleDbCommand3.CommandTimeout = commandTimeout;
                }
                long count1 = 0L;
                long count2 = 0L;
                while (this.reader.Read())
                {
                    SqlBuilder sb3 = new SqlBuilder();
                    object[] array = new object[this.KeyIndexes.Length];
                    for (int k = 0; k < this.KeyIndexes.Length; k++)
                    {
                        // The staged SELECT lists columns in columnList order, so each KeyIndexes
                        // value is also the reader ordinal of that key column.
                        string stagedKeyPart = ((System.Data.IDataRecord)this.reader)[this.KeyIndexes[k]].ToString();
                        sb3.eW(stagedKeyPart.Length + ":" + stagedKeyPart);
                        array[k] = ((System.Data.IDataRecord)this.reader)[this.KeyIndexes[k]];
                    }
                    // true means the key is absent from the target, so the row is inserted. Rows
                    // with an existing key are updated, or skipped when updateSql is null.
                    bool flag = !hashtablecachingHashtable.ContainsKey(sb3.ToString());
                    if (flag || this.updateSql != null)
                    {
                        command2 = (flag ? oleDbCommand2 : oleDbCommand3);
                        command2.Parameters.Clear();
                        // Parameters are cleared and rebound for every row, with the values set
                        // directly (last argument true).
                        this.BindParameters(null, command2, flag, array, true);
                        int num = command2.ExecuteNonQuery();
                    }
                }
                BatchProcessor.CloseReader(this.reader);
                oleDbCommand2.Dispose();
                if (this.updateSql != null)
                {
                    oleDbCommand3.Dispose();
                }
                sqlCommand1.Dispose();
            }
            finally
            {
                // Only the second connection is closed here; dbConnection and its transaction stay
                // with MergeIntoTarget, which commits them or closes them on failure.
                if (sqlConnection1 != null)
                {
                    sqlConnection1.Close();
                }
            }
            return;
        } // End of BatchProcessor.MergeWithoutUpsert




        /// <summary>
        /// Uses the given transaction, or begins a new one on dbConnection when null is passed. It
        /// needs the adapter from Initialize(true), whose insert and select commands are put into
        /// the same transaction.
        /// </summary>
        public void SetTransaction(System.Data.Common.DbTransaction dbTransaction)
        {
            this.Transaction = dbTransaction;
            if (this.Transaction == null)
            {
                this.Transaction = this.dbConnection.BeginTransaction();
            }
            this.adapter.InsertCommand.Transaction = this.Transaction;
            this.adapter.SelectCommand.Transaction = this.Transaction;
            return;
        } // End of BatchProcessor.SetTransaction


        /// <summary>
        /// Needs an open transaction. Afterwards Transaction is null until SetTransaction or
        /// MergeIntoTarget begins another.
        /// </summary>
        public void CommitTransaction()
        {
            this.Transaction.Commit();
            this.Transaction.Dispose();
            this.Transaction = null;
        }
    }

    /// <summary>
    /// Execution context over a DatabaseConnection. The metadata and lifecycle members return empty
    /// arrays, null, zero or nothing. GetRows, CreateWriter, Close and Dispose2 pass work on to the
    /// connection.
    /// </summary>
    internal class QueryFactory : IExecutionContext, INode
    {
        private DatabaseConnection database;
        private ConnectionBase owner;

        public QueryFactory(ConnectionBase connectionBase, DatabaseConnection outputTable)
        {
            this.owner = connectionBase;
            this.database = outputTable;
            return;
        }
        public ConnectionInfo GetState()
        {
            return this.owner.CreateConnectionInfo();
        } // End of QueryFactory.GetState

        public void SetSuccessor(INode ownerConn)
        {
        } // End of QueryFactory.SetSuccessor

        public INode GetSuccessor()
        {
            return null;
        } // End of QueryFactory.GetSuccessor

        public void SetConnection(ITableStore store)
        {
            this.owner = (ConnectionBase)store;
        } // End of QueryFactory.SetConnection

        public bool IsReady()
        {
            return true;
        } // End of QueryFactory.IsReady

        public void SetReady(bool ready)
        {
            return;
        } // End of QueryFactory.SetReady

        public void Begin()
        {
            return;
        } // End of QueryFactory.Begin

        public void Commit()
        {
            return;
        } // End of QueryFactory.Commit

        public void Rollback()
        {
            return;
        } // End of QueryFactory.Rollback

        public int GetRowCount()
        {
            return 0;
        } // End of QueryFactory.GetRowCount

        public void SetRowCount(int timeout_)
        {
            return;
        } // End of QueryFactory.SetRowCount

        public String[] GetColumnNames()
        {
            String[] names = new String[0];
            return names;
        } // End of QueryFactory.GetColumnNames

        public AttributeSet[] GetFields(String str)
        {
            AttributeSet[] fields = new AttributeSet[0];
            return fields;
        } // End of QueryFactory.GetFields

        public SchemaObject[] GetTables(String fromStr, String toStr)
        {
            SchemaObject[] tables = new SchemaObject[0];
            return tables;
        } // End of QueryFactory.GetTables

        public SchemaObject[] GetViews(String fromStr, String toStr)
        {
            SchemaObject[] views = new SchemaObject[0];
            return views;
        } // End of QueryFactory.GetViews

        /// <summary>
        /// Builds "SELECT * FROM [type]" with each "]" doubled, e.g. "a]b" gives "[a]]b]". Behavior
        /// 2 is CommandBehavior.SchemaOnly, so only column metadata is fetched. The row set is
        /// reset even when GetColumns throws.
        /// </summary>
        public ColumnInfo[] GetRows(String schema, String table, String type)
        {
            CacheQuery nativeSql = CacheQuery.h("SELECT * FROM [" + (type == null ? null : type.Replace("]", "]]")) + "]");
            IRowSet rowSet = this.CreateWriter(new ExpressionContext(nativeSql, 1), null, 2);
            ColumnInfo[] rows;
            try
            {
                rows = rowSet.GetColumns();
            }
            finally
            {
                rowSet.Reset();
            }
            return rows;
        } // End of QueryFactory.GetRows

        public TableReference[] GetProcedures(String schema, String table)
        {
            TableReference[] procedures = new TableReference[0];
            return procedures;
        } // End of QueryFactory.GetProcedures

        public ColumnSpec[] GetParameters(String schema, String table, String routine_type)
        {
            ColumnSpec[] parameters = new ColumnSpec[0];
            return parameters;
        } // End of QueryFactory.GetParameters

        public IRowSet CreateReader(ExpressionContext commandContext)
        {
            return null;
        } // End of QueryFactory.CreateReader

        /// <summary>
        /// Sets EnforcePrimaryKeys to false on the options and hands them back through database.n
        /// before running anything. Queries accepted by IsSimpleQuery return a CachedResultSet
        /// built from a live reader; any other query gives a RowCursor over the command id from
        /// database.r. database.r() runs in finally whichever path is taken.
        /// </summary>
        public virtual IRowSet CreateWriter(ExpressionContext com, ResultList<QueryParameter> param_parameters, int behavior)
        {
            IRowSet result;

            ProviderOptions cTableSchema = this.database.o();
            cTableSchema.SetEnforcePrimaryKeys(false);
            this.database.n(cTableSchema);
            this.database.M();
            try
            {

                CacheQuery textualQuery1 = com.GetContext();
                String ksqlCommand = this.database.q(textualQuery1);
                bool simple = QueryFactory.IsSimpleQuery(textualQuery1, this.owner);
                if (simple)
                {
                    CachedResultSet resultSet = QueryFactory.CreateResultSet(this.database, this.owner, ksqlCommand, textualQuery1.T().I(), param_parameters, behavior);
                    result = resultSet;
                }
                else
                {
                    int sqlCommandId = this.database.r(ksqlCommand, param_parameters);
                    result = new RowCursor(sqlCommandId);
                }
            }
            finally
            {
                this.database.r();
            }

            return result;
        } // End of QueryFactory.CreateWriter

        public void Open()
        {
            return;
        }

        public void Close()
        {
            this.database.M();
            return;
        } // End of QueryFactory.Close

        public void Dispose2()
        {
            this.database.r();
            return;
        } // End of QueryFactory.Dispose2

        public IExecutionContext Clone()
        {
            return null;
        }

        /// <summary>
        /// With no database or D() result, the name is wrapped in brackets as it is; "]" is not
        /// doubled here, unlike in GetRows.
        /// </summary>
        public String QuoteIdentifier(String str)
        {
            String st;
            if (((this.database != null) && (this.database.D() != null)))
            {
                st = this.database.D().s(str);
            }
            else
            {
                st = "[" + str + "]";
            }
            return st;
        }

        /// <summary>
        /// Falls back to "Text" whatever the type, precision, scale and length are.
        /// </summary>
        public String GetTypeName(int xType, int xPrecision, int xScale, int xLength)
        {
            String st;
            if (((this.database != null) && (this.database.D() != null)))
            {
                st = this.database.D().G(xType, xPrecision, xScale, xLength);
            }
            else
            {
                st = "Text";
            }
            return st;
        }

        /// <summary>
        /// Adds KeyInfo to the requested behavior so the reader also reports key column metadata
        /// for ReaderSchemaBuilder. On any exception, connection.r() is called before the rethrow.
        /// </summary>
        private static CachedResultSet CreateResultSet(DatabaseConnection connection, ConnectionBase connectionBase, String sql, String tableName, ResultList<QueryParameter> parameters, int behavior)
        {
            try
            {
                connection.M();
                System.Data.IDataReader dataReader = connection.r(sql, (CommandBehavior)behavior | CommandBehavior.KeyInfo, parameters);
                ReaderSchemaBuilder schemaBuilder = new ReaderSchemaBuilder(connectionBase, connection, dataReader, tableName);
                CacheQuery query = SchemaColumnBuilder.BuildDummySelect(schemaBuilder.GetSchema2());
                ISqlExpression expression = query.B();
                expression.Qb(schemaBuilder);
                return new CachedResultSet(connection, dataReader, expression, connectionBase);
            }
            catch (System.Exception ex)
            {
                connection.r();
                throw ex;
            }
        } // End of QueryFactory.CreateResultSet

        /// <summary>
        /// True when the owner allows pass-through queries. Otherwise true only if at least one of
        /// B(), Tf(), TB() or TV() on the query is non-null.
        /// </summary>
        private static bool IsSimpleQuery(CacheQuery nativeSql, ConnectionBase connectionBase)
        {
            bool result;
            if (connectionBase.AllowPassthroughQuery())
            {
                result = true;
            }
            else
            {
                result = ((nativeSql.B() != null) || (nativeSql.Tf() != null) || (nativeSql.TB() != null) || (nativeSql.TV() != null));
            }
            return result;
        }
    } // End of Class QueryFactory
}
