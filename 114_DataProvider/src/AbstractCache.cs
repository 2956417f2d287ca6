using System;
using System.Collections.Generic;
using System.Threading;
using System.Data.Common;

namespace DataProvider {
	/// <summary>
	/// This class contains methods and members used for batched operations.
	/// </summary>
	internal class BatchWriter
	{
		// ***************************************************************************************
		// Public data members.
		// ***************************************************************************************
		/// <summary>
		/// Set when a temporary table left over from an earlier run was found.
		/// </summary>
		public bool Merging = false;
		/// <summary>
		/// Primary key field positions in the destination table.
		/// </summary>
		public int[] KeyIndexes = null;
		/// <summary>
		/// Primary key column names in the destination table.
		/// </summary>
		public string[] KeyColumns = null;
		/// <summary>
		/// Name of the destination table.
		/// </summary>
		public string TargetName;
		/// <summary>
		/// Temporary table name.
		/// </summary>
		public string TempTableName;
		/// <summary>
		/// Name of the destination table to merge the results for batched operations
		/// </summary>
		public TableRef TargetTable;
		/// <summary>
		/// Name of the temporary table to merge the results for batched operations
		/// </summary>
		public TableRef StagingTable;
		/// <summary>
		/// Names of all the target columns.
		/// </summary>
		public ItemList<string> ColumnNames;

		public BatchWriter(CacheSession owner, ColumnInfo[] targetColumns, CacheScope tableName)
		{
			this.session = owner;
			this.targetColumns = targetColumns;
			this.TargetName = tableName.I();
			this.TargetTable = tableName.ic();
			this.TempTableName = IdentifierTruncator.TruncateIdentifier(session.GetAdapter(), session.GetOptions().bds, TargetName, "_TEMP");
			this.StagingTable = new TableRef(this.TargetTable.D(), this.TargetTable.q(), this.TempTableName, this.TempTableName);
		}

		/// <summary>
		/// Runs in two passes when a staging table is left over. The first pass opens a connection
		/// without creating staging, then drops or merges the leftover rows. Merging closes every
		/// resource, so the second Prepare opens a fresh connection and builds a new empty staging
		/// table.
		/// </summary>
		public void Process(CacheScope scope)
		{
			bool stagingMissing = !(session.TableExists(StagingTable));

			if (!stagingMissing)
			{
				// **********************************************************************
				// A temporary table is left over from an earlier run.
				// Either drop it or merge its rows into the destination table.
				// **********************************************************************
				this.Prepare(false);

				// Marks this run as a recovery of earlier rows rather than a clean load.
				Succeeded = false;
				Merging = true;

				if (session.TableExists(TargetTable))
				{
					// When either option is set, leftover rows are thrown away instead of merged.
					// Without a target table, neither happens here, and CreateTempTable drops the
					// staging table later.
					if (session.GetOptions().W || session.GetOptions().L)
					{
						DropTable(StagingTable);
					}
					else
					{
						// Forced merge, because rowCount is zero right after Prepare and an
						// unforced merge would skip the copy.
						MergeIntoTarget(true);
					}
				}
			}
			this.Prepare(true);
			// Stored after Prepare, so CreateTempTable inside Prepare sees the scope held before
			// this call.
			this.cacheScope = scope;
		}

		/// <summary>
		/// Open the connection and build the statements used for batching.
		/// </summary>
		private void Prepare(bool createStaging)
		{
			this.logger = session.logger;
			this.provider = session.GetAdapter().Qs();
			this.connectionString = session.GetAdapter().s();
			this.parameterPrefix = session.GetAdapter().Qb();

			this.batchSize = session.GetOptions().bea;
			this.commandTimeout = session.GetOptions().i;

			// Setup the connection to adjust batching parameters and transactions.
			this.connection = this.provider.CreateConnection2(this.connectionString);
			CommitInterval = session.GetOptions().k;
			this.connection.Open();

			// Must run before BuildStatements and the merge, because MergeIntoTarget reads
			// UseMerge to choose the merge statement or the row-by-row path.
			UseMerge = SupportsMerge();
			BuildStatements();
			// Reset for each Prepare, so the commit arithmetic in Append and FinishBatch counts
			// only rows of this load.
			rowCount = 0;
			Initialized = true;

			if (createStaging)
			{
				// **********************************************************************
				// Bulk insertion. 
				// Create temporary table, make an IDbDataAdapter instance, create insert SQL query. 
				// Configure the DbDataAdapter instance for batching.
				// **********************************************************************
				CreateTempTable(session.GetOptions().P);
				// Rows go into staging first. The target changes only in MergeIntoTarget.
				this.insertSql = "INSERT INTO " + session.GetAdapter().xJ(StagingTable) + this.insertValuesClause;

				string providerName = provider.GetProviderName();
				// This provider name is not resolved through DbProviderFactories, so its adapter
				// comes from DbProvider instead.
				if (providerName == "Community.CsharpSqlite.SQLiteClient.SqliteConnection")
				{
					dataAdapter = DbProvider.n.CreateDataAdapter();
				}
				else
				{
					dataAdapter = System.Data.Common.DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
				}
				// Some drivers throw when UpdateBatchSize is set. The adapter is kept and rows are
				// then sent one statement at a time.
				try
				{
					dataAdapter.UpdateBatchSize = this.batchSize;
				}
				catch (System.Exception)
				{
					logger.Log("Batch Processor: Cache server or cache driver does not support batch operations. Using single statements.", 1);
				}
				dataAdapter.SelectCommand = this.connection.CreateCommand();
				dataAdapter.SelectCommand.CommandText = "SELECT " + columnList + " FROM " + session.GetAdapter().xJ(StagingTable);
				dataAdapter.SelectCommand.CommandTimeout = this.commandTimeout;

				dataAdapter.InsertCommand = this.connection.CreateCommand();
				dataAdapter.InsertCommand.CommandText = insertSql;
				// No values are read back into the DataTable after each insert, which keeps
				// batched updates possible.
				dataAdapter.InsertCommand.UpdatedRowSource = System.Data.UpdateRowSource.None;

				dataAdapter.InsertCommand.CommandTimeout = this.commandTimeout;
			}

			this.columnReader = new ColumnSchemaReader(session, TargetTable);
		}


