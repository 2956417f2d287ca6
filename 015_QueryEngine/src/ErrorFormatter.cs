/*
 * Maps message templates to display text and provides static helpers that build formatted messages
 * and ConnectionException objects through CultureInitializer, always passing the single static
 * Instance as the resolver. ResolvePath substitutes the table entry only when the requested
 * language equals CultureInitializer.B and the entry passes the StringHelper.Ev test; otherwise
 * the message comes back unchanged.
 */
namespace QueryEngine
{
	using System;

	/// <summary>
	/// @exclude
	/// </summary>
	internal class ErrorFormatter : IPathResolver
	{
		/// <summary>
		/// Keys are message templates with their {n} placeholders left in, and values keep the same
		/// placeholders, so formatting arguments still line up after a lookup.
		/// </summary>
		private AliasMap<string, string> _instance = null;

		protected internal ErrorFormatter() : base()
		{
			_instance = new AliasMap<string, string>();
			// Every value repeats its key except this first entry, whose value capitalises
			// Connection; a new message needs its template added here as a key.
			_instance.Replace("The '{0}' connection is not opened", "The '{0}' Connection is not opened");
			_instance.Replace("The IDataConnection must be set.", "The IDataConnection must be set.");
			_instance.Replace("The '{0}' connection open failed: {1}", "The '{0}' connection open failed: {1}");
			_instance.Replace("The '{0}' data type is not supported.", "The '{0}' data type is not supported.");
			_instance.Replace("The query string is empty.", "The query string is empty.");
			_instance.Replace("The merge operation is not supported in {0} data base.", "The merge operation is not supported in {0} data base.");
			_instance.Replace("The drop table operation is not supported in {0} data base.", "The drop table operation is not supported in {0} data base.");
			_instance.Replace("The create temp table operation is not supported in {0} data base.", "The create temp table operation is not supported in {0} data base.");
			_instance.Replace("'{0}' operation is not supported in '{1}' database.", "'{0}' operation is not supported in '{1}' database.");
			_instance.Replace("Failed to create the temp table '{0}'. Error message: [{1}].", "Failed to create the temp table '{0}'. Error message: [{1}].");
			_instance.Replace("Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].", "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].");
			_instance.Replace("Executed query: DROP TABLE [{0}].", "Executed query: DROP TABLE [{0}].");
			_instance.Replace("Failed to drop table [{0}]. Error message: [{1}].", "Failed to drop table [{0}]. Error message: [{1}].");
			_instance.Replace("The value [{0}] for column [{1}] is not suitable for type: [{2}].", "The value [{0}] for column [{1}] is not suitable for type: [{2}].");
			_instance.Replace("Prepared Parameters: {0}.", "Prepared Parameters: {0}.");
			_instance.Replace("[Parameter Column:{0}, DataType:{1}, Value:{2}]", "[Parameter Column:{0}, DataType:{1}, Value:{2}]");
			_instance.Replace("Started transaction", "Started transaction");
			_instance.Replace("Ended transaction", "Ended transaction");
			_instance.Replace("Executing merge from [{0}] to [{1}]", "Executing merge from [{0}] to [{1}]");

			// Cache Driver에 있던 것
			_instance.Replace("Cache server or cache driver does not support batch operations. Using single statements.", "Cache server or cache driver does not support batch operations. Using single statements.");
			_instance.Replace("Column name '{0}' does not match the name '{1}' found in the cache.", "Column name '{0}' does not match the name '{1}' found in the cache.");
			_instance.Replace("Column {0} datatype '{1}' does not match the datatype found in the cache.", "Column {0} datatype '{1}' does not match the datatype found in the cache.");
			_instance.Replace("Column {0} size ({1}) does not match the column size found in the cache ({2}).", "Column {0} size ({1}) does not match the column size found in the cache ({2}).");
			_instance.Replace("Data time [{0}] does not fall within the expected range.", "Data time [{0}] does not fall within the expected range.");


			// 데이터 드라이버에 있던 예외 메시지들
			_instance.Replace("The data type {0} is not supported in DDL statement.", "The data type {0} is not supported in DDL statement.");
			_instance.Replace("Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.", "Drop Table is not supported in Provider Access. Please use the With Truncate option instead or drop the table from the database.");
			_instance.Replace("The '{0}' system table does not support.", "The '{0}' system table does not support.");
			_instance.Replace("The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.", "The '{0}' metadata query does not support. Such as SELECT * FROM sys_datatypes.");

		}

		public string ResolvePath(string language,string message)
		{
			string result = message;

			// language must not be null because Equals is called on it; any other language skips
			// the table.
			bool matches = language.Equals(CultureInitializer.B);
			if(matches)
			{
				string translated = _instance.Get(message);
				matches = StringHelper.Ev(translated);
				if(!matches)
				{
					result = translated;
				}
			}

			string resolved = result;
			return resolved;
		}

		public static string GetString(string message, params object[] args)
		{
			string formatted = CultureInitializer.t(Instance, message, args);
			return formatted;
		}

		public static ConnectionException CreateException(string source, string message, params object[] args)
		{
			// The source name gets DataAccess appended first, e.g. Oracle becomes
			// OracleDataAccess.
			ConnectionException exception = CultureInitializer.l(Instance, AppendKind(source), message, args);
			return exception;
		}

		private static string AppendKind(string source)
		{
			string name = source + "DataAccess";
			return name;
		}

		/// <summary>
		/// Created once when the class is first used; the static helpers refer to this field, so
		/// callers never supply a formatter.
		/// </summary>
		public static ErrorFormatter Instance = new ErrorFormatter();

	}

}
