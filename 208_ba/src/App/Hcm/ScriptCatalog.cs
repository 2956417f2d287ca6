/*
 * Keeps a static per-catalog registry of named script texts and descriptive rows, which the static
 * constructor fills once, and hands out ScriptCatalog instances that view one catalog's entries.
 * Callers get an instance through Load or GetDefault, which look the catalog up by its uppercased
 * name. The instance then looks up scripts by name, lists the script names and exposes the rows.
 * Only one catalog key is registered, so any other name yields an instance with empty collections.
 */
using System;
using System.Collections.Generic;


namespace App.Hcm { 
	/// <summary>
	/// An instance holds whichever script map and row list Load selected for it.
	/// </summary>
	internal class ScriptCatalog {
		/// <summary>
		/// Static registry keyed by uppercased catalog name, where each value maps an uppercased
		/// script name to its XML text.
		/// </summary>
		private static ScriptMap<string, ScriptMap<string, string>> scriptsByCatalog = new ScriptMap<string, ScriptMap<string, string>>();
		/// <summary>
		/// A parallel registry keyed the same way, holding the rows that AddRows builds.
		/// </summary>
		private static ScriptMap<string,  List<string[]>> rowsByCatalog = new ScriptMap<string, List<string[]>>();
		/// <summary>
		/// Starts as an empty map, which stays in place when Load finds no matching catalog.
		/// </summary>
		private ScriptMap<string, string> scripts = new ScriptMap<string, string>();
		/// <summary>
		/// Also starts empty and is replaced only when Load finds the catalog.
		/// </summary>
		private List<string[]> rows = new RowList<string[]>();
		