		/// <summary>
		/// Determine whether or not the cache server is at least as recent as the cache driver.
		/// </summary>
		/// <returns>Returns <B>true</B> if the server version is the same or newer; <B>false</B> otherwise.</returns>
		private bool SupportsMerge()
		{
			// Any failure while reading or parsing versions counts as "no merge support", so the
			// row-by-row path is used.
			try
			{
				// Get the driver version.
				string driverVersion = this.provider.GetExtraClause();
				if (driverVersion == null)
				{
					// Driver cannot be queried about version.
					return false;
				}

				// Get the server version.
				string serverVersion = null;
				serverVersion = this.connection.ServerVersion;


				// Only the first two dot-separated parts are compared. For example, server "12.4"
				// against driver "12.3" gives true, and "11.9" against "12.0" gives false.
				string[] serverParts = NameUtil.X(serverVersion, true, ".");
				string[] driverParts = NameUtil.X(driverVersion, true, ".");

				int iServerMajor = NameUtil.qe(serverParts[0]);
				int iDriverMajor = NameUtil.qe(driverParts[0]);

				if (iServerMajor > iDriverMajor)
				{
					// The server is a more recent version than the driver.
					return true;
				}
				else if (iServerMajor == iDriverMajor)
				{
					// The servers are the same version. Check minor version.
					if (NameUtil.qe(serverParts[1]) >= NameUtil.qe(driverParts[1]))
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
			} // try
			catch (System.Exception)
			{
				// If error, just set to safe state.
				return false;
			} // catch
		}

		/// <summary>
		/// Add the current row to the batch and move to the next one.
		/// </summary>
		public bool Append(IRecordCursor cursor, bool z013d2dc5)
		{
			// Append expects the cursor to be on a row already. It moves the cursor itself and
			// returns whether another row exists.
			bool committed = false;
			this.rowCount = rowCount + 1;

			// The first row opens the first transaction. Later transactions are opened after each
			// commit, and only if more rows follow.
			if (this.rowCount == 1)
			{
				SetTransaction(null);
				logger.Log("Batch Processor: Started transaction", 1);
			}

			// Prepare the statement.
			if (this.batchTable == null)
			{
				logger.Log(MessageFormatter.j("Batch Processor: Preparing statement: [{0}].", new object[] { this.insertSql }), 4);
				columnReader.l(cursor);

				logger.Log(MessageFormatter.j("Batch Processor: Prepared Parameters: {0}.", new object[] { columnReader.W() }), 4);

				object[] values = columnReader.D();
				// Parameter values bound here are only initial. Each parameter's SourceColumn
				// makes DataAdapter.Update take values from the batch table rows.
				BindParameters(dataAdapter.InsertCommand, true, null, values, true);
				this.batchTable = new System.Data.DataTable();
				object value = new object();
				for (int i = 0; i < targetColumns.Length; i++)
				{
					// Every column is typed as object, so any value the reader returns can be
					// stored without conversion.
					System.Data.DataColumn column = new System.Data.DataColumn(targetColumns[i].C(), value.GetType());
					if ((object)provider is PostgresDialect)
					{
						// A max length of -1 means no length limit on the column.
						column.MaxLength = -1;
					}
					this.batchTable.Columns.Add(column);
				}
			}
			else
			{
				columnReader.l(cursor);
			}

			// Add the new statement.
			this.batchTable.Rows.Add(columnReader.W(this.batchTable.Columns.Count));

			// Commits once per CommitInterval rows. With the default 50000, rows 1 to 50000 are
			// sent and committed at row 50000.
			if (this.rowCount % CommitInterval == 0)
			{
				// Execute the batch and close the transaction.
				dataAdapter.Update(this.batchTable);
				CommitTransaction();

				logger.Log("Batch Processor: Ended transaction", 1);

				// Cleared only after a commit, so each Update sends just the rows of the current
				// interval.
				this.batchTable.Rows.Clear();
				committed = true;
			}

			bool hasMoreRows = cursor.MoveNext();
			if (hasMoreRows && committed)
			{
				SetTransaction(null);
				logger.Log("Batch Processor: Started transaction", 1);
			}

			if (!hasMoreRows)
			{
				// The last row triggers the flush of any remainder. Callers must not call Append
				// again after it returns false.
				FinishBatch();
			}

			return hasMoreRows;
		} // Function Cache

		/// <summary>
		/// Drop the table; errors are rethrown.
		/// </summary>
		public void DropTable(TableRef tableName)
		{
			// Errors are logged and rethrown.
			DropTableSafely(tableName, true);
		} // Sub DeleteTable

		/// <summary>
		/// Drop the table; errors are only rethrown if requested.
		/// </summary>
		public void DropTableSafely(TableRef tableName, bool rethrow)
		{
			// When rethrow is false, failures are ignored and the drop is still logged as
			// executed.
			try
			{
				// Execute DROP TABLE.
				ExecuteNonQuery("DROP TABLE " + session.GetAdapter().xJ(tableName));
			}
			catch (System.Exception e)
			{
				if (rethrow)
				{
					logger.Log(NameUtil.aa("Batch Processor: Failed to drop table [{0}]. Error message: [{1}].", new string[] { tableName.A(), NameUtil.Ag(e) }), 1);
					throw e;
				}
			} // Try

			logger.Log(NameUtil.aa("Batch Processor: Executed query: DROP TABLE [{0}].", new string[] { tableName.A() }), 1);
		} // Sub DeleteTempTable

		/// <summary>
		/// Properly clean up after a load.
		/// </summary>
		public void CloseResources()
		{
			// Free all data on all structures.
			if (this.batchTable != null)
			{
				try
				{
					this.batchTable.Dispose();
				}
				catch (System.Exception)
				{
				}
				this.batchTable = null;
			}

			// Disposing an uncommitted transaction rolls back its work on most ADO.NET providers.
			if (this.Transaction != null)
			{
				this.Transaction.Dispose();
				this.Transaction = null;
			}

			if (this.dataAdapter != null)
			{
				this.dataAdapter.Dispose();
				this.dataAdapter = null;
			}

			// Close errors are swallowed so that disposal and nulling always happen.
			if (this.connection != null)
			{
				try
				{
					if (this.connection.State != System.Data.ConnectionState.Closed)
					{
						this.connection.Close();
					}
				}
				catch (System.Exception)
				{
				}
				this.connection.Dispose();
				this.connection = null;
			} // if fConnection
		} // Sub Cleanup

		/// <summary>
		/// Create the temporary table.
		/// </summary>
		private void CreateTempTable(bool rebuild)
		{
			TextBuilder arrBuilder = new TextBuilder();

			// Setup the Source and Destination table names.
			string source = session.GetAdapter().xJ(TargetTable);
			string destination = session.GetAdapter().xJ(StagingTable);

			// Drop the table and re-create it.
			if (session.TableExists(StagingTable))
			{
				DropTable(StagingTable);
			}

			// When the target exists, staging copies its structure, so column order matches and
			// the no-key merge can use SELECT *. PostgreSQL and a missing target both go to the
			// session's own table creation.
			if (!((object)provider is PostgresDialect) && session.TableExists(TargetTable))
			{
				if ((object)this.provider is MySqlAdoProvider)
				{
					try
					{
						// MySQL copies the target's own DDL under the new name. If that fails, it
						// falls back to CREATE TABLE ... SELECT.
						arrBuilder.tx(BuildMySqlCreateTableSql(this.connection, source, destination));
					}
					catch (System.Exception e)
					{
						logger.Log(MessageFormatter.j("Error: {0}", new object[] { e.Message }), 1);
						// WHERE 1=0 copies the columns but no rows.
						arrBuilder.tx("CREATE TABLE ").tx(destination).tx(" SELECT * FROM ").tx(source).tx(" WHERE 1=0");
					}
				}
				else if ((object)this.provider is OracleDialect2 || (object)this.provider is JetOleDbProvider)
				{
					arrBuilder.tx("SELECT * INTO ").tx(destination).tx(" FROM ").tx(source).tx(" WHERE 1=0");
				}
				else if ((object)this.provider is MySqlDialect2)
				{
					arrBuilder.tx("CREATE TABLE ").tx(destination).tx(" ( LIKE ").tx(source).tx(")");
				}
				else
				{
					arrBuilder.tx("CREATE TABLE ").tx(destination).tx(" AS SELECT * FROM ").tx(source).tx(" WHERE 1=0");
				}

				ExecuteNonQuery(arrBuilder.ToString());

				logger.Log(MessageFormatter.j("Executed query: [{0}].", new object[] { arrBuilder.ToString() }), 3);
			}
			else
			{
				// Let the session create the table.
				session.PrepareTable(StagingTable, cacheScope, targetColumns, rebuild);
			}
		} // Sub CreateTempTable

		/// <summary>
		/// Merge the temporary data into the destination table.
		/// </summary>
		public void MergeIntoTarget(bool force)
		{
			// KeyIndexes is filled by BuildStatements, so Prepare must have run first.
			bool hasNoKeys = KeyIndexes.Length == 0;

			// ***************************************************************************
			// Process the merge.
			// ***************************************************************************
			if (force || rowCount > 0)
			{
				// Begin merge transaction.
				Transaction = this.connection.BeginTransaction();

				try
				{
					// Setup the Source and Destination table names.
					string target = session.GetAdapter().xJ(TargetTable);
					string staging = session.GetAdapter().xJ(StagingTable);

					// Without keys nothing can be matched, so every staging row is appended. This
					// relies on both tables having the same column order.
					if (hasNoKeys)
					{
						string sql = "INSERT INTO " + target + " SELECT * FROM " + staging;

						logger.Log("Batch Processor: Executing query: " + sql, 1);

						ExecuteNonQuery(sql);
					}
					else
					{
						logger.Log(NameUtil.aa("Batch Processor: Executing merge from [{0}] to [{1}]", new string[] { TempTableName, TargetName }), 1);

						string mergeSql = provider.BuildMergeStatement(target, staging, ColumnNames, KeyIndexes);
						// An empty merge statement from the provider, or an older server, switches
						// to the row-by-row path.
						if (!NameUtil.qp(mergeSql) && UseMerge)
						{
							logger.Log("Batch Processor: Merge query: " + mergeSql, 1);

							// Execute merge query.
							ExecuteNonQuery(mergeSql);
						}
						else
						{
							MergeWithoutUpsert();
						}
					}
				}
				catch (System.Exception e)
				{
					// The staging table is not dropped on failure, so the next Process finds it
					// and can merge it again.
					this.Succeeded = false;
					CloseResources();
					throw e;
				}

				// Close the merge transaction.
				CommitTransaction();

				logger.Log(NameUtil.aa("Batch Processor: Executed merge from [{0}] to [{1}]. Transaction ended.", new string[] { TempTableName, TargetName }), 1);
			}

			// ***************************************************************************
			// Drop the temporary table.
			// ***************************************************************************
			this.DropTable(StagingTable);

			// Free all data on all structures.
			this.CloseResources();
		}

		private void FinishBatch()
		{
			// An empty load leaves nothing to merge, so staging is dropped and the session
			// reference to this writer is cleared.
			if (rowCount == 0)
			{
				this.DropTable(StagingTable);

				// Free all data on all structures.
				this.CloseResources();

				session.ber = null;
			}
			else
			{
				// Flushes rows left over after the last full interval. For example, 120000 rows
				// with interval 50000 commit twice in Append and the last 20000 here. With an
				// exact multiple, nothing is pending.
				if ((this.rowCount % this.CommitInterval) != 0)
				{
					this.dataAdapter.Update(this.batchTable);

					// Close the transaction.
					this.CommitTransaction();

					this.logger.Log("Batch Processor: Ended transaction", 1);
				}

				// Frees the adapter's commands but keeps the connection open for MergeIntoTarget.
				if (this.dataAdapter != null)
				{
					if (this.dataAdapter.SelectCommand != null)
					{
						this.dataAdapter.SelectCommand.Dispose();
					}
					if (this.dataAdapter.InsertCommand != null)
					{
						this.dataAdapter.InsertCommand.Dispose();
					}
					this.dataAdapter.Dispose();
				}
			}
		}

		/// <summary>
		/// Parameter order must match BuildStatements. Inserts bind every column. Updates skip key
		/// columns in SET, then bind the keys for WHERE.
		/// </summary>
		private void BindParameters(System.Data.Common.DbCommand command, bool isInsert, object[] keyValues, object[] values, bool setValues)
		{
			int parameterIndex = 0;
			int column = 0;

			// Column values; key columns are left out of an update.
			for (column = 0; column < this.ColumnNames.G(); column++)
			{
				bool isKey = false;

				if (!isInsert)
				{
					for (int i = 0; i < this.KeyIndexes.Length; i++)
					{
						if (column == this.KeyIndexes[i])
						{
							isKey = true;
						}
					} // for i    
				} // if       
				if (!isKey)
				{
					AddParameter(command, parameterIndex++, values[column], setValues);
				}
			} // for column

			if (!isInsert)
			{
				// WHERE
				for (column = 0; column < this.KeyIndexes.Length; column++)
				{
					AddParameter(command, parameterIndex++, keyValues[column], setValues);
				} // for column
			}
		}

		private void AddParameter(System.Data.Common.DbCommand command, int index, object value, bool setValue)
		{
			System.Data.Common.DbParameter param = command.CreateParameter();

			// Names are prefix + "p" + index, as written into the SQL by BuildStatements.
			param.ParameterName = this.parameterPrefix + "p" + index;
			if (setValue)
			{
				param.Value = value;
			} // if
			// Parameters at or beyond the column count are built but never added to the command.
			if (index < this.ColumnNames.G())
			{
				param.SourceColumn = this.ColumnNames.iJ(index);
				CacheAdapter.j(provider, param);

				// Add to the collection of parameters
				command.Parameters.Add(param);
			}
		}

		/// <summary>
		/// Create the column list, the insert and update SQL clauses and the list of primary key columns
		/// </summary>
		private void BuildStatements()
		{
			ColumnNames = new ItemList<string>();

			TextBuilder columns = new TextBuilder(); // Element list.
			TextBuilder parameters = new TextBuilder(); // Parameter list.
			TextBuilder update = new TextBuilder(); // Update SET list.

			int columnCount = targetColumns.Length;

			// Primary Key field positions in the destination
			ItemList<int> primaryKeyPositions = new ItemList<int>();

			// Primary Key column names in the destination
			ItemList<string> primaryKeys = new ItemList<string>();

			// Index used for "UPDATE" params.
			int updateIndex = 0;
			int column = 0;

			// One pass builds the column list, the insert placeholders p0..pn-1 and the update SET
			// list. Keys are collected for the WHERE clause.
			for (column = 0; column < columnCount; column++)
			{
				string columnName = targetColumns[column].C();
				ColumnNames.Add(columnName);

				// Column Name
				if (columns.f() > 0)
				{
					columns.tx(",");
				}
				columns.tx(provider.QuoteName(columnName));

				// Parameter List
				if (parameters.f() > 0)
				{
					parameters.tx(",");
				}
				// Insert placeholders use the column position. Update placeholders use
				// updateIndex, so the two numberings differ once a key column is present.
				parameters.tx(parameterPrefix + "p" + column);

				// Update List
				if (targetColumns[column].bT())
				{
					primaryKeys.Add(columnName);
					primaryKeyPositions.Add(column);
				}
				else
				{
					if (update.f() > 0)
					{
						update.tx(",");
					}
					update.tx(provider.QuoteName(columnName)).tx("=").tx(parameterPrefix + "p" + (updateIndex++));
				} // if key field
			}

			TextBuilder where = new TextBuilder();
			// Set up the arrays.
			KeyIndexes = new int[primaryKeyPositions.G()];
			KeyColumns = new string[primaryKeys.G()];

			for (column = 0; column < primaryKeys.G(); column++)
			{
				if (where.f() > 0)
				{
					where.tx(" AND ");
				}
				where.tx(provider.QuoteName(primaryKeys.iJ(column))).tx("=").tx(parameterPrefix + "p" + (updateIndex++));

				KeyIndexes[column] = primaryKeyPositions.iJ(column);
				KeyColumns[column] = primaryKeys.iJ(column);
			}

			// Concatenate all pieces together.
			this.columnList = columns.ToString();
			// With no non-key columns, SET is empty. MergeWithoutUpsert then leaves updateSql null
			// and does not use this clause.
			this.updateClause = " SET " + update.ToString() + " WHERE " + where.ToString();
			this.insertValuesClause = "(" + columns.ToString() + ") VALUES (" + parameters.ToString() + ")";
		}

		private void ExecuteNonQuery(string sql)
		{
			System.Data.Common.DbCommand command = this.connection.CreateCommand();

			command.CommandText = sql;

			// Every statement joins the current transaction, or none if it is null.
			command.Transaction = this.Transaction;

			// Set query timeout.
			command.CommandTimeout = this.commandTimeout;

			// Execute the command.
			command.ExecuteNonQuery();
		}

		/// <summary>
		/// Roll back the open transaction, if any.
		/// </summary>
		public void Rollback()
		{
			// Rollback errors are swallowed, so cleanup can continue after a failure.
			try
			{
				if (this.Transaction != null)
				{
					this.Transaction.Rollback();
					this.Transaction.Dispose();
					this.Transaction = null;
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Merge records if unable to use MERGE or any other version specific query.
		/// </summary>
		private void MergeWithoutUpsert()
		{
			System.Data.Common.DbConnection hSourceDb = null;

			System.Data.IDataReader hSourceReader = null;

			// rowCount is reused here. MergeIntoTarget always closes resources afterwards, so no
			// later batching reads this value.
			this.rowCount = 0;

			try
			{
				this.logger.Log("Batch processor: Executing merge without upsert", 1);

				// ***********************************************************************
				// 1. Setup Cache Queries
				// ***********************************************************************
				this.insertSql = "INSERT INTO " + session.GetAdapter().xJ(TargetTable) + this.insertValuesClause;

				// When every column is a key, there is nothing to update, so existing rows are
				// skipped.
				this.updateSql = (KeyIndexes.Length == ColumnNames.G() ? null : "UPDATE " + session.GetAdapter().xJ(TargetTable) + updateClause);

				// Pre-load the keys of the target table for reference.
				TypedHashtable<string, string> targetKeys = LoadTargetKeys();

				// Now open the source query.
				string sourceSql = "SELECT " + this.columnList + " FROM " + session.GetAdapter().xJ(StagingTable);

				// The staging table is read over a second connection. The main connection then
				// stays free to run inserts and updates inside the merge transaction.
				hSourceDb = this.provider.CreateConnection2(this.connectionString);
				hSourceDb.Open();
				System.Data.Common.DbCommand hSourceCommand = hSourceDb.CreateCommand();

				hSourceCommand.CommandText = sourceSql;

				// Set query timeout.
				hSourceCommand.CommandTimeout = this.commandTimeout;

				System.Data.Common.DbCommand hCommand = null;
				// Execute a query and merge results.
				hSourceReader = hSourceCommand.ExecuteReader();

				// Create the insert command.
				System.Data.Common.DbCommand cmdInsert = this.connection.CreateCommand();

				cmdInsert.CommandText = this.insertSql;

				cmdInsert.UpdatedRowSource = System.Data.UpdateRowSource.None;
				cmdInsert.Transaction = this.Transaction;

				cmdInsert.CommandTimeout = this.commandTimeout;

				System.Data.Common.DbCommand hTargetCommandUpdate = null;
				if (this.updateSql != null)
				{
					// Create the update command.
					hTargetCommandUpdate = this.connection.CreateCommand();

					hTargetCommandUpdate.CommandText = this.updateSql;

					hTargetCommandUpdate.UpdatedRowSource = System.Data.UpdateRowSource.None;
					hTargetCommandUpdate.Transaction = this.Transaction;
					hTargetCommandUpdate.CommandTimeout = this.commandTimeout;
				}

				// ***********************************************************************
				// Execute Update and insert.
				// ***********************************************************************
				while (hSourceReader.Read())
				{
					TextBuilder key = new TextBuilder();
					object[] keyValues = new object[KeyIndexes.Length];

					for (int i = 0; i < KeyIndexes.Length; i++)
					{
						// The key is the concatenation of the key values, each prefixed with its
						// length. It must be built the same way as in LoadTargetKeys to match.
						string part = hSourceReader[KeyIndexes[i]].ToString();
						key.tx(part.Length + ":" + part);
						keyValues[i] = hSourceReader[KeyIndexes[i]];
					} // for i

					// Determine if the row exists in the cache or not.
					bool bInsert = !targetKeys.ContainsKey(key.ToString());
					if (!bInsert && this.updateSql == null)
					{
						continue;
					} // if

					// ***********************************************************
					// Set up parameters for execution.
					// ***********************************************************
					columnReader.C(hSourceReader);
					logger.Log(MessageFormatter.j("Batch Processor: Prepared Parameters: {0}.", new object[] { this.columnReader.W() }), 4);

					object[] values = this.columnReader.D();

					if (bInsert)
					{
						hCommand = cmdInsert;
					}
					else
					{
						hCommand = hTargetCommandUpdate;
					}

					// Empty the command parameters.
					hCommand.Parameters.Clear();

					BindParameters(hCommand, bInsert, keyValues, values, true);

					hCommand.ExecuteNonQuery();
				} // while

				cmdInsert.Dispose();
				if (hTargetCommandUpdate != null)
				{
					hTargetCommandUpdate.Dispose();
				}

				// Free the source command
				hSourceCommand.Dispose();
			}
			finally
			{
				if (hSourceReader != null)
				{
					try
					{
						hSourceReader.Close();
					}
					catch (System.Exception)
					{
					} // try
				} // if
				// The source connection is always closed, even if the merge fails.
				if (hSourceDb != null)
				{
					hSourceDb.Close();
				}
			} // try
		} // MergeWithoutUpsert


		// Cache the key values of the entire target table.
		private TypedHashtable<string, string> LoadTargetKeys()
		{
			System.Data.IDataReader hSourceReader = null;

			TypedHashtable<string, string> reply = new TypedHashtable<string, string>();

			System.Data.Common.DbCommand hSourceCommand = null;
			try
			{
				TextBuilder fieldList = new TextBuilder();
				int i = 0;
				// Columns are selected in KeyColumns order, so reader position i lines up with
				// KeyIndexes[i].
				while (i < KeyColumns.Length)
				{
					if (fieldList.f() > 0)
					{
						fieldList.tx(",");
					}
					fieldList.tx(provider.QuoteName(KeyColumns[i]));

					++i;
				} // For Index

				string sql = "SELECT " + fieldList.ToString() + " FROM " + this.session.GetAdapter().xJ(this.TargetTable);
				// ***********************************************************************
				// Cache the key columns of the entire target table.
				// ***********************************************************************
				hSourceCommand = this.connection.CreateCommand();
				hSourceCommand.CommandText = sql;

				// Reads inside the merge transaction, which some providers require on a connection
				// with an open transaction.
				hSourceCommand.Transaction = this.Transaction;
				hSourceCommand.CommandTimeout = this.commandTimeout;

				hSourceReader = hSourceCommand.ExecuteReader();

				while (hSourceReader.Read())
				{
					TextBuilder key = new TextBuilder();
					for (i = 0; i < KeyIndexes.Length; i++)
					{
						string part = hSourceReader[i].ToString();
						key.tx(part.Length + ":" + part);
					} // for i

					// The key set is used, not the value. Replace makes duplicate keys harmless.
					reply.Replace(key.ToString(), "");
				} // while
			}
			finally
			{
				if (hSourceReader != null)
				{
					try
					{
						hSourceReader.Close();
					}
					catch (System.Exception)
					{
					} // try
				} // if

				try
				{
					hSourceCommand.Dispose();
				}
				catch (System.Exception)
				{
				} // catch
			} // try

			return reply;
		} // DownloadTargetTable

		private static string BuildMySqlCreateTableSql(System.Data.Common.DbConnection connection, string tableName, string newTableName)
		{
			System.Data.IDataReader dataReader = null;
			System.Data.Common.DbCommand command = null;

			string createTableCode = null;

			try
			{
				// The second column of SHOW CREATE TABLE holds the DDL text.
				string sql = "SHOW CREATE TABLE " + tableName;
				command = connection.CreateCommand();
				command.CommandText = sql;
				dataReader = command.ExecuteReader();

				if (dataReader.Read())
				{
					createTableCode = dataReader.GetString(1);
				}

				if (createTableCode == null)
				{
					throw CacheErrors.W("BatchProcessor", "The CREATE TABLE '{0}' query is not found for MySQL cache Db.", new object[] { tableName });
				}
			}
			finally
			{
				if (dataReader != null)
				{
					try
					{
						dataReader.Close();
					}
					catch (System.Exception)
					{
					}
				}
			}

			if (createTableCode != null)
			{
				IdentifierInput sqlParser = new IdentifierInput(createTableCode);
				SqlToken token = sqlParser.W();
				// The name after CREATE TABLE is skipped, and the rest of the DDL is kept under
				// the new name. If the text does not start that way, it is returned unchanged.
				if (NameUtil.TF(token.bbb, "CREATE"))
				{
					token = sqlParser.W();
					if (NameUtil.TF(token.bbb, "TABLE"))
					{
						sqlParser.W();
						createTableCode = "CREATE TABLE " + newTableName + " " + ColumnDefinitionBuilder.E(createTableCode, sqlParser.r());
					} // if TABLE
				} // if CREATE
			} // if createTableCode

			return createTableCode;
		} // Function ConstructCreateTableQueryForMySQL

		/// <summary>
		/// Use the given transaction, or start a new one, for the batch commands.
		/// </summary>
		public void SetTransaction(System.Data.Common.DbTransaction transaction)
		{
			// Passing null starts a new transaction on this writer's connection.
			this.Transaction = transaction;
			if (this.Transaction == null)
			{
				this.Transaction = this.connection.BeginTransaction();
			}
			// Both adapter commands must join the transaction, or DataAdapter.Update runs outside
			// it.
			this.dataAdapter.InsertCommand.Transaction = this.Transaction;
			this.dataAdapter.SelectCommand.Transaction = this.Transaction;
		}
		public void CommitTransaction() {
			Transaction.Commit( );
			Transaction.Dispose( );
			Transaction = null;
		}

		// ***************************************************************************************
		// Private data members.
		// ***************************************************************************************


		// Accessors.
		private CacheSession session;
		private ColumnInfo[] targetColumns;
		private CacheScope cacheScope;

		private DataProvider2 provider;

		private string connectionString;

		private IIndexWriter logger;

		public System.Data.Common.DbTransaction Transaction;
		private System.Data.DataTable batchTable;

		/// <summary>
		/// Cleared when the merge fails.
		/// </summary>
		public bool Succeeded = true;
		/// <summary>
		/// Whether the provider's merge statement may be used.
		/// </summary>
		public bool UseMerge = true;
		/// <summary>
		/// Set once the batch has been prepared.
		/// </summary>
		public bool Initialized = false;
		/// <summary>
		/// Generate SQL command statements.
		/// </summary>
		private string updateClause;


		private string insertValuesClause;


		private string insertSql;


		private string updateSql;


		private System.Data.Common.DbConnection connection = null;

		private int batchSize = 100;
		private int commandTimeout = 300;

		private long rowCount = 0;
		public int CommitInterval = 50000;

		private string columnList;


		private string parameterPrefix;


		private ColumnSchemaReader columnReader;

		private System.Data.Common.DbDataAdapter dataAdapter = null;
	} // Class BatchWriter

	/// <summary>
	/// Totals of a batch operation.
	/// </summary>
	internal class BatchTotals
	{
		public DateFormatter Context;
		/// <summary>
		/// Total number of rows inserted into the Cache
		/// </summary>
		public int RowCount;
		/// <summary>
		/// Error raised during the operation, if any.
		/// </summary>
		public System.Exception Error;

		public BatchTotals()
		{
			RowCount = 0;
		} // Function New

		/// <summary>
		/// Update from another BatchTotals instance
		/// </summary>
		public void Accumulate(BatchTotals b)
		{
			// Row counts add up. When several errors occur, the last non-null one is kept.
			RowCount += b.RowCount;
			if (b.Error != null)
			{
				Error = b.Error;
			} // if
		} // Sub Update
	} // Class BatchTotals

	/// <summary>
	/// Options of a batch operation.
	/// </summary>
	internal class BatchOptions
	{
		public int LogMask;
		public int FailMask;
		public int MergeMask;
		public bool UseTransactions;
		public bool IgnoreErrors;
		public int Retries;
		public int MaxBatch;
		public int MaxLength;
		public int Timeout;
		public string Schema;
		public string Prefix;
		public bool Verbose;
		public int MaxRows;
		public bool Enabled;
		public bool Strict;

		/// <summary>
		/// Constructor.
		/// </summary>
		public BatchOptions()
		{
			// ***********************************************
			// Set all default vars.
			// ***********************************************
			LogMask = 3;
			FailMask = 0;
			// 26 sets bits 2, 8 and 16.
			MergeMask = 26;
			UseTransactions = true;
			IgnoreErrors = false;
			Retries = 0;
			MaxBatch = 100;
			MaxLength = -1;
			Timeout = 300;
			Schema = null;
			Prefix = null;
			Verbose = false;
			MaxRows = -1;
			Enabled = true;
			Strict = false;
		} // Sub New

		/// <summary>
		/// Test the log flags.
		/// </summary>
		public bool HasLogFlag(int b)
		{
			bool d;

			// True if any bit of the argument is set in the mask. For example, HasLogFlag(2) with
			// mask 3 is true.
			d = (LogMask & b) > 0;
			return d;

		}

		/// <summary>
		/// Test the merge flags.
		/// </summary>
		public bool HasMergeFlag(int b)
		{
			bool d;

			d = (MergeMask & b) > 0;
			return d;

		}

		/// <summary>
		/// Test the fail flags.
		/// </summary>
		public bool HasFailFlag(int b)
		{
			bool d;

			d = (this.FailMask & b) > 0;
			return d;
		}

		/// <summary>
		/// Copy of the options.
		/// </summary>
		/// <returns></returns>
		public BatchOptions Clone()
		{
			// Every field is copied, so a change to the copy never affects this instance.
			BatchOptions d;

			// ***********************************************
			// Create a new options object.
			// ***********************************************
			BatchOptions p = new BatchOptions();

			// ***********************************************
			// Copy the settings.
			// ***********************************************
			p.LogMask = this.LogMask;
			p.FailMask = this.FailMask;
			p.MergeMask = this.MergeMask;
			p.UseTransactions = this.UseTransactions;
			p.IgnoreErrors = this.IgnoreErrors;
			p.Retries = this.Retries;
			p.MaxBatch = this.MaxBatch;
			p.MaxLength = this.MaxLength;
			p.Timeout = this.Timeout;
			p.Schema = this.Schema;
			p.Prefix = this.Prefix;
			p.Verbose = this.Verbose;
			p.MaxRows = this.MaxRows;
			p.Enabled = this.Enabled;
			p.Strict = this.Strict;

			d = p;
			return d;

		} // Function Clone
	} // Class BatchOptions

	/// <summary>
	/// Routes the metadata and query calls to the cache session.
	/// </summary>
	internal class ProviderAdapter : Database, IMetaDataListener
	{
		private CacheSession session;
		private MongoConnection owner;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ProviderAdapter(MongoConnection owner, CacheSession session)
		{
			this.owner = owner;
			this.session = session;
		}

		public ProviderOptions2 GetSourceNode()
		{
			ProviderOptions2 d;
			d = owner.GetNativeDriver();
			return d;
		}

		public void SetParent(IMetaDataListener parent)
		{
		}

		public IMetaDataListener GetParent()
		{
			IMetaDataListener d = null;
			return d;
		}

		public void SetSource(IDataSource source)
		{
			this.owner = (MongoConnection)source;
		}

		public bool IsEnabled()
		{
			bool d;
			d = true;
			return d;
		}

		public void SetFlag(bool value)
		{
		}

		public void Reset()
		{
		}

		public void BeginScope()
		{
		}

		public void EndScope()
		{
		}

		public int GetDepth()
		{
			int d;
			d = 0;
			return d;
		}

		public void SetDepth(int depth)
		{
		}

		public string[] GetNames()
		{
			string[] d;
			d = new string[0];
			return d;
		}

		public SchemaInfo[] GetIndexes(string catalog)
		{
			SchemaInfo[] d;
			d = new SchemaInfo[0];
			return d;
		}

		public TableInfo[] GetTables(string catalog, string schema, string table)
		{
			TableInfo[] f;
			f = new TableInfo[0];
			return f;
		}

		public TableInfo[] GetViews(string catalog, string schema, string table)
		{
			TableInfo[] f;
			f = new TableInfo[0];
			return f;
		}

		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			ColumnInfo[] f;

			// Closing brackets in the name are doubled so the table name stays one bracketed
			// identifier.
			CommandText hQuery = CommandText.r("SELECT * FROM [" + (table == null ? null : table.Replace("]", "]]"))
			 + "]");
			IRecordCursor hReader = OpenReader(new CommandRequest(hQuery, 1), null, 2);
			try
			{
				f = hReader.GetColumns();
			}
			finally
			{
				hReader.Close();
			}
			return f;
		}

		public IndexInfo[] GetConstraints(string catalog, string schema, string table)
		{
			IndexInfo[] f;
			f = new IndexInfo[0];
			return f;
		}

		public ProcedureInfo[] GetTriggers(string catalog, string schema, string table)
		{
			ProcedureInfo[] f;
			f = new ProcedureInfo[0];
			return f;
		}

		public ParameterInfo2[] GetFunctions(string catalog, string schema, string name)
		{
			ParameterInfo2[] f;
			f = new ParameterInfo2[0];
			return f;
		}

		public IRecordCursor ExecuteReader(CommandRequest request)
		{
			IRecordCursor d = null;
			return d;
		}

		/// <summary>
		/// Execute the query against the cache session.
		/// </summary>
		public virtual IRecordCursor OpenReader(CommandRequest request, QueryParameters parameters, int behavior)
		{
			IRecordCursor hReader;
			CacheOptions metaInfo;

			// The option is changed on the session before it opens, so this query runs with it
			// turned off.
			metaInfo = session.GetOptions();
			metaInfo.bdt = false;
			session.ApplyOptions(metaInfo);

			session.Open();
			try
			{
				CommandText pQuery = request.j();

				string pSQL = session.GetQueryText(pQuery);

				// Statements that return no rows produce a result holding only the affected-row
				// count.
				if (ReturnsRows(pQuery, owner))
				{
					hReader = OpenCursor(session, owner, pSQL, pQuery.K().I(), parameters, behavior);
				}
				else
				{
					int rowsAffected = session.RunCommand(pSQL, parameters);
					hReader = new CacheResult(rowsAffected);
				}
			}
			finally
			{
				// The session is released in every case, including after a cursor is returned.
				session.Release();
			} // try
			return hReader;
		} // Execute

		public void Flush()
		{
		}

		// Opens a connection
		public void Commit()
		{
			session.Open();
		}

		// Close a connection
		public void Close()
		{
			session.Release();
		}

		public void Rollback()
		{
		}

		public Database GetChild()
		{
			Database d;
			d = null;
			return d;
		}

		public string QuoteIdentifier(string name)
		{
			string d;
			if (session != null && session.GetAdapter() != null)
			{
				d = session.GetAdapter().G(name);
			}
			else
			{
				// Fallback bracket quoting. For example, a]b becomes [a]]b].
				d = "[" + (name == null ? null : name.Replace("]", "]]")) + "]";
			}
			return d;
		}

		public string FormatDataType(bool isBinaryLargeObject, int maxtyp, int norminsize, int lenWide, int lenNarrow)
		{
			string d;
			if (session != null && session.GetAdapter() != null)
			{
				d = session.GetAdapter().k(isBinaryLargeObject, maxtyp, norminsize, lenWide, lenNarrow);
			}
			else
			{
				d = "Text";
			}
			return d;
		}

		/// <summary>
		/// Opens a reader for the query and wraps it in a result set cursor.
		/// </summary>
		/// <returns>Cursor over the reader.</returns>
		private static IRecordCursor OpenCursor(CacheSession c, MongoConnection connection, string sql,
			string queryName, QueryParameters parameters, int behavior)
		{
			try
			{
				// **************************************************************
				// Attempt to open the connection always
				// **************************************************************
				c.Open();

				// **************************************************************
				// Execute the query and extract the reader object.
				// **************************************************************
				System.Data.IDataReader f = c.ExecuteReader
						(sql, (System.Data.CommandBehavior)behavior | System.Data.CommandBehavior.KeyInfo, parameters);

				// Instantiate a result set.
				return new ResultSetCursor(f, -1, (SchemaProviderBase)null);
			}
			catch (System.Exception ex)
			{
				// On load error, reset the connection.
				c.Release();
				throw ex;
			}
		}

		private static bool ReturnsRows(CommandText q, MongoConnection x)
		{
			bool d;
			// With tracing enabled, every command is treated as returning rows.
			if (x.IsTraceEnabled())
			{
				d = true;
			}
			else
			{
				d = (q.T() != null || q.bd() != null || q.ba() != null || q.bO() != null);
			}
			return d;
		}

	} // Class ProviderAdapter
} // Namespace DataProvider
