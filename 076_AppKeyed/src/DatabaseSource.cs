using System;
using System.Data;

namespace App.Keyed {

	/// <summary>
	/// Источник данных, выполняющий запросы через хранилище кэша.
	/// </summary>
	internal class DatabaseSource : IDataStream, INode {
		/// <summary>
		/// Адаптер исходного хранилища данных.
		/// </summary>
		private CacheStore store;
		
		/// <summary>
		/// Параметры подключения.
		/// </summary>
		private ConnectionInfo connectionInfo;

		/// <summary>
		/// Конструирует объект из кода инициализации.
		/// </summary>
		/// <param name="connectionInfo">Параметры подключения.</param>
		/// <param name="store">Адаптер исходного хранилища данных.</param>
		public DatabaseSource(ConnectionInfo connectionInfo, CacheStore store) {
			this.connectionInfo = connectionInfo;
			this.store = store;
		}
		
		/// <summary>
		/// Возвращает сведения об узле из параметров подключения.
		/// </summary>
		/// <returns>Сведения об узле.</returns>
		public NodeInfo GetCurrentNode() {
			return connectionInfo.GetNodeInfo();
		}

		/// <summary>
		/// Задает родительский узел (не поддерживается).
		/// </summary>
		/// <param name="node">Родительский узел.</param>
		public void SetParentNode(INode node) {
		}
		
		/// <summary>
		/// Возвращает родительский узел.
		/// </summary>
		/// <returns>Всегда null.</returns>
		public INode GetParentNode() {
			return null;
		}

		/// <summary>
		/// Задает параметры подключения.
		/// </summary>
		/// <param name="settings">Параметры подключения.</param>
		public void SetOwner(ConnectionSettings settings) {
			connectionInfo = (ConnectionInfo) settings;
		}

		/// <summary>
		/// Возвращает признак готовности.
		/// </summary>
		/// <returns>Всегда true.</returns>
		public bool IsReady() {
			return true;
		}

		/// <summary>
		/// Задает признак активности (не поддерживается).
		/// </summary>
		/// <param name="active">Значение признака.</param>
		public void SetActive(bool active) {
		}
		
		/// <summary>
		/// Ничего не выполняет.
		/// </summary>
		public void Flush() {
		}
		
		/// <summary>
		/// Ничего не выполняет.
		/// </summary>
		public void Reset() {
		}

		/// <summary>
		/// Ничего не выполняет.
		/// </summary>
		public void Close() {
		}

		/// <summary>
		/// Возвращает глубину.
		/// </summary>
		/// <returns>Всегда 0.</returns>
		public int GetDepth() {
			return 0;
		}
		
		/// <summary>
		/// Задает глубину (не поддерживается).
		/// </summary>
		/// <param name="depth">Значение глубины.</param>
		public void SetDepth(int depth) {
		}

		/// <summary>
		/// Возвращает список имен.
		/// </summary>
		/// <returns>Пустой массив.</returns>
		public string[] GetNames() {
			return new string[0];
		}

		/// <summary>
		/// Возвращает элементы по фильтру.
		/// </summary>
		/// <param name="filter">Фильтр.</param>
		/// <returns>Пустой массив.</returns>
		public QueryPart[] GetItems(string filter) {
			return new QueryPart[0];
		}

		/// <summary>
		/// Возвращает список таблиц.
		/// </summary>
		/// <param name="catalog">Имя родительского каталога.</param>
		/// <param name="schema">Имя родительской схемы.</param>
		/// <returns>Пустой массив.</returns>
		public ColumnInfo2[] GetTables(string catalog, string schema) {
			return new ColumnInfo2[0];
		}
		
		/// <summary>
		/// Возвращает список представлений.
		/// </summary>
		/// <param name="catalog">Имя родительского каталога.</param>
		/// <param name="schema">Имя родительской схемы.</param>
		/// <returns>Пустой массив.</returns>
		public ColumnInfo2[] GetViews(string catalog, string schema) {
			return new ColumnInfo2[0];
		}
		
		/// <summary>
		/// Получает подробные сведения о столбцах указанной таблицы.
		/// </summary>
		/// <param name="catalog">Имя родительского каталога.</param>
		/// <param name="schema">Имя родительской схемы.</param>
		/// <param name="table">Имя родительской таблицы.</param>
		/// <returns>Массив дескрипторов столбцов.</returns>
		public ColumnInfo[] ReadTableColumns(string catalog, string schema, string table) {
			// Closing brackets are doubled so a name with "]" stays inside the bracketed
			// identifier.
			string escapedTable = table == null ? null : table.Replace("]", "]]");
			BatchRequest request = BatchRequest.Parse("SELECT * FROM [" + escapedTable + "]");
			// Column information comes from the result set of a full select on the table.
			IExecutionHandle handle = this.ExecuteReader(new Statement2(request, 1), null, 2);
			try {
				return handle.GetColumns();
			}
			finally {
				// The handle is closed even if reading columns fails, so the reader is not left
				// open.
				handle.Close();
			}
		}
		
		/// <summary>
		/// Возвращает список индексов.
		/// </summary>
		/// <param name="catalog">Имя родительского каталога.</param>
		/// <param name="schema">Имя родительской схемы.</param>
		/// <returns>Пустой массив.</returns>
		public IndexInfo[] GetIndexes(string catalog, string schema) {
			return new IndexInfo[0];
		}
		
