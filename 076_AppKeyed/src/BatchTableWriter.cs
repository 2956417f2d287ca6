using System;
using System.Data;
using System.Data.Common;

namespace App.Keyed {

	/// <summary>
	/// Инкапсулирует логику оптимизированной вставки/обновления данных.
	/// </summary>
	internal class BatchTableWriter {
		/// <summary>
		/// Имя целевой таблицы.
		/// </summary>
		public string SourceTable;
		
		/// <summary>
		/// Имя временной таблицы.
		/// </summary>
		public string TempTableName;
		
		/// <summary>
		/// Имена столбцов.
		/// </summary>
		public ParameterList<string> ColumnNames;
		
		/// <summary>
		/// Часть запроса UPDATE с присваиваниями и условием по ключам.
		/// </summary>
		private string updateClause;
		
		/// <summary>
		/// Часть запроса INSERT INTO со списком столбцов и значений.
		/// </summary>
		private string insertClause;
		
		/// <summary>
		/// Строка команды запроса INSERT INTO.
		/// </summary>
		private string insertCommandText;
		
		/// <summary>
		/// Строка команды запроса UPDATE.
		/// </summary>
		private string updateCommandText;
		
		/// <summary>
		/// Список столбцов для выборки.
		/// </summary>
		private string selectColumns;
		
		/// <summary>
		/// Курсор потоковой выборки.
		/// </summary>
		private IDataReader reader;
		
		/// <summary>
		/// Префикс параметров запроса.
		/// </summary>
		private string parameterPrefix;
		
		/// <summary>
		/// Строка подключения к внутреннему источнику.
		/// </summary>
		private string connectionString;
		
		/// <summary>
		/// Модель адаптера доступа к внутреннему источнику.
		/// </summary>
		private CacheAdapter adapter;
		
		/// <summary>
		/// Объект протоколирования.
		/// </summary>
		private Logger logger;
		
		/// <summary>
		/// Перечень дескрипторов столбцов.
		/// </summary>
		private ColumnInfo[] columns;
		
		/// <summary>
		/// Модель источника данных.
		/// </summary>
		private CacheStore store;
		
		/// <summary>
		/// Дескриптор запроса на выборку данных.
		/// </summary>
		private Statement statement;
		
		/// <summary>
		/// Переопределяемый объект для задания значений строк таблицы назначения.
		/// </summary>
		private RowValueBuilder rowBuilder;
		
		/// <summary>
		/// Флаг необходимости создания построителя значений строк.
		/// </summary>
		private bool rowBuilderPending;
		
		/// <summary>
		/// Транзакция записи данных.
		/// </summary>
		public DbTransaction ActiveTransaction;
		
		/// <summary>
		/// Таблица строк текущего пакета.
		/// </summary>
		private DataTable batchTable;
		
		/// <summary>
		/// Флаг успешного выполнения пакетной выгрузки.
		/// </summary>
		public bool IsHealthy = true;

		/// <summary>
		/// Флаг поддержки запроса слияния сервером.
		/// </summary>
		public bool SupportsMerge = true;
		
		/// <summary>
		/// Флаг инициализации пакетной записи.
		/// </summary>
		public bool IsBatchActive = false;
		
		/// <summary>
		/// Флаг наличия оставшейся временной таблицы.
		/// </summary>
		public bool HasStagedRows = false;
		
		/// <summary>
		/// Массив индексов столбцов ключей.
		/// </summary>
		public int[] KeyOrdinals = null;
		
		/// <summary>
		/// Массив имен столбцов ключей.
		/// </summary>
		public string[] KeyColumnNames = null;
		
		/// <summary>
		/// Подключение к внутреннему источнику данных.
		/// </summary>
		private DbConnection connection = null;
		
		/// <summary>
		/// Размер пакета обновления адаптера данных.
		/// </summary>
		private int batchSize = 100;
		
