/*
 * Stages rows in a temporary copy of a target table and then moves them into the target. Execute
 * opens the connection and builds the SQL, first recovering any temp table an earlier run left
 * behind. AddRow is then called for each source row: it buffers rows in a DataTable, which a
 * DbDataAdapter writes to the temp table inside transactions committed every CommitInterval rows,
 * and it calls Finish when no rows remain. MergeIntoTarget then appends, runs the provider's merge
 * statement, or upserts row by row, and finally drops the temp table. The connection, Transaction,
 * adapter, pendingRows and rowCount are shared across these calls.
 */
using System;
using System.Data;
using System.Data.Common;

namespace DbBatchProcessing {
	internal class BatchProcessor {
		public string																										TargetTableName;
		public string																										TempTableName;
		public Me																											TargetTable;
		public Me																											TempTable;
		public YsA<string>																									ColumnNames;
		/// <summary>
		/// Clauses built by BuildStatements. insertSql is first pointed at the temp table in Open
		/// and later rebuilt for the target table in MergeWithoutUpsert.
		/// </summary>
		private string																										updateSetClause,insertValuesClause,insertSql,updateSql,columnList,parameterPrefix,connectionString;
		private ej																											provider;
		private sB																											logger;
		private KG[]																										columns;
		private YiG																											cache;
		private Bi																											source;
		private Yip																											rowParameters;
		public DbTransaction																								Transaction;
		private DataTable																									pendingRows;
		/// <summary>
		/// IsHealthy is cleared when a leftover temp table is found or a merge fails.
		/// IsVersionSupported stays false unless CheckServerVersion passes, and false forces
		/// MergeWithoutUpsert.
		/// </summary>
		public bool																											IsHealthy = true,IsVersionSupported = true,IsInitialized = false,RequiresMerge = false;
		/// <summary>
		/// Positions in ColumnNames of the key columns, in column order, with KeyColumns holding
		/// their names. Both stay null until BuildStatements runs, and an empty KeyIndexes makes
		/// MergeIntoTarget append instead of merge.
		/// </summary>
		public int[]																										KeyIndexes = null;
		public string[]																										KeyColumns = null;
		private DbConnection																								connection = null;
		/// <summary>
		/// Defaults only; Open replaces batchSize, commandTimeout and CommitInterval with the
		/// cache's settings.
		/// </summary>
		private int																											batchSize = 100,commandTimeout = 300;
		private long																										rowCount = 0;
		public int																											CommitInterval = 50000;
		private DbDataAdapter																								adapter = null;
		
		
		
		public BatchProcessor(YiG cacheStore,KG[] cacheColumns,Bi target) {
			cache = cacheStore;
			columns = cacheColumns;
			TargetTableName = target.e();
			TargetTable = target.Kv();
			TempTableName = YiW.k(cache.J(),cache.u().d,TargetTableName,"_TEMP");
			TempTable = new Me(TargetTable.G(),TargetTable.u(),TempTableName,TempTableName);
		}
		
		public void Execute(Bi target) {
			// A temp table remains from an earlier run. Force is passed to the merge because Open
			// has just reset rowCount to 0, and without it nothing would be merged.
			if(cache.P(TempTable)) {
				Open(false);
				IsHealthy = false;
				RequiresMerge = true;
				if(cache.P(TargetTable)) {
					if(cache.u().T || cache.u().axc) 
						  {DropTempTable(TempTable);} else 
						  {MergeIntoTarget(true);}
				}
			}
			// Open(true) creates a new connection, an empty temp table and the adapter that AddRow
			// needs.
			Open(true);
			source = target;
		}
		