	/// <summary>
	/// Private, so instances come only from Load or GetDefault.
	/// </summary>
	private  ScriptCatalog () { }
	/// <summary>
	/// Static field initializers run before this body, so both registries exist by the time
	/// InitRows registers its row list.
	/// </summary>
	static ScriptCatalog () {
		InitRows();
		// The catalog name is uppercased here because Load and HasCatalog uppercase their argument
		// the same way before looking it up.
		ScriptMap<string, string> catalog = new ScriptMap<string, string>(); scriptsByCatalog.t("OracleHCM".ToUpper(), catalog);
		// Script keys are stored in uppercase because GetScript uppercases its argument, so
		// GetScript("finders.rsd") looks up "FINDERS.RSD" and returns this text.
		catalog.t("FINDERS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/ns?v1\"><api:info title=\"Finders\" other:catalog=\"EvdeFen\" other:schema=\"OracleHCM\" description=\"Lists the findername along with the attributes for a particular view.\" other:relativexpath=\"/json/Resources/{0}/collection/finders/;/json/Resources/{0}/collection/finders/attributes\" other:select=\"{viewname}/describe\"><attr name=\"ViewName\" xs:type=\"string\" description=\"Name of the view for which finder needs to be found.\" other:filterable=\"true\" other:internalname=\"viewname\" other:supportedoperators=\"=\" other:mirror=\"true\" /><attr name=\"FinderName\" xs:type=\"string\" description=\"Name of Finder.\" other:internalname=\"name\" /><attr name=\"AttributeFinderColumn\" xs:type=\"string\" description=\"Name of Finder Attribute.\" other:internalname=\"attributes.name\" /><attr name=\"Type\" xs:type=\"string\" description=\"Datatype of Finder Attribute.\" other:internalname=\"type\" /></api:info><api:script method=\"GET\"><api:call op=\"oraclehcmadoProviderOperationCaller\"><api:push /></api:call></api:script></api:script>");
		// Most of these entries hand control to an operation through push or call, and some first
		// set operationName, here to testconnection.
		catalog.t("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info><rsb:set attr=\"operationName\" value=\"testconnection\" /><rsb:push op=\"oraclehcmadoProviderOperationCaller\" /></rsb:script>");
		catalog.t("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified Oracle Fusion Cloud HCM List. Normally you do not use this table directly. It is used when you access data from custom lists.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"oraclehcmadoProviderOperationCaller\" /></rsb:script></rsb:script>");
		catalog.t("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
		catalog.t("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This is a system table that lists the metadata of the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><input name=\"SchemaName\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"listcolumns\" /><rsb:push op=\"oraclehcmadoProviderOperationCaller\" /></rsb:script>");
		catalog.t("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /></rsb:info><rsb:set attr=\"operationName\" value=\"listviews\" /><rsb:call op=\"oraclehcmadoProviderOperationCaller\"><rsb:push /></rsb:call></rsb:script>");
		// Sets the operation used for each of GET, POST, MERGE and DELETE, then calls the
		// schema-creation operation and pushes its output item.
		catalog.t("CREATESCHEMA.RSB", "<api:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><api:info title=\"CreateSchema\" description=\"Creates a schema definition of a table in Oracle Fusion Cloud HCM.\"><input name=\"TableName\" required=\"true\" description=\"The name of the table.\" /><input name=\"FileName\" description=\"The full file path and name of the schema to generate. Ex:'C:\\\\scripts\\\\Accounts.rsd'\" /><input name=\"SimplifyNames\" description=\"Whether to output simple names for columns or not. Default is to simplify.\" /><input name=\"FileStream\" description=\"OutputStream to write the created schema. Only returned if FileName is not set.\" streamoutput=\"true\" /><output name=\"Result\" description=\"Whether or not the schema was successfully downloaded.\" /><output name=\"FileData\" description=\"The generated schema encoded in base64. Only returned if FileName and FileStream is not set.\" /></api:info><api:set attr=\"GetOp\" value=\"oraclehcmadoProviderOperationCaller\" /><api:set attr=\"PostOp\" value=\"oraclehcmadoProviderOperationCaller\" /><api:set attr=\"MergeOp\" value=\"oraclehcmadoProviderOperationCaller\" /><api:set attr=\"DeleteOp\" value=\"oraclehcmadoProviderOperationCaller\" /><api:call op=\"coreCreateSchema\" out=\"toout\"><api:push item=\"toout\" /></api:call></api:script>");
		catalog.t("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
		catalog.t("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
		catalog.t("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
		// This entry only declares an extension column and pushes no operation.
		catalog.t("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
	}
		/// <summary>
		/// Returns null for a null or empty name and for a name missing from this instance's map;
		/// otherwise returns the text stored under the invariant-uppercased name.
		/// </summary>
		public string GetScript(string name) {
			string result = null;
			if (string.IsNullOrEmpty(name)) { return result; }
			string key = name.ToUpperInvariant();
			if (this.scripts.ContainsKey(key)) { result = this.scripts.V(key); }
			return result;
		}	
		/// <summary>
		/// Returns the instance's own list, not a copy, so a caller that changes it changes this
		/// instance's rows.
		/// </summary>
		public List<string[]> GetRows() { return this.rows; }
		
		/// <summary>
		/// Returns false for null or empty names, because GetScript returns null for them.
		/// </summary>
		public bool HasScript(string name) { return this.GetScript(name) != null; }
		public string[] GetScriptNames() {
			ResultCursor iterKeys = this.scripts.R();
			// The array is sized from the map before the cursor is walked, and its slots are
			// filled at successive indexes in the order the cursor gives.
			string[] result = new string[this.scripts.H()]; int index = 0;
			while (iterKeys.eh()) { result[index++] = (string) iterKeys.vZ(); }
			return result;
		}
		
		/// <summary>
		/// Shortcut for Load with the one registered catalog name.
		/// </summary>
		public static ScriptCatalog GetDefault() { return Load("OracleHCM"); }
		
		/// <summary>
		/// Uppercases with the current culture, as the static constructor did when it stored the
		/// key; a null name throws NullReferenceException.
		/// </summary>
		public static bool HasCatalog(string name) { string key = name.ToUpper(); return scriptsByCatalog.ContainsKey(key); }
		
		/// <summary>
		/// Always returns a new instance. It carries the registered script map and row list when
		/// the name matches, and otherwise the empty defaults from the field initializers; a null
		/// name throws NullReferenceException at ToUpper.
		/// </summary>
		public static ScriptCatalog Load(string name) {
			string key = name.ToUpper(); ScriptCatalog result = new ScriptCatalog();
			if (scriptsByCatalog.ContainsKey(key)) { result.scripts = scriptsByCatalog.V(key); result.rows = rowsByCatalog.V(key); }
			return result;
		}
		
		/// <summary>
		/// Registers the list under the same uppercased name as the scripts before AddRows fills
		/// it, so Load finds both under one key.
		/// </summary>
		private static void InitRows() { List<string[]> catalogRows =  new RowList<string[]>(); rowsByCatalog.t("OracleHCM".ToUpper(), catalogRows); AddRows(catalogRows); }

		private static void AddRows(List<string[]> target){
// A row is a kind marker followed by attribute name and value pairs copied from the matching
// script's info element: "VIEW" plus six pairs gives the 13 elements, for example title/Finders
// and other:select/{viewname}/describe.
List<string[]> list = target; string[] row  = new string[13] { "VIEW", "title", "Finders", "other:catalog", "EvdeFen", "other:schema", "OracleHCM", "description", "Lists the findername along with the attributes for a particular view.", "other:relativexpath", "/json/Resources/{0}/collection/finders/;/json/Resources/{0}/collection/finders/attributes", "other:select", "{viewname}/describe" };list.Add(row);
		}
		
	}
}