		/// <summary>
		/// Максимальное время ожидания операции.
		/// </summary>
		private int commandTimeout = 300;

		/// <summary>
		/// Количество записанных строк.
		/// </summary>
		private long rowCount = 0L;
		
		/// <summary>
		/// Количество строк, вставляемых одним блоком.
		/// </summary>
		public int CommitInterval = 50000;
		
		/// <summary>
		/// Адаптер данных пакетной вставки.
		/// </summary>
		private DbDataAdapter dataAdapter = null;

		/// <summary>
		/// Конструирует объект из кода инициализации хранилища данных.
		/// </summary>
		/// <param name="store">Хранилище данных.</param>
		/// <param name="columns">Дескрипторы запрашиваемых столбцов.</param>
		/// <param name="statement">Дескриптор запроса.</param>
		public BatchTableWriter(CacheStore store, ColumnInfo[] columns, Statement statement) {
			this.store = store;
			this.columns = columns;
			SourceTable = statement.GetTableName();
			// The staging table name is derived from the target name, so a target "Orders" stages
			// into "Orders_TEMP"; Prepare relies on this name to find rows left from an earlier
			// run.
			TempTableName = SourceTable + "_TEMP";
		}
		
		/// <summary>
		/// Завершает оставшуюся временную таблицу и подготавливает пакетную запись.
		/// </summary>
		/// <param name="statement">Дескриптор запроса на выборку данных.</param>
		public void Prepare(Statement statement) {
			rowBuilderPending = true;
			// A staging table that already exists means a previous batch ended before its merge,
			// so its rows are merged (or dropped when the settings are offline or read-only)
			// before a new batch starts.
			if (store.TableExists(TempTableName)) {
				Initialize(false);
				// The writer is marked unhealthy while leftover rows are handled; MergeIntoTarget
				// releases the connection opened here, so Initialize runs again below.
				IsHealthy = false;
				HasStagedRows = true;
				if (store.TableExists(SourceTable)) {
					if (store.GetSettings().IsOffline() || store.GetSettings().IsReadOnly()) {
						DropTable(TempTableName);
					}
					else {
						MergeIntoTarget(true);
					}
				}
			}
			// Must run after any leftover merge, because that merge disposes the connection and
			// adapter that this call recreates.
			Initialize(true);
			this.statement = statement;
		}
		