		/// <summary>
		/// Reads the cache's settings, opens a new connection, builds all column-derived SQL and
		/// restarts rowCount at 0. Only with prepareInsert does it recreate the temp table and
		/// prepare the adapter that AddRow and SetTransaction rely on.
		/// </summary>
		private void Open(bool prepareInsert) {
			logger = cache.axu;
			provider = cache.J().nq();
			connectionString = cache.J().q();
			parameterPrefix = cache.J().nG();
			batchSize = cache.u().axd;
			commandTimeout = cache.u().X;
			connection = provider.Lb(connectionString);
			CommitInterval = cache.u().j;
			connection.Open();
			IsVersionSupported = CheckServerVersion();
			BuildStatements();
			rowCount = 0;
			IsInitialized = true;
			if(prepareInsert) {
				CreateTempTable(cache.u().F);
				insertSql = "INSERT INTO " + cache.J().H(TempTable) + insertValuesClause;
				string providerName = provider.ig();
				// This provider name is matched as a string and served by isQ.j; every other name
				// goes through DbProviderFactories.GetFactory, which throws for an unregistered
				// provider.
				if(providerName == "Community.CsharpSqlite.SQLiteClient.SqliteConnection") {
					adapter = isQ.j.CreateDataAdapter();
				}else {
					adapter = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
				}
				// Setting UpdateBatchSize can throw on providers without batch support. The error
				// is logged, and the adapter keeps its default of one statement per row.
				try {
					adapter.UpdateBatchSize = batchSize;
				}catch(Exception) {
					logger.rX("Batch Processor: Cache server or cache driver does not support batch operations. Using single statements.",1);
				}
				adapter.SelectCommand = connection.CreateCommand();
				adapter.SelectCommand.CommandText = "SELECT " + columnList + " FROM " + cache.J().H(TempTable);
				adapter.SelectCommand.CommandTimeout = commandTimeout;
				adapter.InsertCommand = connection.CreateCommand();
				adapter.InsertCommand.CommandText = insertSql;
				// UpdateRowSource.None stops the adapter from reading results back into the
				// DataTable rows after each insert. The command's parameters are added later, in
				// AddRow, on the first row.
				adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
				adapter.InsertCommand.CommandTimeout = commandTimeout;
			}
			rowParameters = new Yip(cache,TargetTable);
		}
		
		/// <summary>
		/// Compares the server's major and minor version with the provider's minimum. For example,
		/// server 8.0 against 5.7 passes on the major, while 5.6 against 5.7 fails on the minor. A
		/// null minimum, or any exception while reading or parsing, gives false.
		/// </summary>
		private bool CheckServerVersion() {
			try {
				string requiredVersion = provider.Ln();
				if(requiredVersion == null) 
					  {return false;}
				string serverVersion = null;
				serverVersion = connection.ServerVersion;
				string[] serverParts = xi.g(serverVersion,true,".");
				string[] requiredParts = xi.g(requiredVersion,true,".");
				int serverMajor = xi.Ye(serverParts[0]);
				int requiredMajor = xi.Ye(requiredParts[0]);
				if(serverMajor >  requiredMajor)  
					  {return true;}
				if(serverMajor == requiredMajor) 
				        {
					if(xi.Ye(serverParts[1]) >= xi.Ye(requiredParts[1])) 
					         {return true;}
					
					return false;
				}
				return false;
			}catch(Exception) {
				return false;
			}
		}
		