		/// <summary>
		/// Возвращает список внешних ключей.
		/// </summary>
		/// <param name="catalog">Имя родительского каталога.</param>
		/// <param name="schema">Имя родительской схемы.</param>
		/// <param name="table">Имя родительской таблицы.</param>
		/// <returns>Пустой массив.</returns>
		public ForeignKeyInfo[] GetForeignKeys(string catalog, string schema, string table) {
			return new ForeignKeyInfo[0];
		}
		
		/// <summary>
		/// Создает объект чтения для команды (не поддерживается).
		/// </summary>
		/// <param name="statement">Выражение команды.</param>
		/// <returns>Всегда null.</returns>
		public IExecutionHandle CreateReader(Statement2 statement) {
			return null;
		}

		/// <summary>
		/// Выполняет запрос и возвращает итератор по записям результирующего набора либо число измененных строк.
		/// </summary>
		/// <param name="statement">Дескриптор запроса.</param>
		/// <param name="parameters">Параметры запроса.</param>
		/// <param name="behavior">Флаги поведения команды чтения.</param>
		/// <returns>Итератор.</returns>
		public virtual IExecutionHandle ExecuteReader(Statement2 statement, ParameterList<Parameter> parameters, int behavior) {
			CacheSettings settings = store.GetSettings();
			// Caching is turned off before each query so it runs directly against the cache store
			// and does not start another fetch.
			settings.SetCachingEnabled(false);
			this.store.SetSettings(settings);
			store.Open();
			IExecutionHandle handle;
			try {
				BatchRequest request = statement.GetRequest();
				string query = this.store.TranslateQuery(request);
				// Queries that yield rows return a reader handle; all others run as a non-query
				// and return only the number of changed rows.
				if (RequiresReader(request, connectionInfo)) {
					handle = OpenReader(store, connectionInfo, query, request.GetTarget().GetTableName(), parameters, behavior);
				}
				else {
					int updateCount = store.ExecuteNonQuery(query, parameters);
					handle = new UpdateCountHandle(updateCount);
				}
			}
			finally {
				// The store is closed on every path; OpenReader opens it once more, so a returned
				// reader still has the store open.
				this.store.Close();
			}
			return handle;
		}

		/// <summary>
		/// Ничего не выполняет.
		/// </summary>
		public void BeginScope() {
		}
		
		/// <summary>
		/// Открывает хранилище данных.
		/// </summary>
		public void OpenConnection() {
			this.store.Open();
		}
		
		/// <summary>
		/// Закрывает хранилище данных.
		/// </summary>
		public void CloseConnection() {
			this.store.Close();
		}
		
		/// <summary>
		/// Возвращает сеанс.
		/// </summary>
		/// <returns>Всегда null.</returns>
		public IDataStream GetSession() {
			return null;
		}

		/// <summary>
		/// Возвращает представление указанного идентификатора для данного источника данных.
		/// </summary>
		/// <param name="name">Имя идентификатора.</param>
		/// <returns>Представление для использования в запросе.</returns>
		public string QuoteIdentifier(string name) {
			// Without a provider, identifiers fall back to square brackets.
			if (store == null || store.GetProvider() == null) {
				return "[" + name + "]";
			}
			return store.GetProvider().QuoteIdentifier(name);
		}

		/// <summary>
		/// Возвращает представление указанного типа данных для данного источника данных.
		/// </summary>
		/// <param name="type">Тип данных.</param>
		/// <param name="precision">Точность.</param>
		/// <param name="scale">Масштаб.</param>
		/// <param name="length">Длина.</param>
		/// <returns>Представление для использования в запросе.</returns>
		public string FormatValue(int type, int precision, int scale, int length) {
			// Without a provider, every type is given as "Text".
			if (store == null || store.GetProvider() == null) {
				return "Text";
			}
			return store.GetProvider().FormatType(type, precision, scale, length);
		}
		
		/// <summary>
		/// Выполняет запрос на чтение и создает итератор по его результату.
		/// </summary>
		private static ReaderExecutionHandle OpenReader(CacheStore store, ConnectionInfo connectionInfo, string query, string tableName, ParameterList<Parameter> parameters, int behavior) {
			try {
				store.Open();
				// Key information is always requested along with the caller's flags, so the result
				// carries key column data.
				IDataReader reader = store.ExecuteReader(query, (CommandBehavior) behavior | CommandBehavior.KeyInfo, parameters);
				ReaderResultWriter writer = new ReaderResultWriter(connectionInfo, store, reader, tableName);
				BatchRequest request = QueryParser.Parse(writer.GetQueryText());
				Statement statement = request.GetSelect();
				statement.SetResultWriter(writer);
				
				return new ReaderExecutionHandle(store, reader, statement, connectionInfo);
			}
			catch (Exception) {
				// Closes only the store opened in this method before the error is passed on.
				store.Close();
				throw;
			}
		}

		/// <summary>
		/// Проверяет, возвращает ли запрос набор записей.
		/// </summary>
		/// <param name="request">Команда запроса.</param>
		/// <param name="connectionInfo">Параметры подключения.</param>
		/// <returns>Флаг выполнения запроса через объект чтения.</returns>
		private static bool RequiresReader(BatchRequest request, ConnectionInfo connectionInfo) {
			// Cache queries always go through a reader, whatever statement they hold.
			if (connectionInfo.IsCacheQuery()) {
				return true;
			}
			return request.GetSelect() != null || request.GetExec() != null || request.GetShow() != null || request.GetDescribe() != null;
		}

	}
}