		/// <summary>
		/// Формирует строки запросов и создает объект подключения к внутреннему источнику.
		/// </summary>
		/// <param name="createBatch">Флаг необходимости создания временной таблицы и адаптера пакета.</param>
		private void Initialize(bool createBatch) {
			this.logger = store.Logger;
			this.adapter = store.GetProvider().GetAdapter();
			connectionString = store.GetProvider().GetConnectionString();
			parameterPrefix = store.GetProvider().GetParameterPrefix();
			batchSize = store.GetSettings().GetBatchSize();
			this.commandTimeout = store.GetSettings().GetCommandTimeout();
			connection = this.adapter.CreateConnection(connectionString);
			CommitInterval = store.GetSettings().GetCommitInterval();
			connection.Open();
			// Needs the open connection, since the check reads the server version from it.
			SupportsMerge = IsServerVersionSupported();
			// Builds the column and key lists that CreateTempTable, the insert text and the merge
			// all depend on, so it must precede them.
			BuildStatements();
			this.rowCount = 0L;
			this.IsBatchActive = true;
			if (createBatch) {
				CreateTempTable(store.GetSettings().KeepColumnTypes());
				insertCommandText = "INSERT INTO " + this.adapter.QuoteIdentifier(TempTableName) + insertClause;
				string providerName = this.adapter.GetProviderName();
				// This provider is not resolved through the provider factory registry, so its
				// adapter comes from the embedded factory instead.
				if (providerName == "Community.CsharpSqlite.SQLiteClient.SqliteConnection") {
					dataAdapter = EmbeddedSqlite.Factory.CreateDataAdapter();
				}
				else {
					dataAdapter = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
				}
				// Some providers throw when a batch size is set; the adapter then sends one
				// statement per row and the batch still proceeds.
				try {
					dataAdapter.UpdateBatchSize = batchSize;
				}
				catch (Exception) {
					this.logger.Log("Batch Processor: Cache server or cache driver does not support batch operations. Using single statements.", 1);
				}
				dataAdapter.SelectCommand = connection.CreateCommand();
				dataAdapter.SelectCommand.CommandText = "SELECT " + selectColumns + " FROM " + this.adapter.QuoteTableName(TempTableName);
				dataAdapter.SelectCommand.CommandTimeout = this.commandTimeout;
				dataAdapter.InsertCommand = connection.CreateCommand();
				dataAdapter.InsertCommand.CommandText = insertCommandText;
				// Inserted rows are not read back into the table, which keeps batch updates
				// possible.
				dataAdapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
				dataAdapter.InsertCommand.CommandTimeout = this.commandTimeout;
				// Binds parameters with no values so the adapter fills each one from its
				// SourceColumn at update time.
				BindParameters(null, dataAdapter.InsertCommand, true, null, false);
				batchTable = new DataTable();
				// The in-memory batch table takes its columns from the staging table, so row value
				// order must match selectColumns.
				dataAdapter.FillSchema(batchTable, SchemaType.Source);
				// Column length limits from the schema are removed for the SQLite adapter so
				// longer values are not rejected when rows are added.
				if (this.adapter is SqliteAdapter) {
					for (int index = 0; index < batchTable.Columns.Count; index++) {
						batchTable.Columns[index].MaxLength = -1;
					}
				}
			}
		}
		
		/// <summary>
		/// Проверяет, что версия сервера не ниже минимальной версии, поддерживающей запрос слияния.
		/// </summary>
		/// <returns>Флаг поддержки запроса слияния.</returns>
		private bool IsServerVersionSupported() {
			// Any failure to parse a version, such as a missing minor part, counts as no merge
			// support, and the fallback path is used.
			try {
				string minimumVersion = this.adapter.GetMinimumMergeVersion();
				if (minimumVersion == null) {
					return false;
				}
				// Only major and minor parts are compared: server 12.1 against minimum 11.5 gives
				// true on the major; 11.4 against 11.5 gives false on the minor.
				string[] serverParts = StringSplitter.Split(connection.ServerVersion, true, ".");
				string[] minimumParts = StringSplitter.Split(minimumVersion, true, ".");
				int serverMajor = StringSplitter.ToInt(serverParts[0]);
				int minimumMajor = StringSplitter.ToInt(minimumParts[0]);
				if (serverMajor > minimumMajor) {
					return true;
				}
				if (serverMajor == minimumMajor) {
					return StringSplitter.ToInt(serverParts[1]) >= StringSplitter.ToInt(minimumParts[1]);
				}
				return false;
			}
			catch (Exception) {
				return false;
			}
		}
		