		/// <summary>
		/// Adds one source row to the buffer; the caller keeps calling while it returns true. The
		/// first row begins a transaction.
		/// </summary>
		public bool AddRow(eB reader,bool option) {
			bool	committed = false;
			rowCount++;
			if(rowCount == 1) {
				SetTransaction(null);
				logger.rX("Batch Processor: Started transaction",1);
			}
			// Runs on the first call only. It creates insert parameters p0..pN-1 and a DataTable
			// with one object-typed column per cache column; each parameter's SourceColumn ties it
			// to the matching DataTable column.
			if(pendingRows == null) {
				logger.rX(Ac.Y("Batch Processor: Preparing statement: [{0}].",new object[] {insertSql}),4);
				rowParameters.V(reader);
				logger.rX(Ac.Y("Batch Processor: Prepared Parameters: {0}.",new object[] {rowParameters.B()}),4);
				object[] values = rowParameters.u();
				AddParameters(adapter.InsertCommand,true,null,values,true);
				pendingRows = new DataTable();
				for(int index = 0;index < columns.Length;index++) {
					object sample = new object();
					DataColumn column = new DataColumn(columns[index].f(),sample.GetType());
					if(provider is YGR) {
						column.MaxLength = -1;
					}
					pendingRows.Columns.Add(column);
				}
			}else {
				rowParameters.V(reader);
			}
			pendingRows.Rows.Add(rowParameters.D(pendingRows.Columns.Count));
			// With CommitInterval 50000, rows 50000 and 100000 flush and commit the buffer. The
			// next transaction starts only if more rows follow, so none is left open at the end.
			if(rowCount % CommitInterval == 0) {
				adapter.Update(pendingRows);
				CommitTransaction();
				logger.rX("Batch Processor: Ended transaction",1);
				pendingRows.Rows.Clear();
				committed = true;
			}
			// The result of reader.Ls is both the return value and the end signal: false runs
			// Finish, which writes any rows still buffered.
			bool	hasMore = reader.Ls();
			if(hasMore && committed) {
				SetTransaction(null);
				logger.rX("Batch Processor: Started transaction",1);
			}
			if(!hasMore) {
				Finish();
			}
			bool	result = hasMore;
			return result;
		}
		
		public void DropTempTable(Me table) {
			DropTable(table,true);
		}
		
		/// <summary>
		/// With rethrow false, a failed DROP is ignored and the success message is still logged.
		/// DropTempTable always passes true.
		/// </summary>
		public void DropTable(Me table,bool rethrow) {
			try {
				ExecuteNonQuery("DROP TABLE " + cache.J().H(table));
			}catch(Exception ex) {
				if(rethrow) {
					logger.rX(xi.GL("Batch Processor: Failed to drop table [{0}]. Error message: [{1}].",new string[] {table.P(),xi.Gt(ex)}),1);
					throw;
				}
			}
			logger.rX(xi.GL("Batch Processor: Executed query: DROP TABLE [{0}].",new string[] {table.P()}),1);
		}
		
		/// <summary>
		/// Releases the buffer, transaction, adapter and connection, setting each to null so a
		/// repeated call does nothing more; errors while closing are ignored. A transaction still
		/// open here is disposed without a commit.
		/// </summary>
		public void Cleanup() {
			if(pendingRows != null) {
				try {
					pendingRows.Dispose();
				}catch(Exception) {
					;
				}
				pendingRows = null;
			}
			if(Transaction != null) {
				Transaction.Dispose();
				Transaction = null;
			}
			if(adapter != null) {
				adapter.Dispose();
				adapter = null;
			}
			if(connection != null) {
				try {
					if(connection.State != ConnectionState.Closed) {
						connection.Close();
					}
				}catch(Exception) {
					;
				}
				connection.Dispose();
				connection = null;
			}
		}
		
		/// <summary>
		/// Drops any existing temp table. When the provider is not YGR and cache.P(TargetTable)
		/// holds, it copies the target's column layout with provider-specific SQL, where the WHERE
		/// 1=0 forms copy columns but no rows. Otherwise cache.c creates the table from source and
		/// the column list.
		/// </summary>
		private void CreateTempTable(bool option) {
			YNM sql = new YNM();
			string targetName = cache.J().H(TargetTable);
			string tempName = cache.J().H(TempTable);
			if(cache.P(TempTable)) {
				DropTempTable(TempTable);
			}
			if(!(provider is YGR) && cache.P(TargetTable)) {
				if(provider is YGj) {
					try {
						// For YGj, the target's own SHOW CREATE TABLE text is reused with the new
						// name; any failure falls back to CREATE TABLE ... SELECT.
						sql.UQ(BuildMySqlCreateTable(connection,targetName,tempName));
					}catch(Exception ex) {
						logger.rX(Ac.Y("Error: {0}",new object[] {ex.Message}),1);
						sql.UQ("CREATE TABLE ").UQ(tempName).UQ(" SELECT * FROM ").UQ(targetName).UQ(" WHERE 1=0");
					}
				}else {
					if(provider is YGe || provider is YGf) {
						sql.UQ("SELECT * INTO ").UQ(tempName).UQ(" FROM ").UQ(targetName).UQ(" WHERE 1=0");
					}else {
						if(provider is YGp) {
							sql.UQ("CREATE TABLE ").UQ(tempName).UQ(" ( LIKE ").UQ(targetName).UQ(")");
						}else {
							sql.UQ("CREATE TABLE ").UQ(tempName).UQ(" AS SELECT * FROM ").UQ(targetName).UQ(" WHERE 1=0");
						}
					}
				}
				ExecuteNonQuery(sql.ToString());
				logger.rX(Ac.Y("Executed query: [{0}].",new object[] {sql.ToString()}),3);
			}else {
				cache.c(TempTable,source,columns,option);
			}
		}
		
