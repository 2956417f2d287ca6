using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace CodeMessages
{
	class BatchWriter
	{
		/// <summary>
		/// Destination table name.
		/// </summary>
		public string TargetTable = null;
		/// <summary>
		/// Staging table name.
		/// </summary>
		public string TempTable = null;
		/// <summary>
		/// The column names, in parameter order.
		/// </summary>
		public ItemList<string> Columns = null;
		public bool IsValid = true;
		/// <summary>
		/// True if the destination can take the merge query directly.
		/// </summary>
		public bool SupportsMerge = true;
		public bool Prepared = false;
		public bool UseDirectCopy = false;
		/// <summary>
		/// This array holds the indexes of the primary key columns of this table.
		/// </summary>
		public int[] KeyOrdinals = null;
		/// <summary>
		/// The key column names, ordered like KeyOrdinals.
		/// </summary>
		public string[] KeyColumns = null;

		/// <summary>
		/// This is the DbConnection that will be used for querying this table.
		/// </summary>
		private DbConnection connection = null;
		private int batchSize = 100, commandTimeout = 300;
		private string paramPrefix = null;
		private string insertSql = null;
		private string updateSql = null;
		private string columnList = null;
		private string insertValuesClause = null;
		private string updateSetClause = null;
		private long rowCount = 0;
		/// <summary>
		/// Number of rows written in a single transaction.
		/// </summary>
		public int CommitInterval = 50000;
		private IDataReader reader = null;
		private string connectionString = null;
		private ConnectionWrapper connectionWrapper = null;
		private IParameterSetter logger = null;
		private ColumnInfo[] columns = null;
		private bool needsSchemaReader = false;
		private Query source = null;
		private CacheFactory cacheFactory = null;
		private SchemaReader schemaReader = null;
		private DataTable rowTable = null;

		/// <summary>
		/// Holds single row when performing single row upserts
		/// and when using dataadapter's batch operations as data holder.
		/// </summary>
		private DbDataAdapter adapter = null;
		/// <summary>
		/// This holds the transaction for the current batch insert operation.
		/// </summary>
		public DbTransaction Transaction = null;

		public BatchWriter(ConnectionWrapper dbc, ColumnInfo[] cols, Query rower){
			this.connectionWrapper = dbc;
			this.columns = cols;
			this.TargetTable = rower.N();
			this.TempTable = TableReplicator.BuildCacheName(this.connectionWrapper, this.TargetTable, "_TEMP");

		}
		
		/// <summary>
		/// Prepares the staging table and remembers the source rows are read from.
		/// </summary>
		/// <param name="rower"></param>
		public void Start(Query rower)
		{
			needsSchemaReader = true;
			// A leftover staging table means an earlier run did not finish; its rows are merged
			// into the destination when the dialect allows, otherwise it is dropped, before a
			// fresh staging table is built.
			if (this.connectionWrapper.V(this.TempTable))
			{
				this.OpenConnection(false);
				this.IsValid = false;
				this.UseDirectCopy = true;
				if (this.connectionWrapper.V(this.TargetTable))
				{
					if (this.connectionWrapper.M().U() || this.connectionWrapper.M().F())
					{
						this.DropTable(this.TempTable);
					}
					else
					{
						this.Merge(true);
					}
				}
			}
			this.OpenConnection(true);
			this.source = rower;
		}
		
		private void OpenConnection(bool stage)
		{
			logger = connectionWrapper.bry;
			cacheFactory = connectionWrapper.B().CI();
			connectionString = connectionWrapper.B().C();
			paramPrefix = connectionWrapper.B().CT();
			batchSize = connectionWrapper.M().l();
			commandTimeout = connectionWrapper.M().Yx();
			connection = cacheFactory.po(connectionString);
			CommitInterval = connectionWrapper.M().z();
			connection.Open();
			SupportsMerge = this.SupportsInsertSelect();

			// Calculate these strings once, since we use them many times in the future.
			BuildSql();

			rowCount = 0;
			Prepared = true;
			if (stage)
			{
				this.CreateTempTable(connectionWrapper.M().D());
				
				this.insertSql = "INSERT INTO " + cacheFactory.pk(TempTable) + insertValuesClause;
                string providerName = cacheFactory.pI();
                if (providerName == "Community.CsharpSqlite.SQLiteClient.SqliteConnection")
                {
                    adapter = ProviderHelper.T.CreateDataAdapter();
                }
                else
                {
					adapter = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
				}

				// Some providers throw when a batch size is set; the adapter then sends one
				// statement per row.
				try
				{
					adapter.UpdateBatchSize = batchSize;
				}
				catch (System.Exception)
				{
					logger.SetIntValue("Batch Processor: Cache server or cache driver does "
							 + "not support batch operations."
							 + " Using single statements.", 1);
				}

				adapter.SelectCommand = connection.CreateCommand();
				adapter.SelectCommand.CommandText = "SELECT " + this.columnList + " FROM " + cacheFactory.H(TempTable);
				adapter.SelectCommand.CommandTimeout = commandTimeout;
				adapter.InsertCommand = connection.CreateCommand();
				adapter.InsertCommand.CommandText = this.insertSql;
				adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
				adapter.InsertCommand.CommandTimeout = commandTimeout;
				this.BindParameters(null, adapter.InsertCommand, true, null, false);

				rowTable = new DataTable();
				adapter.FillSchema(rowTable, SchemaType.Source);

				// Set this so we can send in large values in the SQL queries.
                if (cacheFactory is SqliteDialect)
                {
					for (int i = 0; i < rowTable.Columns.Count; i++)
					{
						rowTable.Columns[i].MaxLength = -1;
					}
				}
			}
		}

        private bool SupportsInsertSelect()
        {
            try
            {
                string ddbVersion = cacheFactory.cW();
                if (ddbVersion == null)
                {
                    // Without a known required version, insert-select support is assumed absent.
                    return false; // To be safe if we don't know what the version is.
                }

                string destVersion = null;
                destVersion = connection.ServerVersion;
                string[] tmar1 = StringUtil.P(destVersion, true, ".");
                string[] tmar2 = StringUtil.P(ddbVersion, true, ".");

                int desMajor = StringUtil.Ja(tmar1[0]);
                int ddbMajor = StringUtil.Ja(tmar2[0]);

                if (desMajor > ddbMajor)
                {
                    return true;
                }
                else if (desMajor == ddbMajor)
                {
                    if (StringUtil.Ja(tmar1[1]) >= StringUtil.Ja(tmar2[1]))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false; // We're just unsure at which version the dest database supports "insert...select".
            }
        }
                
        /// <summary>
        /// Adds the current row to the staging table using a batch operation.
        /// </summary>
        /// <param name="surf">The cursor we're fetching data from.
        /// This is null, if the reader of this writer is being used instead.
        /// </param>
        /// <return>The cursor's own setting that decides whether the batch stays open.</return>
        public bool WriteRow(ResultReader surf, bool autocommit)
        {
            bool didTransaction = false;
            rowCount++;
            
            if (rowCount == 1)
            {
				SetTransaction(null);
				logger.SetIntValue("Batch Processor: Started transaction", 1);
			}


			if (needsSchemaReader)
			{
				schemaReader = new SchemaReader(this.reader, surf, connectionWrapper, this.connection, this.TargetTable);
				// The schema reader is rebuilt on each call until a cursor or reader is available,
				// since it needs one of them to learn the row layout.
				needsSchemaReader = surf == null && this.reader == null;
			}

			schemaReader.ReadValues(surf, this.reader);
			rowTable.Rows.Add(schemaReader.GetValues(rowTable.Columns.Count));
			// Rows accumulate in rowTable and are sent only at multiples of CommitInterval; with
			// 50000, rows 1 to 50000 go out in one Update and one commit, and the next transaction
			// starts only if the cursor continues.
			if (rowCount % CommitInterval == 0)
			{
				adapter.Update(rowTable);
				CommitTransaction();
				logger.SetIntValue("Batch Processor: Ended transaction", 1);
				rowTable.Rows.Clear();
				didTransaction = true;
			}

			// The cursor's answer decides the flow: a new transaction is opened only after a
			// commit and only if more rows follow, otherwise the batch is finished here.
			bool continueBatch = surf == null || surf.ke();
			
			if(continueBatch && didTransaction){
				this.SetTransaction(null);
				logger.SetIntValue("Batch Processor: Started transaction", 1);
			}

			if (!continueBatch)
			{
				this.FinishBatch();
			}

			return continueBatch;
		}

		public void DropTable(string tableName)
		{
			this.TryDropTable(tableName, true);
		}
		public void TryDropTable(string tableName, bool throwOnError)
		{
			try
			{
				this.ExecuteSql("DROP TABLE " + cacheFactory.pk(tableName));
			}
			catch (System.Exception e)
			{
				if (throwOnError)
				{
					logger.SetIntValue(StringUtil.Ce("Batch Processor: Failed to drop table [{0}]. Error message: [{1}].",
							 new string[] { tableName, StringUtil.Th(e) }), 1);
					throw e;
				}
			}
			logger.SetIntValue(StringUtil.Ce("Batch Processor: Executed query: DROP TABLE [{0}].",
					 new string[] { tableName }), 1);
		}
		
		/// <summary>
		/// This function closes any resources being held by this writer.
		/// </summary>
		public void Cleanup()
		{
			CloseReader(this.reader);
			
			if (rowTable != null)
			{
				try
				{
					rowTable.Dispose();
				}
				catch (System.Exception)
				{

				}
				rowTable = null;
			}

			if (Transaction != null)
			{
				Transaction.Dispose();
				Transaction = null;
			}
			if (adapter != null)
			{
				adapter.Dispose();
				adapter = null;
			}

			if (connection != null)
			{
				try
				{
					if (connection.State != ConnectionState.Closed)
					{
						this.connection.Close();
					}
				}
				catch (System.Exception)
				{
				}

				connection.Dispose();
				connection = null;
			}
		}


		/// <summary>
		/// Creates the staging table. When the destination table exists, the
		/// staging table is shaped like it; otherwise the connection builds it.
		/// </summary>
		/// <param name="freeze">Passed on when the connection builds the staging table.
		/// </param>
		public void CreateTempTable(bool freeze)
		{
			StringBuilder sb = new StringBuilder();
			string destTbl = cacheFactory.pk(this.TargetTable);
			string stageTbl = cacheFactory.pk(TempTable);
			if (this.connectionWrapper.V(TempTable))
			{
				this.DropTable(TempTable);
			}

			// When the destination exists, the staging table is copied from its structure with a
			// query that returns no rows, so column order matches the destination for the merge.
			if (!(cacheFactory is SqliteDialect) && this.connectionWrapper.V(this.TargetTable))
			{
				if (cacheFactory is FirebirdDialect)
				{
					sb.Append("CREATE TABLE ").Append(stageTbl).Append(" SELECT * FROM ").Append(destTbl).Append(" WHERE 1=0");
				}
				else if ((cacheFactory is SqlServerDialect) || (cacheFactory is BulkDialect))
				{
					sb.Append("SELECT * INTO ").Append(stageTbl).Append(" FROM ").Append(destTbl).Append(" WHERE 1=0");
				}
				else if (cacheFactory is MySqlProvider)
				{
					sb.Append("CREATE TABLE ").Append(stageTbl).Append(" ( LIKE ").Append(destTbl).Append(" INCLUDING DEFAULTS INCLUDING CONSTRAINTS INCLUDING INDEXES)");
				}
				else
				{
					sb.Append("CREATE TABLE ").Append(stageTbl).Append(" AS SELECT * FROM ").Append(destTbl).Append(" WHERE 1=0");
				}

				this.ExecuteSql(sb.ToString());
				logger.SetIntValue(StringFormatter.q("Executed query: [{0}].", new object[] { sb.ToString() }), 3);
			}
			else
			{
				this.connectionWrapper.s(TempTable, source, columns, freeze);
			}
		}

		/// <summary>
		/// Moves the staged rows into the destination table and drops the staging table.
		/// </summary>
		/// <param name="purgeTempTable">True, if the rows should be moved even when none were written.</param>
		public void Merge(bool purgeTempTable)
		{
			// With no key columns, staged rows are appended to the destination as they are; with
			// keys, an upsert or a row-by-row merge keeps one row per key.
			bool sameCols = KeyOrdinals.Length == 0;

			if (purgeTempTable || rowCount > 0)
			{
				Transaction = connection.BeginTransaction();
				try
				{
					if (sameCols)
					{
						// Since both tables are the same, just move over the rows and drop this table.
						string moveOverTable = "INSERT INTO " + cacheFactory.pk(this.TargetTable) + " SELECT * FROM " + cacheFactory.pk(this.TempTable);
						logger.SetIntValue("Batch Processor: Executing query: " + moveOverTable, 1);
						ExecuteSql(moveOverTable);
					}
					else
					{
						logger.SetIntValue(StringUtil.Ce("Batch Processor: Executing merge from [{0}] to [{1}]",
							new string[] { TempTable, this.TargetTable }), 1);
						string mergeUpsert = cacheFactory.Z(TargetTable, this.Columns, this.KeyOrdinals);

						// The row-by-row merge is used when the dialect gives no upsert text or
						// when the server version check did not confirm support.
						if (StringUtil.SB(mergeUpsert) || !SupportsMerge)
						{
							this.MergeWithoutUpsert();
						}
						else
						{
							logger.SetIntValue("Batch Processor: Merge query: " + mergeUpsert, 1);

							this.ExecuteSql(mergeUpsert);
						}

					}
				}
				catch (System.Exception e)
				{
					this.IsValid = false;
					this.Cleanup();
					throw e;
				}
				CommitTransaction();
				logger.SetIntValue(StringUtil.Ce("Batch Processor: Executed merge from [{0}] to [{1}]. Transaction ended.",
						 new string[] { TempTable, this.TargetTable }), 1);

			}

			this.DropTable(TempTable);
			Cleanup();
		}
		
		/// <summary>
		/// Writes the remaining rows and releases the adapter.
		/// Only call this function when the data is actually done being transferred.
		/// </summary>
		public void FinishBatch()
		{
			// With no rows the staging table is dropped and the writer cleaned up; the adapter is
			// then already null, so the disposal below is skipped.
			if (rowCount <= 0)
			{
				// No rows were written, so the staging table is not needed.
				this.DropTable(TempTable);
				this.Cleanup();
				this.connectionWrapper.m = null;
			}
			else if (rowCount % CommitInterval != 0)
			{
				// Upload the stragglers.
				this.adapter.Update(this.rowTable);
				this.CommitTransaction();
				logger.SetIntValue("Batch Processor: Ended transaction", 1);
			}

			if(adapter != null){
				if(adapter.SelectCommand != null) {
					adapter.SelectCommand.Dispose();
				}

				if(adapter.InsertCommand != null){
					adapter.InsertCommand.Dispose();
				}

				adapter.Dispose();
			}
		}
		
		/// <summary>
		/// This function disposes of a DataReader in a null-safe way.
		/// </summary>
		/// <param name="r">The DataReader to be disposed.</param>
		public static void CloseReader(System.Data.IDataReader r)
		{
			if(r != null)
			{
				try
				{
					r.Close();
					r = null;
				}
				catch (System.Exception)
				{

				}
			}
		}

		/// <summary>
		/// This fills a sql command object with the values of the current row,
		/// either from a cursor or from the reader. The cursor takes precedence.
		/// </summary>
		/// <param name="surf">The cursor we're pulling data from. This takes precedence over the DataReader</param>
		/// <param name="cmd">The command to be filled in.</param>
		/// <param name="insertMode">True, if we should use "INSERT" positioning rules for the 
		/// SQL query string. False, to use "UPDATE" positioning params in the SQL query string.</param>
		/// <param name="exactVals">The key values used to relate this table to
		/// the other table in "UPDATE" mode.</param>
		/// <param name="useExactValsInstead">True, if the values are set on the parameters.</param>
		public void BindParameters(ResultReader surf, DbCommand cmd, bool insertMode, object[] exactVals, bool useExactValsInstead)
		{
			if (needsSchemaReader)
			{
				schemaReader = new SchemaReader(this.reader, surf, connectionWrapper, connection, TargetTable);
				needsSchemaReader = surf == null && this.reader == null;
			}

			schemaReader.ReadValues(surf, this.reader);
			object[] surfaceData = schemaReader.GetAllValues();
			int counter = 0, idx = 0;
			
			// In update mode the non-key columns fill the SET parameters first and the key values
			// come last, matching the WHERE clause built in BuildSql.
			for (; idx < this.columns.Length; idx++)
			{
				bool usesKey = false;
				
				// Key columns are bound last in "UPDATE" mode.
				if (!insertMode)
				{
					foreach (int i in KeyOrdinals)
					{
						if (idx == i)
						{
							usesKey= true;
							break;
						}
					}
				}
				
				if (usesKey)
				{
					continue;
				}

				this.AddParameter(cmd, counter++, surfaceData[idx], useExactValsInstead);
			}

			// Now finish up using the values of the primary keys.
			if (!insertMode)
			{
				for (idx = 0; idx < KeyOrdinals.Length; idx++)
				{
					this.AddParameter(cmd, counter++, exactVals[idx], useExactValsInstead);
				}
			}
		}

		private void AddParameter(DbCommand cmd, int ct, object paramValue, bool valueSpecified)
		{
			DbParameter prm = cmd.CreateParameter();
			prm.ParameterName = paramPrefix + "p" + ct;
			if (valueSpecified)
			{
				prm.Value = paramValue;
			}

			// Parameters past the column count are created but not added; in update mode the key
			// parameters have indexes from the column count upward and are dropped here.
			if (ct < this.Columns.a())
			{
				prm.SourceColumn = this.Columns.pr(ct);
				ParameterBinder.S(cacheFactory, prm);
				cmd.Parameters.Add(prm);
			}
		}
		

		/// <summary>
		/// Creates a set of strings used to populate sql queries. Each string
		/// is some numoration of des.dbo.ColName=@p0 .... etc
		/// </summary>
		public void BuildSql()
		{
			Columns = new ItemList<string>();
			TextBuilder sb = new TextBuilder();
			TextBuilder sbI = new TextBuilder();
			TextBuilder parms = new TextBuilder();
			int colct = this.columns.Length;
			// These are parallel arrays, used to keep track of primary key info.
			ItemList<int> primKeys = new ItemList<int>();
			ItemList<string> primKeysCols = new ItemList<string>();

			int parametercount = 0;
			// Insert parameters are numbered by column index, update SET parameters only over
			// non-key columns, and WHERE parameters continue after them; with columns a, key k, b
			// the update reads SET a=p0,b=p1 WHERE k=p2.
			for (int i = 0; i < colct; i++)
			{
				string currentColName = columns[i].O();
				// In order that parameters are done.
				Columns.Add(currentColName);
				if (sb.E() > 0)
				{
					sb.Ic(",");
				}

				sb.Ic(cacheFactory.pk(currentColName));


				if (sbI.E() > 0)
				{
					sbI.Ic(",");
				}

				sbI.Ic(paramPrefix + "p" + i);
				if (this.columns[i].UA())
				{
					primKeysCols.Add(currentColName);
					primKeys.Add(i);
				}
				else
				{
					if (parms.E() > 0)
					{
						parms.Ic(",");
					}

					parms.Ic(cacheFactory.pk(currentColName)).Ic("=").Ic(this.paramPrefix + "p" + parametercount++);
				}
			}

			TextBuilder sbK = new TextBuilder();
			KeyOrdinals = new int[primKeys.a()];
			KeyColumns = new string[primKeysCols.a()];
			for (int i = 0; i < primKeysCols.a(); i++)
			{
				if (sbK.E() > 0)
				{
					sbK.Ic(" AND ");
				}
				sbK.Ic(cacheFactory.pk(primKeysCols.pr(i))).Ic("=").Ic(paramPrefix + "p" + parametercount++);
				KeyOrdinals[i] = primKeys.pr(i);
				KeyColumns[i] = primKeysCols.pr(i);
			}
			this.columnList = sb.ToString();
			this.updateSetClause = " SET " + parms.ToString() + " WHERE " + sbK;
			this.insertValuesClause = "(" + sb.ToString() + ") VALUES (" + sbI.ToString() + ")";
		}

		/// <summary>
		/// Executes a command without results in the current transaction.
		/// </summary>
		/// <param name="commandText">The query to execute.</param>
		public void ExecuteSql(string commandText)
		{
			DbCommand cmd = connection.CreateCommand();
			cmd.CommandText = commandText;
			cmd.Transaction = Transaction;
			cmd.CommandTimeout = commandTimeout;
			cmd.ExecuteNonQuery();
		}
		
		/// <summary>
		/// This function will abort the current transaction, if one exists.
		/// </summary>
		public void RollbackTransaction()
		{
			try
			{
				if (Transaction != null)
				{
					Transaction.Rollback();
					Transaction.Dispose();
					Transaction = null;
				}
			}
			catch (System.Exception)
			{

			}
		}
		
		/// <summary>
		/// This function performs a merge with upsert support, by selecting rows
		/// from the base table and updating the current table's matching rows iff
		/// they exist. If they don't exist, insert them.
		/// </summary>
		public void MergeWithoutUpsert()
		{
			DbConnection surfConn = null;
			this.rowCount = 0;
			try
			{
				logger.SetIntValue("Batch processor: Executing merge without upsert",
						 1);
				//Set these again, since the transaction may have changed.
				this.insertSql = "INSERT INTO " + cacheFactory.pk(TargetTable) + this.insertValuesClause;
				// When every column is a key there is nothing to SET, so matching rows are skipped
				// instead of updated.
				this.updateSql = (KeyOrdinals.Length == this.Columns.a()) ? null :
						   "UPDATE " + cacheFactory.pk(TargetTable) + this.updateSetClause;
				ColumnDictionary<string, string> affectedRows = new ColumnDictionary<string, string>();
				TextBuilder sb = new TextBuilder();
				for (int i = 0; i < KeyColumns.Length; i++)
				{
					if (sb.E() > 0)
					{
						sb.Ic(",");
					}

					sb.Ic(cacheFactory.pk(KeyColumns[i]));
				}

				// Get the current rows that would be affected by the query, if there are any.
				String firstSelect = "SELECT " + sb + " FROM " +
					cacheFactory.pk(this.TargetTable);
				DbCommand tmpC = connection.CreateCommand();
				tmpC.CommandText = firstSelect;
				tmpC.Transaction = Transaction;
				tmpC.CommandTimeout = commandTimeout;
				this.reader = tmpC.ExecuteReader();
				// Existing destination keys are stored as their values concatenated, each prefixed
				// with its text length, so distinct key tuples give distinct strings.
				while (reader.Read())
				{
					StringBuilder rowVals = new StringBuilder();
					for (int i = 0; i < KeyOrdinals.Length; i++)
					{
						AppendKeyPart(rowVals, reader[i]);
					}
					affectedRows.U(rowVals.ToString(), "");
				}

				CloseReader(reader);
				tmpC.Dispose();

				// Now merge the data in this table into it.
				string secondSelect = "SELECT " + columnList + " FROM " +
				cacheFactory.pk(TempTable);
				// The staging rows are read on a second connection so the reader stays open while
				// inserts and updates run on the main connection's transaction.
				surfConn = cacheFactory.po(connectionString);
				surfConn.Open();
				DbCommand surfCmd = surfConn.CreateCommand();
				surfCmd.CommandText = secondSelect;
				surfCmd.CommandTimeout = commandTimeout;
				this.reader = surfCmd.ExecuteReader();

				DbCommand desCmd = connection.CreateCommand();
				desCmd.CommandText = insertSql;
				desCmd.UpdatedRowSource = UpdateRowSource.None;
				desCmd.Transaction = Transaction;
				desCmd.CommandTimeout = commandTimeout;
				DbCommand desCmd1 = null;

				if (updateSql != null)
				{
					desCmd1 = connection.CreateCommand();
					desCmd1.CommandText = updateSql;
					desCmd1.UpdatedRowSource = UpdateRowSource.None;
					desCmd1.Transaction = Transaction;
					desCmd1.CommandTimeout = commandTimeout;
				}

				while (this.reader.Read())
				{
					StringBuilder tmpSB = new StringBuilder();
					object[] this_primk = new object[KeyOrdinals.Length];

					for (int i = 0; i < KeyOrdinals.Length; i++)
					{
						AppendKeyPart(tmpSB, reader[KeyOrdinals[i]]);
						this_primk[i] = reader[KeyOrdinals[i]];
					}


					// A staged key not found among the existing destination keys is inserted; a
					// found key is updated, or skipped when no update statement exists.
					bool executingInsert = !affectedRows.ContainsKey(tmpSB.ToString());

					if (!executingInsert && updateSql == null)
					{
						continue;
					}

					DbCommand thisCmd = (executingInsert) ? desCmd : desCmd1;
					thisCmd.Parameters.Clear();
					this.BindParameters(null, thisCmd, executingInsert, this_primk, true);
					thisCmd.ExecuteNonQuery();
				}

				CloseReader(this.reader);

				// Cleanup.
				desCmd.Dispose();
				if (desCmd1 != null)
				{
					desCmd1.Dispose();
				}

				surfCmd.Dispose();
			}
			finally
			{
				if (surfConn != null)
				{
					surfConn.Close();
				}
			}
		}

		private static void AppendKeyPart(StringBuilder sb, object value)
		{
			string text = Convert.ToString(value);
			sb.Append(text.Length).Append(':').Append(text);
		}

		public void SetTransaction(DbTransaction trans)
		{
			Transaction = trans;
			// With no transaction given, a new one is started on this writer's connection and
			// attached to the adapter's commands.
			if (Transaction == null)
			{
				Transaction = connection.BeginTransaction();
			}

			this.adapter.InsertCommand.Transaction = Transaction;
			this.adapter.SelectCommand.Transaction = Transaction;
		}

		public void CommitTransaction()
		{
			// Commit requires an open transaction; calling it twice without SetTransaction between
			// fails.
			this.Transaction.Commit();
			this.Transaction.Dispose();
			this.Transaction = null;
		}
	}
}

namespace CodeMessages
{
	class MetadataProvider : IMetadataSource, ITableSource
	{
		private ConnectionSettings settings = null;
		private ConnectionWrapper connection;
		public MetadataProvider(ConnectionSettings cfg, ConnectionWrapper dbC)
		{
			settings = cfg;
			connection = dbC;
		}

		public ConnectionDetails GetConnectionDetails()
		{
			ConnectionDetails ret = settings.wO();
			return ret;
		}

		public void SetParent(ITableSource parent)
		{
			
		}
		
		public ITableSource GetParent()
		{
			ITableSource ret = null;
			return ret;
		}

		public void SetSettings(IStorageProvider storageProvider)
		{
			this.settings = (ConnectionSettings)storageProvider;
		}

		public bool SupportsBatch()
		{
			bool ret = true;
			return ret;
		}

		public void SetStrictMode(bool strict)
		{
		}

		public void ResetState()
		{
		}

		public void Initialize()
		{
		}

		public void Release()
		{
		}

		public int GetTimeout()
		{
			int ret = 0;
			return ret;
		}

		public void SetTimeout(int timeout)
		{
			
		}

		public string[] GetTableNames()
		{
			string[] ret = new string[0];
			return ret;
		}

		public ViewInfo[] GetViews(string schema)
		{
			ViewInfo[] ret = new ViewInfo[0];
			return ret;
		}
		
		public TableSpec[] GetIndexes(string schema, string catalog)
		{
			TableSpec[] ret = new TableSpec[0];
			return ret;
		}

		public TableSpec[] GetForeignKeys(string schema, string catalog)
		{
			TableSpec[] ret = new TableSpec[0];
			return ret;
		}
		
		public ColumnInfo[] GetColumns(string schema, string catalog, string table)
		{
			// Closing brackets in the table name are doubled so the name stays inside one
			// bracketed identifier; only the column layout is read, through the returned cursor.
			string cmStr = "SELECT * FROM [" + (table == null ? null : table.Replace("]", "]]")) + "]";
			SelectStatement query = SelectStatement.H(cmStr);
			StatementNode rqDef = new StatementNode(query, 1);
			
			ResultReader surf = this.ExecuteReader(rqDef, null, 2);

			try
			{
				return surf.kT();
			}
			finally
			{
				surf.kx();
			}
		}

		public ConstraintInfo[] GetConstraints(string schema, string catalog)
		{
			ConstraintInfo[] ret = new ConstraintInfo[0];
			return ret;
		}
		
		
		public ProcedureInfo[] GetProcedures(string catalogName, string schemaName, string tableName)
		{
			ProcedureInfo[] ret = new ProcedureInfo[0];
			return ret;
		}

		public ResultReader CreateReader(StatementNode q)
		{
			ResultReader ret = null;
			return ret;
		}

		/**
		 * This function gets a data cursor for a given statement.
		 *
		 * @param q The statement used to build the cursor.
		 * @param p The parameters of the statement.
		 * @param behavior The behavior, or-ed together.
		 * @return The cursor. You MUST close this cursor.
		 */
		public virtual ResultReader ExecuteReader(StatementNode q, ItemList<ParameterValue> p, int behavior)
		{
			// The session is updated and opened before the query; the finally block closes it even
			// when a cursor is returned, and OpenCursor opens it again for the cursor's use.
			DbSession session = connection.M();
			session.cm(false);
			connection.B(session);
			connection.q();
			
			try
			{
				
				SelectStatement select = q.N();
				string s = connection.C(select);
				if (MetadataProvider.ReturnsRows(select, settings))
				{
					return MetadataProvider.OpenCursor(this.connection, this.settings, s, select.S().N(), p, behavior);
				}
				else
				{
					int ra = connection.O(s, p);
					return new CountedSource(ra);
				}
			}
			finally
			{
				connection.U();
			}
		}

		public void EndSession()
		{
		}

		public void BeginSession()
		{
			connection.q();
		}

		public void EndSessionScope()
		{
			connection.U();
		}

		public IMetadataSource GetSubSource()
		{
			IMetadataSource ret = null;
			return ret;
		}

		public string QuoteName(string ident)
		{
			string ret;
            if (connection != null && connection.B() != null)
            {
                ret = connection.B().H(ident);
            }
            else
            {
                ret = "[" + ident + "]";
            }
			return ret;
		}

		public string GetColumnTypeName(int t, int l, int s, int sc)
		{
			string ret;
			if (connection != null && connection.B() != null)
			{
                ret = connection.B().e(t, l, s, sc);
			}
			else
			{
				ret = "Text";
			}
			return ret;
		}

		/// <summary>
		/// Gets a data cursor for a given statement.
		/// </summary>
		/// <param name="dbc">The database connection we're pulling data from.</param>
		/// <param name="config">The connection settings.</param>
		/// <param name="sql">The SQL query we're using.</param>
		/// <param name="alias">The alias we will place on all columns in this cursor.</param>
		/// <param name="p">The parameters of the query.</param>
		/// <param name="behavior">The behavior that will be applied to the cursor, or-ed together.</param>
		/// <returns>A cursor over the rows of the query.</returns>
		private static DataCursor2 OpenCursor(ConnectionWrapper dbc, ConnectionSettings config, string sql, string alias, ItemList<ParameterValue> p, int behavior)
		{
			try
			{
				dbc.q();
				// KeyInfo is always added to the caller's behavior flags, so key column
				// information is available to the cursor.
				IDataReader reader = dbc.t(sql, (CommandBehavior)behavior | CommandBehavior.KeyInfo, p);
				ReaderContext vi = new ReaderContext(config, dbc, reader, alias);
				SelectStatement q = SchemaFactory.q(vi.q());
				Query rr = q.a();
				rr.hd(vi);
                return new DataCursor2(dbc, reader, rr, config);
			}
			catch (System.Exception e)
			{
				dbc.U();
				throw e;
			}
		}

		private static bool ReturnsRows(SelectStatement q, ConnectionSettings config)
		{
			bool ret;
			// When this setting is off, every statement is treated as returning rows.
			if (!config.q())
			{
				ret = true;
			}
			else
			{
				ret = (q.a() != null || q.SV() != null || q.Sg() != null ||
						 q.Sd() != null);
			}
			return ret;
		}
	}

}