		/// <summary>
		/// Помещает строку данных в пакет.
		/// </summary>
		/// <param name="handle">Источник значений строки данных.</param>
		/// <param name="commit">Не используется.</param>
		/// <returns>Флаг наличия следующих строк.</returns>
		public bool WriteRow(IExecutionHandle handle, bool commit) {
			bool batchCommitted = false;
			// The counter counts all rows in the batch, not rows in the current block, so the
			// modulo checks below mark block ends.
			this.rowCount++;
			// The first row opens the first transaction; later ones are opened after each block
			// commit.
			if (this.rowCount == 1L) {
				SetTransaction(null);
				this.logger.Log("Batch Processor: Started transaction", 1);
			}
			// The builder is created on the first row that has a handle or reader; while both are
			// null it is rebuilt on each call.
			if (rowBuilderPending) {
				rowBuilder = new RowValueBuilder(reader, handle, store, connection, SourceTable);
				rowBuilderPending = reader == null && handle == null;
			}

			rowBuilder.Load(handle, reader);
			
			batchTable.Rows.Add(rowBuilder.GetValues(batchTable.Columns.Count));
			// With CommitInterval 50000, rows 50000, 100000 and so on flush the block, commit it
			// and start an empty one.
			if (this.rowCount % CommitInterval == 0L) {
				/**
				 * После добавления строки проверяем не заполнился ли пакет.
				 * Если заполнился целиком, то фиксируем его и начинаем новый пакет.
				 */
				dataAdapter.Update(batchTable);
				CommitTransaction();
				this.logger.Log("Batch Processor: Ended transaction", 1);
				batchTable.Rows.Clear();
				batchCommitted = true;
			}
			// A new transaction is opened only if more rows follow, so no transaction is left open
			// after the last full block.
			bool hasMore = handle.MoveNext();
			if (hasMore && batchCommitted) {
				SetTransaction(null);
				this.logger.Log("Batch Processor: Started transaction", 1);
			}
			if (!hasMore) {
				// The last row ends the batch here, flushing any partial block.
				EndBatch();
			}
			return hasMore;
		}
		
		/// <summary>
		/// Удаляет указанную таблицу из временного хранилища данных.
		/// </summary>
		/// <param name="tableName">Имя таблицы.</param>
		public void DropTable(string tableName) {
			DropTableIfExists(tableName, true);
		}
		
		/// <summary>
		/// Удаляет указанную таблицу из внутреннего хранилища данных.
		/// </summary>
		/// <param name="tableName">Имя удаляемой таблицы.</param>
		/// <param name="rethrow">Флаг протоколирования и передачи исключения вызывающему.</param>
		public void DropTableIfExists(string tableName, bool rethrow) {
			try {
				ExecuteStatement("DROP TABLE " + this.adapter.QuoteIdentifier(tableName));
			}
			catch (Exception ex) {
				// When rethrow is false the failure is ignored and the success message is still
				// logged.
				if (rethrow) {
					this.logger.Log(StringSplitter.Format("Batch Processor: Failed to drop table [{0}]. Error message: [{1}].", new string[] { tableName, StringSplitter.GetMessage(ex) }), 1);
					throw;
				}
			}
			this.logger.Log(StringSplitter.Format("Batch Processor: Executed query: DROP TABLE [{0}].", new string[] { tableName }), 1);
		}
		
		/// <summary>
		/// Уничтожает объект.
		/// </summary>
		public void ReleaseResources() {
			// The order matters: the reader and transaction go before the connection they depend
			// on is closed.
			CloseReader(reader);
			if (batchTable != null) {
				try {
					batchTable.Dispose();
				}
				catch (Exception) {
				}
				batchTable = null;
			}
			if (ActiveTransaction != null) {
				ActiveTransaction.Dispose();
				ActiveTransaction = null;
			}
			if (dataAdapter != null) {
				dataAdapter.Dispose();
				dataAdapter = null;
			}
			if (connection != null) {
				try {
					if (connection.State != ConnectionState.Closed) {
						connection.Close();
					}
				}
				catch (Exception) {
				}
				connection.Dispose();
				connection = null;
			}
		}
		