		/// <summary>
		/// Moves the temp table's rows into the target within one transaction, then drops the temp
		/// table and calls Cleanup. After that the processor needs a fresh Open before it can be
		/// used again.
		/// </summary>
		public void MergeIntoTarget(bool force) {
			bool appendOnly = KeyIndexes.Length == 0;
			// Skipped when no rows were counted and force is false; the temp table is still
			// dropped below.
			if(force || rowCount > 0) {
				Transaction = connection.BeginTransaction();
				try {
					string	targetName = cache.J().H(TargetTable);
					string	tempName = cache.J().H(TempTable);
					if(appendOnly) {
						// INSERT ... SELECT * relies on the temp table having the target's columns
						// in the same order, which holds when CreateTempTable copied the target's
						// layout.
						string	insertQuery = "INSERT INTO " + targetName + " SELECT * FROM " + tempName;
						logger.rX("Batch Processor: Executing query: " + insertQuery,1);
						ExecuteNonQuery(insertQuery);
					}else {
						logger.rX(xi.GL("Batch Processor: Executing merge from [{0}] to [{1}]",new string[] {TempTableName,TargetTableName}),1);
						string	mergeQuery = provider.p(targetName,tempName,ColumnNames,KeyIndexes);
						// When xi.Yh reports the merge text as unusable, or the server version
						// check failed, rows are upserted one at a time instead.
						if(xi.Yh(mergeQuery) || !IsVersionSupported) {
							MergeWithoutUpsert();
						}else {
							logger.rX("Batch Processor: Merge query: " + mergeQuery,1);
							ExecuteNonQuery(mergeQuery);
						}
					}
				}catch(Exception) {
					// On failure the temp table is not dropped, so a later Execute finds it and
					// can merge it again. Cleanup releases the transaction and connection before
					// the rethrow.
					IsHealthy = false;
					Cleanup();
					throw;
				}
				CommitTransaction();
				logger.rX(xi.GL("Batch Processor: Executed merge from [{0}] to [{1}]. Transaction ended.",new string[] {TempTableName,TargetTableName}),1);
			}
			DropTempTable(TempTable);
			Cleanup();
		}
		
