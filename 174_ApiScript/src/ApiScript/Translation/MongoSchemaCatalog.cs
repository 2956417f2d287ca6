/*
 * Holds a fixed, process-wide set of script texts and row lists for each registered database name,
 * and hands out catalog instances that look them up. The static constructor creates both static
 * caches. It registers a row list and a script map under the uppercased key "MONGODB", then fills
 * that map with the MongoDB scripts, keyed by uppercased file names ending in .RSD or .RSB.
 * ForDatabase is the only way to get an instance: it uppercases the database name and, when that
 * key is registered, points the new instance at the registered map and list. GetScript, HasScript
 * and GetScripts then read that map, and GetRows returns the list.
 */
#undef AREMOT
#undef UNICODE
namespace ApiScript.Translation {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Instances are only made through ForDatabase or ForMongoDb, since the constructor is private.
	/// </summary>
	internal class MongoSchemaCatalog {
		/// <summary>
		/// Keyed by uppercased database name; each value maps uppercased script file names to
		/// script text. It is built once, in the static constructor.
		/// </summary>
		private static KeyValueCache<string, KeyValueCache<string, string>> scriptsByDatabase;
		/// <summary>
		/// Stays at this separately created initial map when ForDatabase gets an unregistered name,
		/// so such a catalog shares nothing with the static cache.
		/// </summary>
		private KeyValueCache<string, string> scripts = new KeyValueCache<string, String>();
		/// <summary>
		/// Parallel to scriptsByDatabase, under the same uppercased keys, holding each database's
		/// row list.
		/// </summary>
		private static KeyValueCache<string, List<string[]>> rowsByDatabase;
		/// <summary>
		/// Like scripts, this is replaced by the registered list in ForDatabase and otherwise left
		/// at this initializer's list.
		/// </summary>
		private List<string[]> rows = new ItemList<string[]>();
		private MongoSchemaCatalog() {}
		/// <summary>
		/// Returns null for a null or empty name and for any name whose uppercased form is not a
		/// key. The name has to include the extension: "sys_tables.rsd" becomes "SYS_TABLES.RSD"
		/// and matches in the MongoDB catalog, while "sys_tables" does not.
		/// </summary>
		public String GetScript(string name) {
			String script = null;
			if (!String.IsNullOrEmpty(name)) {
				// Keys were stored uppercased, so uppercasing here makes the lookup
				// case-insensitive; the invariant culture gives the same key whatever the current
				// culture is.
				string key = name.ToUpperInvariant();
				if (this.scripts.ContainsKey(key))
					script = scripts.U(key);
			}
			return script;
		}
		/// <summary>
		/// Returns the field itself rather than a copy, so changes a caller makes to the list show
		/// up in later calls on this instance.
		/// </summary>
		public List<string[]> GetRows() {
			List<string[]> result = this.rows;
			return result;
		}
		/// <summary>
		/// Every stored script is a non-null string literal, so this is true exactly when GetScript
		/// finds the uppercased name; a null or empty name gives false.
		/// </summary>
		public bool HasScript(string name) { return null != this.GetScript(name); }
		/// <summary>
		/// Collects the map's keys into an array sized from the map. The names come back uppercased
		/// and with their extension, in the order the enumerator yields them.
		/// </summary>
		public string[] GetScripts() {
			KeyEnumerator keys = scripts.m();
			string[] names = new string[scripts.A()];
			int index = 0;
			// index rises by one for each key, filling the array from position 0 onward.
			while (keys.Vk())
				names[index++] = ((string)(keys.VS()));
			
			return names; 
		}
		/// <summary>
		/// Runs once, before the first use of any static member or instance. Order matters: both
		/// caches must exist before InitializeRows, which registers the row list in rowsByDatabase.
		/// </summary>
		static MongoSchemaCatalog() {
			MongoSchemaCatalog.scriptsByDatabase = new KeyValueCache<string, KeyValueCache<string, string>>();
			rowsByDatabase = new KeyValueCache<string, List<string[]>>();
			// Rows are registered before the scripts, but both end up under the same "MONGODB" key
			// that ForDatabase relies on.
			InitializeRows();
			KeyValueCache<string, string> mongoScripts = new KeyValueCache<string, string>();
			// The map is registered before the entries below are added. The key "MONGODB" is the
			// same one that ForDatabase and IsDatabaseRegistered compute from a caller's "MongoDB"
			// or "mongodb".
			scriptsByDatabase.j("MongoDB".ToUpper(), mongoScripts);
			 // Keys are uppercased file names with extension, which is the exact form GetScript
			 // builds from its argument.
			 mongoScripts.j("SYS_CALL.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_call\" description=\"This is a system table that enables you call a store procedure from the specified MongoDB. Normally you do not use this table directly.\"></rsb:info></rsb:script>");
			 mongoScripts.j("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info></rsb:script>");
			 mongoScripts.j("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified MongoDB. Normally you do not use this table directly.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" /></rsb:info></rsb:script>");
			 mongoScripts.j("SYS_DISCONNECT.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_disconnect\" description=\"This is a system table that allows you to disconnect a connection.\"></rsb:info></rsb:script>");
			 mongoScripts.j("SYS_SCHEMAS.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_schemas\" description=\"This lists the available schemas.\"></rsb:info></rsb:script>");
			 mongoScripts.j("SYS_SPPARAMS.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_spparams\" description=\"This is a system table that lists the metadata of the procedure parameters.\"></rsb:info></rsb:script>");
			 mongoScripts.j("SYS_SPS.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_procedures\" description=\"This lists the available procedures.\"></rsb:info></rsb:script>");
			 mongoScripts.j("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The table name for which to list columns.\" /><input name=\"CatalogName\" desc=\"The catalog name for which to list columns.\" /><input name=\"SchemaName\" desc=\"The schema name for which to list columns.\" /></rsb:info></rsb:script>");
			 mongoScripts.j("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><input name=\"CatalogName\" desc=\"The catalog name for which to list tables.\" /><input name=\"SchemaName\" desc=\"The schema name for which to list tables.\" /></rsb:info></rsb:script>");
			 mongoScripts.j("ADDDOCUMENT.RSB", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"AddDocument\" description=\"Insert entire JSON documents to MongoDB as-is.\"><input name=\"collection\" desc=\"The collection name to be inserted.\" required=\"true\" /><input name=\"document\" desc=\"The JSON document to be inserted.\" required=\"true\" streaminput=\"true\" /><output name=\"success\" desc=\"Returns true if the operation is successful, else an exception is returned.\" /></rsb:info><rsb:set attr=\"query\" value=\"call AddDocument (@collection, @document)\" /><rsb:call op=\"coreMyExecOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			 mongoScripts.j("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the collection.\"><input name=\"SchemaName\" desc=\"The schema of the collection.\" required=\"True\" /><input name=\"TableName\" desc=\"The name of the collection.\" required=\"True\" /><input name=\"FileName\" desc=\"The full file path and name of the schema to generate.\" required=\"True\" /><input name=\"TableType\" desc=\"The table type of rsd to generate, 'Collection', 'ArrayObject', 'View'\" required=\"True\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /></rsb:info><rsb:set attr=\"query\" value=\"call CreateSchema (@SchemaName, @TableName, @FileName, @TableType)\" /><rsb:call op=\"coreMyExecOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			 mongoScripts.j("CREATEUSERTABLE.RSB", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"CreateUserTable\" desc=\"Creates a schema file for the collection.\"><input name=\"CatalogName\" desc=\"The catalog of the collection.\" /><input name=\"SchemaName\" desc=\"The schema of the collection.\" /><input name=\"TableName\" desc=\"The name of the collection.\" required=\"True\" /><input name=\"location\" desc=\"The location where the file is saved.\" /><input name=\"ColumnNames#\" desc=\"The name of column.\" /><input name=\"ColumnDataTypes#\" desc=\"The datatype of column.\" /><input name=\"ColumnSizes#\" desc=\"The size of column.\" /><input name=\"ColumnScales#\" desc=\"The scale of column.\" /><input name=\"ColumnIsKeys#\" desc=\"The isKey of column.\" /><input name=\"ColumnIsNulls#\" desc=\"The isNull of column.\" /><input name=\"ColumnDefaults#\" desc=\"The default value of column.\" /><input name=\"ColumnAutoIncrements#\" desc=\"The AutoIncrement of column.\" /><output name=\"AffectedTables\" desc=\"The number of tables created, either 0 or 1\" /></rsb:info><rsb:call op=\"coreCreateUserTableImpl\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			 mongoScripts.j("GETDOCUMENT.RSB", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"GetDocument\" description=\"Take a pass-through query to retrieve documents.\"><input name=\"collection\" desc=\"The collection name to be inserted.\" required=\"true\" /><input name=\"query\" desc=\"The Mongo pass-through JSON-style query.\" required=\"true\" /><input name=\"projection\" desc=\"The Mongo pass-through JSON-style projection.\" required=\"true\" /><output name=\"*\" desc=\"Output will vary for each collection.\" /></rsb:info><rsb:set attr=\"query\" value=\"call GetDocument (@collection, @query, @projection)\" /><rsb:call op=\"coreMyExecOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			 mongoScripts.j("SEARCHDOCUMENT.RSB", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"SearchDocument\" description=\"Get the entire document as a string.\"><input name=\"collection\" desc=\"The collection name to search.\" required=\"true\" /><input name=\"_id\" desc=\"The primary key value of the collection.\" required=\"true\" /><output name=\"Document\" desc=\"Returns the entire document as a string.\" /></rsb:info><rsb:set attr=\"query\" value=\"call SearchDocument (@collection, @_id)\" /><rsb:call op=\"coreMyExecOperation\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></rsb:script>");
			 mongoScripts.j("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			 mongoScripts.j("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
			 mongoScripts.j("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			 mongoScripts.j("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://scripting.example/ns/script/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
		}
		/// <summary>
		/// Shortcut for the one database name the static constructor registers.
		/// </summary>
		public static MongoSchemaCatalog ForMongoDb() { return ForDatabase("MongoDB"); }
		/// <summary>
		/// Uppercases the name like ForDatabase does, so "mongodb" and "MongoDB" both report true.
		/// A null name throws NullReferenceException at ToUpper.
		/// </summary>
		public static bool IsDatabaseRegistered(string database) { return scriptsByDatabase.ContainsKey(database.ToUpper()); }
		/// <summary>
		/// Always returns a new instance, even for an unregistered name. In that case scripts and
		/// rows keep their field-initializer values, so GetScript gives null and HasScript gives
		/// false rather than an error.
		/// </summary>
		public static MongoSchemaCatalog ForDatabase(string database) {
			string key = database.ToUpper();
			MongoSchemaCatalog catalog = new MongoSchemaCatalog();
			// Both static caches get the same key in the static constructor, so checking only
			// scriptsByDatabase is enough before reading rowsByDatabase as well.
			if (scriptsByDatabase.ContainsKey(key)) {
				catalog.scripts = scriptsByDatabase.U(key);
				catalog.rows = rowsByDatabase.U(key);
			}
			// The caller owns this instance, but for a registered name its fields refer to
			// whatever the two static caches returned for the key.
			return catalog;
		}
		/// <summary>
		/// Creates the MongoDB row list and registers it under "MONGODB" before passing it on, so
		/// the registered list is the same object that AddRows receives.
		/// </summary>
		private static void InitializeRows() {
			List<string[]> mongoRows = new ItemList<string[]>();
			rowsByDatabase.j("MongoDB".ToUpper(), mongoRows);
			AddRows(mongoRows);
		}
		private static void AddRows(List<string[]> target) {}
	}
}