		/// <summary>
		/// Строит временную таблицу в хранилище данных.
		/// </summary>
		/// <param name="keepColumnTypes">Флаг, передаваемый хранилищу при создании таблицы по дескрипторам столбцов.</param>
		public void CreateTempTable(bool keepColumnTypes) {
			TextBuilder query = new TextBuilder();
			string sourceName = this.adapter.QuoteIdentifier(SourceTable);
			string tempName = this.adapter.QuoteIdentifier(TempTableName);
			// A staging table left from before is dropped so the new one starts empty and with the
			// current columns.
			if (store.TableExists(TempTableName)) {
				DropTable(TempTableName);
			}

			// When the target exists its structure is copied with an always-false filter, giving
			// an empty table of the same columns; SQLite and a missing target build the table from
			// the column descriptors instead.
			if (!(this.adapter is SqliteAdapter) && store.TableExists(SourceTable)) {
				if (this.adapter is MySqlAdapter) {
					query.Append("CREATE TABLE ").Append(tempName).Append(" SELECT * FROM ").Append(sourceName).Append(" WHERE 1=0");
				}
				else if (this.adapter is SqlServerAdapter || this.adapter is AccessAdapter) {
					query.Append("SELECT * INTO ").Append(tempName).Append(" FROM ").Append(sourceName).Append(" WHERE 1=0");
				}
				else if (this.adapter is PostgreSqlAdapter) {
					query.Append("CREATE TABLE ").Append(tempName).Append(" ( LIKE ").Append(sourceName).Append(" INCLUDING DEFAULTS INCLUDING CONSTRAINTS INCLUDING INDEXES)");
				}
				else {
					query.Append("CREATE TABLE ").Append(tempName).Append(" AS SELECT * FROM ").Append(sourceName).Append(" WHERE 1=0");
				}
				ExecuteStatement(query.ToString());
				this.logger.Log(TextFormat.Format("Executed query: [{0}].", new object[] { query.ToString() }), 3);
			}
			else {
				store.CreateTable(TempTableName, statement, columns, keepColumnTypes);
			}
		}
		
		/// <summary>
		/// Обновляет данные в основной таблице сервера данных.
		/// </summary>
		/// <param name="force">Флаг выполнения переноса даже без записанных строк.</param>
		public void MergeIntoTarget(bool force) {
			// With no key columns there is nothing to match on, so staged rows are simply appended
			// to the target.
			bool noKeys = KeyOrdinals.Length == 0;

			// Without force, an empty batch skips the transaction and only the staging table is
			// dropped.
			if (force || this.rowCount > 0L) {
				ActiveTransaction = connection.BeginTransaction();
				try {
					if (noKeys) {
						string query = "INSERT INTO " + this.adapter.QuoteIdentifier(SourceTable) + " SELECT * FROM " + this.adapter.QuoteIdentifier(TempTableName);
						this.logger.Log("Batch Processor: Executing query: " + query, 1);
						ExecuteStatement(query);
					}
					else {
						this.logger.Log(StringSplitter.Format("Batch Processor: Executing merge from [{0}] to [{1}]", new string[] { TempTableName, SourceTable }), 1);
						string mergeQuery = this.adapter.BuildMergeQuery(SourceTable, this.ColumnNames, KeyOrdinals);
						// The server merge is used only when the adapter gives a query and the
						// server version passed the check; otherwise rows are inserted or updated
						// one by one.
						if (!StringSplitter.IsNullOrEmpty(mergeQuery) && SupportsMerge) {
							this.logger.Log("Batch Processor: Merge query: " + mergeQuery, 1);
							ExecuteStatement(mergeQuery);
						}
						else {
							MergeWithoutUpsert();
						}
					}
				}
				catch (Exception) {
					IsHealthy = false;
					ReleaseResources();
					throw;
				}
				CommitTransaction();
				this.logger.Log(StringSplitter.Format("Batch Processor: Executed merge from [{0}] to [{1}]. Transaction ended.", new string[] { TempTableName, SourceTable }), 1);
			}
			// The staging table is dropped only after a successful commit, or when there was
			// nothing to merge.
			DropTable(TempTableName);
			ReleaseResources();
		}
		