		/// <summary>
		/// Called by AddRow after the last row. With no rows, the temp table is dropped, everything
		/// is released and cache.X is cleared. Otherwise the remaining buffer is written unless the
		/// count fell exactly on CommitInterval: 120000 rows with 50000 leaves 20000 to flush,
		/// while 100000 leaves none. The connection stays open for MergeIntoTarget.
		/// </summary>
		private void Finish() {
			if(rowCount == 0) {
				DropTempTable(TempTable);
				Cleanup();
				cache.X = null;
			}else {
				if(rowCount % CommitInterval != 0) {
					adapter.Update(pendingRows);
					CommitTransaction();
					logger.rX("Batch Processor: Ended transaction",1);
				}
				if(adapter != null) {
					if(adapter.SelectCommand != null) {
						adapter.SelectCommand.Dispose();
					}
					if(adapter.InsertCommand != null) {
						adapter.InsertCommand.Dispose();
					}
					adapter.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Adds parameters in the order the SQL from BuildStatements expects. Inserts get every
		/// column in order; updates get the non-key columns first, then keyValues in KeyIndexes
		/// order for the WHERE clause. With key id first and columns name and qty, an update gets
		/// p0=name, p1=qty, p2=id.
		/// </summary>
		private void AddParameters(DbCommand command,bool isInsert,object[] keyValues,object[] values,bool assignValues) {
			int parameterIndex = 0;
			for(int column = 0;column < ColumnNames.N();column++) {
				bool isKey = false;
				if(!isInsert) {
					foreach(int keyIndex in KeyIndexes) {
						if(column == keyIndex) {
							isKey = true;
						}
					}
				}
				if(!isKey) {
					AddParameter(command,parameterIndex++,values[column],assignValues);
				}
			}
			if(!isInsert) {
				for(int column = 0;column < KeyIndexes.Length;column++) {
					AddParameter(command,parameterIndex++,keyValues[column],assignValues);
				}
			}
		}
		
		private void AddParameter(DbCommand command,int index,object value,bool assignValue) {
			DbParameter	parameter = command.CreateParameter();
			// The prefix, "p" and the index match the placeholders written by BuildStatements.
			parameter.ParameterName = parameterPrefix + "p" + index;
			if(assignValue) {
				parameter.Value = value;
			}
			if(index < ColumnNames.N()) {
				// SourceColumn names the DataTable column that adapter.Update reads the value
				// from.
				parameter.SourceColumn = ColumnNames.Kn(index);
				YGM.I(provider,parameter);
				command.Parameters.Add(parameter);
			}
		}
		
		/// <summary>
		/// Builds the column list, the insert VALUES clause and the update SET ... WHERE clause,
		/// and records as keys the columns whose jg() is true. Insert placeholders use each
		/// column's position. SET placeholders count only non-key columns, and the WHERE
		/// placeholders continue that count. For (id key, name, qty) the insert uses p0,p1,p2, and
		/// the update is SET name=p0,qty=p1 WHERE id=p2.
		/// </summary>
		private void BuildStatements() {
			ColumnNames = new YsA<string>();
			YNM names = new YNM();
			YNM placeholders = new YNM();
			YNM assignments = new YNM();
			int count = columns.Length,parameterIndex = 0;
			YsA<int> keyIndexes = new YsA<int>();
			YsA<string> keyNames = new YsA<string>();
			for(int index = 0;index < count;index++) {
				string name = columns[index].f();
				ColumnNames.Add(name);
				if(names.N() > 0) {
					names.UQ(",");
				}
				names.UQ(provider.LT(name));
				if(placeholders.N() > 0) {
					placeholders.UQ(",");
				}
				placeholders.UQ(parameterPrefix + "p" + index);
				if(columns[index].jg()) {
					keyNames.Add(name);
					keyIndexes.Add(index);
				}else {
					if(assignments.N() > 0) {
						assignments.UQ(",");
					}
					assignments.UQ(provider.LT(name)).UQ("=").UQ(parameterPrefix + "p" + parameterIndex++);
				}
			}
			YNM condition = new YNM();
			KeyIndexes = new int[keyIndexes.N()];
			KeyColumns = new string[keyNames.N()];
			for(int index = 0;index < keyNames.N();index++) {
				if(condition.N() > 0) {
					condition.UQ(" AND ");
				}
				condition.UQ(provider.LT(keyNames.Kn(index))).UQ("=").UQ(parameterPrefix + "p" + parameterIndex++);
				KeyIndexes[index] = keyIndexes.Kn(index);
				KeyColumns[index] = keyNames.Kn(index);
			}
			columnList = names.ToString();
			updateSetClause = " SET " + assignments.ToString() + " WHERE " + condition;
			insertValuesClause = "(" + names.ToString() + ") VALUES (" + placeholders.ToString() + ")";
		}
		
		/// <summary>
		/// Runs in the current Transaction, or outside any transaction when none is open.
		/// </summary>
		private void ExecuteNonQuery(string sql) {
			DbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			command.Transaction = Transaction;
			command.CommandTimeout = commandTimeout;
			command.ExecuteNonQuery();
		}
		
		/// <summary>
		/// Rolls back and discards any open transaction; errors from Rollback or Dispose are
		/// ignored.
		/// </summary>
		public void Rollback() {
			try {
				if(Transaction != null) {
					Transaction.Rollback();
					Transaction.Dispose();
					Transaction = null;
				}
			}catch(Exception) {
				;
			}
		}
		
		/// <summary>
		/// Upserts the temp table's rows one by one: keys already in the target get an UPDATE and
		/// the others an INSERT. When every column is a key no SET clause remains, so existing rows
		/// are skipped. The temp table is read over a second connection, so the open reader does
		/// not occupy the connection that runs the writes inside Transaction.
		/// </summary>
		private void MergeWithoutUpsert() {
			DbConnection	readConnection = null;
			IDataReader		reader = null;
			YsU<string,string>	existingKeys;
			string		selectSql;
			DbCommand	selectCommand,command,insertCommand,updateCommand;
			rowCount = 0;
			try {
				logger.rX("Batch processor: Executing merge without upsert",1);
				insertSql = "INSERT INTO " + cache.J().H(TargetTable) + insertValuesClause;
				updateSql = KeyIndexes.Length == ColumnNames.N() ? null : "UPDATE " + cache.J().H(TargetTable) + updateSetClause;
				existingKeys = LoadExistingKeys();
				selectSql = "SELECT " + columnList + " FROM " + cache.J().H(TempTable);
				readConnection = provider.Lb(connectionString);
				readConnection.Open();
				selectCommand = readConnection.CreateCommand();
				selectCommand.CommandText = selectSql;
				selectCommand.CommandTimeout = commandTimeout;
				command = null;
				reader = selectCommand.ExecuteReader();
				insertCommand = connection.CreateCommand();
				insertCommand.CommandText = insertSql;
				insertCommand.UpdatedRowSource = UpdateRowSource.None;
				insertCommand.Transaction = Transaction;
				insertCommand.CommandTimeout = commandTimeout;
				updateCommand = null;
				if(updateSql != null) {
					updateCommand = connection.CreateCommand();
					updateCommand.CommandText = updateSql;
					updateCommand.UpdatedRowSource = UpdateRowSource.None;
					updateCommand.Transaction = Transaction;
					updateCommand.CommandTimeout = commandTimeout;
				}
				while(reader.Read()) {
					YNM	key = new YNM();
					object[]	keyValues = new object[KeyIndexes.Length];
					for(int index = 0;index < KeyIndexes.Length;index++) {
						string part = reader[KeyIndexes[index]].ToString();
						// Uses the same format that LoadExistingKeys builds; key values 12 and ab
						// give 2:122:ab.
						key.UQ(part.Length + ":" + part);
						keyValues[index] = reader[KeyIndexes[index]];
					}
					// Keys are matched by joining the key values' text, each prefixed with its
					// length, so different key tuples give different strings.
					bool	isNew = !existingKeys.ContainsKey(key.ToString());
					if(!isNew && updateSql == null) {
						continue;
					}
					rowParameters.t(reader);
					logger.rX(Ac.Y("Batch Processor: Prepared Parameters: {0}.",new object[] {rowParameters.B()}),4);
					object[]	values = rowParameters.u();
					command = isNew ? insertCommand : updateCommand;
					command.Parameters.Clear();
					AddParameters(command,isNew,keyValues,values,true);
					command.ExecuteNonQuery();
				}
				insertCommand.Dispose();
				if(updateCommand != null) {
					updateCommand.Dispose();
				}
				selectCommand.Dispose();
			} finally {
				if(reader != null) {
					try {
						reader.Close();
					}catch(Exception) {
						;
					}
				}
				if(readConnection != null) {
					readConnection.Close();
				}
			}
		}
		
		/// <summary>
		/// Reads every key tuple already in the target into a set of key strings; only whether a
		/// key is present is used. Selecting KeyColumns in order lets reader[index] line up with
		/// KeyIndexes. The reader is closed before returning, which frees the main connection for
		/// the writes that follow.
		/// </summary>
		private YsU<string,string> LoadExistingKeys() {
			IDataReader			reader = null;
			YsU<string,string>	keys = new YsU<string,string>();
			DbCommand			command = null;
			try {
				YNM keyList = new YNM();
				for(int index = 0;index < KeyColumns.Length;index++) {
					if(keyList.N() > 0) {
						keyList.UQ(",");
					}
					keyList.UQ(provider.LT(KeyColumns[index]));
				}
				string sql = "SELECT " + keyList + " FROM " + cache.J().H(TargetTable);
				command = connection.CreateCommand();
				command.CommandText = sql;
				command.Transaction = Transaction;
				command.CommandTimeout = commandTimeout;
				reader = command.ExecuteReader();
				while(reader.Read()) {
					YNM key = new YNM();
					for(int index = 0;index < KeyIndexes.Length;index++) {
						string part = reader[index].ToString();
						key.UQ(part.Length + ":" + part);
					}
					keys.M(key.ToString(),"");
				}
			} finally {
				if(reader != null) {
					try {
						reader.Close();
					}catch(Exception) {
						;
					}
				}
				try {
					command.Dispose();
				}catch(Exception) {
					;
				}
			};
			return keys;
		}
		
		/// <summary>
		/// Fetches the statement that recreates sourceTable, column 1 of the SHOW CREATE TABLE
		/// result, and swaps in the new name. After the CREATE, TABLE and name tokens are read,
		/// CREATE TABLE newTable is followed by what YNv.P derives from createSql and
		/// tokenizer.Y(). Text not starting with CREATE TABLE is returned unchanged, and a missing
		/// row throws.
		/// </summary>
		private static string BuildMySqlCreateTable(DbConnection conn,string sourceTable,string newTable) {
			IDataReader		reader = null;
			DbCommand		command = null;
			string createSql = null;
			
			try {
				string query = "SHOW CREATE TABLE " + sourceTable;
				command = conn.CreateCommand();
				command.CommandText = query;
				reader = command.ExecuteReader();
				if(reader.Read()) {
					createSql = reader.GetString(1);
				}
				if(createSql == null) {
					throw Ap.u("BatchProcessor","The CREATE TABLE '{0}' query is not found for MySQL cache Db.",new object[] {sourceTable});
				}
			} finally {
				if(reader != null) {
					try {
						reader.Close();
					}catch(Exception) {
						;
					}
				}
			}
			
			if(createSql != null) {
				MW	tokenizer = new MW(createSql);
				Ms	token = tokenizer.B();
				if(xi.Yi(token.U,"CREATE")) {
					token = tokenizer.B();
					if(xi.Yi(token.U,"TABLE")) {
						tokenizer.B();
						createSql = "CREATE TABLE " + newTable + " " + YNv.P(createSql,tokenizer.Y());
					}
				}
			}
			string	result = createSql;
			return result;
		}
		
		/// <summary>
		/// A null argument begins a new transaction on the connection. Either way both adapter
		/// commands are enlisted, so the adapter must already exist, which only Open(true)
		/// provides.
		/// </summary>
		public void SetTransaction(DbTransaction transaction) {
			Transaction = transaction;
			if(Transaction == null) {
				Transaction = connection.BeginTransaction();
			}
			adapter.InsertCommand.Transaction = Transaction;
			adapter.SelectCommand.Transaction = Transaction;
		}

		/// <summary>
		/// Requires an open Transaction, and clears it afterwards so Cleanup and Rollback see none.
		/// </summary>
		public void CommitTransaction() {
			Transaction.Commit();
			Transaction.Dispose();
			Transaction = null;
		}	
	}
}