		/// <summary>
		/// Завершает текущий пакет.
		/// </summary>
		public void EndBatch() {
			// An empty batch leaves nothing to merge, so the staging table is dropped and the
			// store no longer refers to this writer.
			if (this.rowCount == 0L) {
				DropTable(TempTableName);
				ReleaseResources();
				store.BatchWriter = null;
			}
			else {
				// A count that is an exact multiple of the interval was already flushed in
				// WriteRow; otherwise the final partial block is written and committed here.
				if (this.rowCount % CommitInterval != 0L) {
					dataAdapter.Update(batchTable);
					CommitTransaction();
					this.logger.Log("Batch Processor: Ended transaction", 1);
				}
				if (dataAdapter != null) {
					if (dataAdapter.SelectCommand != null) {
						dataAdapter.SelectCommand.Dispose();
					}
					if (dataAdapter.InsertCommand != null) {
						dataAdapter.InsertCommand.Dispose();
					}
					dataAdapter.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Закрывает курсор потоковой выборки.
		/// </summary>
		/// <param name="reader">Курсор потоковой выборки.</param>
		public static void CloseReader(IDataReader reader) {
			if (reader != null) {
				try {
					reader.Close();
				}
				catch (Exception) {
				}
			}
		}
		
		/// <summary>
		/// Задает параметры запроса.
		/// </summary>
		/// <param name="handle">Извлекатель данных из источника.</param>
		/// <param name="command">Команда запроса.</param>
		/// <param name="isInsert">Флаг создания команды вставки.</param>
		/// <param name="keyValues">Значения столбцов ключа для команды обновления.</param>
		/// <param name="setValues">Флаг необходимости задания значений параметров.</param>
		public void BindParameters(IExecutionHandle handle, DbCommand command, bool isInsert, object[] keyValues, bool setValues) {
			if (rowBuilderPending) {
				rowBuilder = new RowValueBuilder(reader, handle, store, connection, SourceTable);
				rowBuilderPending = handle == null && reader == null;
			}

			rowBuilder.Load(handle, reader);
			
			object[] values = rowBuilder.GetValues();
			int parameterIndex = 0;
			// Insert commands take every column in order; update commands skip key columns and
			// then add the key values last, matching the SET ... WHERE order built in
			// BuildStatements.
			for (int column = 0; column < this.ColumnNames.GetCount(); column++) {
				bool isKey = false;
				if (!isInsert) {
					foreach (int ordinal in KeyOrdinals) {
						if (column == ordinal) {
							isKey = true;
						}
					}
				}
				if (!isKey) {
					AddParameter(command, parameterIndex++, values[column], setValues);
				}
			}

			if (!isInsert) {
				for (int key = 0; key < KeyOrdinals.Length; key++) {
					AddParameter(command, parameterIndex++, keyValues[key], setValues);
				}
			}
		}
		
		/// <summary>
		/// Создает параметр команды.
		/// </summary>
		/// <param name="command">Команда запроса.</param>
		/// <param name="index">Порядковый номер параметра.</param>
		/// <param name="value">Значение параметра.</param>
		/// <param name="setValue">Флаг необходимости задания значения параметра.</param>
		private void AddParameter(DbCommand command, int index, object value, bool setValue) {
			DbParameter parameter = command.CreateParameter();
			parameter.ParameterName = this.parameterPrefix + "p" + index;
			if (setValue) {
				parameter.Value = value;
			}
			// Parameters whose index is past the column count are not added to the command.
			if (index < this.ColumnNames.GetCount()) {
				parameter.SourceColumn = this.ColumnNames.GetItem(index);
				ParameterTypeMapper.Apply(this.adapter, parameter);
				command.Parameters.Add(parameter);
			}
		}
		
		public void BuildStatements() {
			this.ColumnNames = new ParameterList<string>();
			TextBuilder columnList = new TextBuilder();
			TextBuilder parameterList = new TextBuilder();
			TextBuilder setList = new TextBuilder();
			int columnCount = columns.Length;
			ParameterList<int> keyOrdinals = new ParameterList<int>();
			ParameterList<string> keyNames = new ParameterList<string>();
			int parameterIndex = 0;

			for (int column = 0; column < columnCount; column++) {
				string name = columns[column].GetName();
				this.ColumnNames.Add(name);
				if (columnList.GetLength() > 0) {
					columnList.Append(",");
				}
				columnList.Append(this.adapter.QuoteIdentifier(name));
				if (parameterList.GetLength() > 0) {
					parameterList.Append(",");
				}
				// Insert parameters are numbered by column position, for example p0, p1, p2 for
				// three columns.
				parameterList.Append(this.parameterPrefix + "p" + column);
				if (columns[column].IsKey()) {
					keyNames.Add(name);
					keyOrdinals.Add(column);
				}
				else {
					if (setList.GetLength() > 0) {
						setList.Append(",");
					}
					// Update parameters are numbered separately: non-key columns first, then keys
					// in the WHERE clause, so with key at column 0 of three, SET uses p0 and p1
					// and WHERE uses p2.
					setList.Append(this.adapter.QuoteIdentifier(name)).Append("=").Append(this.parameterPrefix + "p" + parameterIndex++);
				}
			}

			TextBuilder whereList = new TextBuilder();
			KeyOrdinals = new int[keyOrdinals.GetCount()];
			KeyColumnNames = new string[keyNames.GetCount()];
			for (int key = 0; key < keyNames.GetCount(); key++) {
				if (whereList.GetLength() > 0) {
					whereList.Append(" AND ");
				}
				whereList.Append(this.adapter.QuoteIdentifier(keyNames.GetItem(key))).Append("=").Append(this.parameterPrefix + "p" + parameterIndex++);
				KeyOrdinals[key] = keyOrdinals.GetItem(key);
				KeyColumnNames[key] = keyNames.GetItem(key);
			}

			selectColumns = columnList.ToString();
			updateClause = " SET " + setList.ToString() + " WHERE " + whereList.ToString();
			insertClause = "(" + columnList.ToString() + ") VALUES (" + parameterList.ToString() + ")";
		}
		
		public void ExecuteStatement(string query) {
			DbCommand command = connection.CreateCommand();
			command.CommandText = query;
			command.Transaction = ActiveTransaction;
			command.CommandTimeout = this.commandTimeout;
			command.ExecuteNonQuery();
		}
		
		/// <summary>
		/// Отменяет все транзакции в сеансе.
		/// </summary>
		public void RollbackTransaction() {
			try {
				if (ActiveTransaction != null) {
					ActiveTransaction.Rollback();
					ActiveTransaction.Dispose();
					ActiveTransaction = null;
				}
			}
			catch (Exception) {
			}
		}
		
		/// <summary>
		/// Переносит строки временной таблицы в целевую раздельными запросами INSERT и UPDATE без запроса слияния.
		/// </summary>
		public void MergeWithoutUpsert() {
			DbConnection readConnection = null;
			this.rowCount = 0L;
			try {
				this.logger.Log("Batch processor: Executing merge without upsert", 1);
				insertCommandText = "INSERT INTO " + this.adapter.QuoteIdentifier(SourceTable) + insertClause;
				// When every column is a key there is nothing to set, so existing rows are left as
				// they are.
				this.updateCommandText = KeyOrdinals.Length == this.ColumnNames.GetCount() ? null : "UPDATE " + this.adapter.QuoteIdentifier(SourceTable) + updateClause;
				KeyedStore<string, string> existingKeys = new KeyedStore<string, string>();
				TextBuilder keyList = new TextBuilder();
				for (int index = 0; index < KeyColumnNames.Length; index++) {
					if (keyList.GetLength() > 0) {
						keyList.Append(",");
					}
					keyList.Append(this.adapter.QuoteIdentifier(KeyColumnNames[index]));
				}

				string keyQuery = "SELECT " + keyList.ToString() + " FROM " + this.adapter.QuoteIdentifier(SourceTable);
				DbCommand keyCommand = connection.CreateCommand();
				keyCommand.CommandText = keyQuery;
				keyCommand.Transaction = ActiveTransaction;
				keyCommand.CommandTimeout = this.commandTimeout;
				// Runs in the merge transaction so keys are read from the same view the inserts
				// and updates will change.
				reader = keyCommand.ExecuteReader();
				while (reader.Read()) {
					TextBuilder key = new TextBuilder();
					for (int index = 0; index < KeyOrdinals.Length; index++) {
						// Key parts are joined, each prefixed with its length, to form a lookup
						// string, so two different key tuples never give the same string.
						string part = reader[index].ToString();
						key.Append(part.Length + ":" + part);
					}
					existingKeys.Add(key.ToString(), "");
				}

				CloseReader(reader);
				keyCommand.Dispose();
				string tempQuery = "SELECT " + selectColumns + " FROM " + this.adapter.QuoteIdentifier(TempTableName);
				// Staging rows are read through a second connection so the main connection stays
				// free for the inserts and updates in its transaction.
				readConnection = this.adapter.CreateConnection(connectionString);
				readConnection.Open();
				DbCommand tempCommand = readConnection.CreateCommand();
				tempCommand.CommandText = tempQuery;
				tempCommand.CommandTimeout = this.commandTimeout;
				reader = tempCommand.ExecuteReader();
				DbCommand insertCommand = connection.CreateCommand();
				insertCommand.CommandText = insertCommandText;
				insertCommand.UpdatedRowSource = UpdateRowSource.None;
				insertCommand.Transaction = ActiveTransaction;
				insertCommand.CommandTimeout = this.commandTimeout;
				DbCommand updateCommand = null;
				if (this.updateCommandText != null) {
					updateCommand = connection.CreateCommand();
					updateCommand.CommandText = this.updateCommandText;
					updateCommand.UpdatedRowSource = UpdateRowSource.None;
					updateCommand.Transaction = ActiveTransaction;
					updateCommand.CommandTimeout = this.commandTimeout;
				}
				while (reader.Read()) {
					TextBuilder key = new TextBuilder();
					object[] keyValues = new object[KeyOrdinals.Length];
					for (int index = 0; index < KeyOrdinals.Length; index++) {
						string part = reader[KeyOrdinals[index]].ToString();
						key.Append(part.Length + ":" + part);
						keyValues[index] = reader[KeyOrdinals[index]];
					}

					// Keys inserted during this loop are not added to the set, so a key that
					// repeats in the staging table is inserted again rather than updated.
					bool isNew = !existingKeys.ContainsKey(key.ToString());
					if (isNew || this.updateCommandText != null) {
						DbCommand command = isNew ? insertCommand : updateCommand;
						command.Parameters.Clear();
						BindParameters(null, command, isNew, keyValues, true);
						command.ExecuteNonQuery();
					}
				}

				CloseReader(reader);
				insertCommand.Dispose();
				if (updateCommand != null) {
					updateCommand.Dispose();
				}

				tempCommand.Dispose();
			} finally {
				if (readConnection != null) {
					readConnection.Close();
				}
			}
		}
		
		/// <summary>
		/// Задает транзакцию для объектов запросов адаптера модели.
		/// </summary>
		/// <param name="transaction">Дескриптор транзакции.</param>
		public void SetTransaction(DbTransaction transaction) {
			ActiveTransaction = transaction;
			if (ActiveTransaction == null) {
				// A null transaction means a new one is started on the writer's connection.
				ActiveTransaction = connection.BeginTransaction();
			}
			// Both adapter commands must share the transaction, or the adapter's inserts would run
			// outside it.
			dataAdapter.InsertCommand.Transaction = ActiveTransaction;
			dataAdapter.SelectCommand.Transaction = ActiveTransaction;
		}
		
		/// <summary>
		/// Фиксирует транзакцию.
		/// </summary>
		public void CommitTransaction() {
			// Throws if no transaction is active; callers open one first through SetTransaction or
			// BeginTransaction.
			ActiveTransaction.Commit();
			ActiveTransaction.Dispose();
			ActiveTransaction = null;
		}
	}
}
