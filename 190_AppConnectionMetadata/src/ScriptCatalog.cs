/*
 * Keeps a static, per-connection registry of named XML script texts and string-array rows, and
 * hands out instances that read from one connection's entries. The static constructor builds both
 * registries and fills the only connection key set up here, "SAPGateway" upper-cased, before any
 * instance can exist. OpenCatalog or ForSapGateway then creates an instance whose scripts and rows
 * fields point at that connection's shared tables. FindScript, HasScript and ScriptValues read
 * those tables, and GetRows returns the shared list. Lookups upper-case their input, so a name
 * matches whatever its letter case.
 */
using System;
using System.Collections.Generic;

namespace App.ConnectionMetadata
{
	/// <summary>
	/// The only constructor is private, so instances come from OpenCatalog or ForSapGateway; a
	/// catalog for an unknown connection keeps the fresh, unregistered tables from its field
	/// initializers.
	/// </summary>
	internal class ScriptCatalog
    { 
    	/// <summary>
    	/// Outer key is a connection name upper-cased with ToUpper; each value maps an upper-cased
    	/// script name to its script text.
    	/// </summary>
    	private static LookupTable<string, LookupTable<string, string>> scriptsByConnection;
		
		/// <summary>
		/// Shares its keys with scriptsByConnection; OpenCatalog reads both with the same key, so a
		/// connection needs an entry in each.
		/// </summary>
		private static LookupTable<string, System.Collections.Generic.List<string[]>> rowsByConnection;
		
		/// <summary>
		/// Replaced by OpenCatalog with the shared table when the connection is registered;
		/// otherwise it stays a private table that no code here ever fills.
		/// </summary>
		private LookupTable<string, string> scripts = new LookupTable<string, string>();
		
		/// <summary>
		/// Like scripts, this is swapped for the registered list in OpenCatalog.
		/// </summary>
		private System.Collections.Generic.List<string[]> rows = (System.Collections.Generic.List<string[]>)new HeaderList<string[]>();
		
		/// <summary>
		/// Private, so outside code must go through the static factory methods.
		/// </summary>
		private ScriptCatalog() {
		}
		
		/// <summary>
		/// Runs once before first use of the type, so the registries are complete before any
		/// instance or static method can read them.
		/// </summary>
		static ScriptCatalog() {
			ScriptCatalog.scriptsByConnection = new LookupTable<string, LookupTable<string, string>>();
			// Both dictionaries must exist before RegisterRows, which writes into
			// rowsByConnection.
			ScriptCatalog.rowsByConnection = new LookupTable<string, System.Collections.Generic.List<string[]>>();
			ScriptCatalog.RegisterRows();
			LookupTable<string, string> catalog = new LookupTable<string, string>();
			// The catalog is passed to Q before its scripts are added; the entries go into the
			// same object, so ordering here does not matter to readers.
			ScriptCatalog.scriptsByConnection.Q("SAPGateway".ToUpper(), catalog);
			// Every key is already upper case, so FindScript's ToUpperInvariant lets a request
			// such as "sys_call.rsd" match "SYS_CALL.RSD".
			catalog.Q("SYS_CALL.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"sys_call\" description=\"This is a system table which allows you to call a stored procedure. Normally you do not need to use this table directly.\"><input name=* description=\"The query we want to execute.\" /><output name=* description=\"The query result.\" /></rsb:info><rsb:push op=\"sapgatewayadoExecProcedure\" /></rsb:script>");
			catalog.Q("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info><rsb:push op=\"sapgatewayadoTestConnection\" /></rsb:script>");
			// This entry differs from the others by holding one nested script per HTTP method
			// (GET, POST, DELETE, MERGE), each pushing a different operation with the same _input.
			catalog.Q("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service. Normally you do not use this table directly. It is used when you access data.\"><attr name=\"Id\" desc=\"Name of the item being passed in.\" key=\"true\" /><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /><input name=\"Filter\" desc=\"An optional custom filter that can be used instead of the one generated from the query.\" /><input name=\"QueryOptions\" /><input name=\"InlineColumns\" desc=\"In-line columns to return. In-line columns are entities associated with the row.\" /><input name=\"InlineData\" desc=\"The content of the in-line data. If this parameter is set, the product will parse this data instead of getting data from the source.\" /><input name=\"DirectUrl\" desc=\"A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL.\" /></rsb:info><rsb:script method=\"GET\"><rsb:push op=\"sapgatewayadoExecuteSearch\" input=\"_input\" /></rsb:script><rsb:script method=\"POST\"><rsb:push op=\"sapgatewayadoExecuteInsert\" input=\"_input\" /></rsb:script><rsb:script method=\"DELETE\"><rsb:push op=\"sapgatewayadoExecuteDelete\" input=\"_input\" /></rsb:script><rsb:script method=\"MERGE\"><rsb:push op=\"sapgatewayadoExecuteUpdate\" input=\"_input\" /></rsb:script></rsb:script>");
			catalog.Q("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
			catalog.Q("SYS_SCHEMAS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"sys_schemas\" description=\"This lists the available schemas.\"></rsb:info><rsb:call op=\"sapgatewayadoListSchemas\"><rsb:push /></rsb:call></rsb:script>");
			catalog.Q("SYS_SPPARAMS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"Sys_ProcedureParameters\" description=\"This is a system table that provides a list of available parameters for a specified procedure.\"></rsb:info><rsb:call op=\"sapgatewayadoListProcedureParams\"><rsb:push /></rsb:call></rsb:script>");
			catalog.Q("SYS_SPS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"sys_sps\" description=\"This lists the available procedures.\"><input name=\"procedureName\" description=\"The name of procedures\" /><output name=\"*\" description=\"The parameter of procedures.\" /></rsb:info><rsb:push op=\"sapgatewayadoListProcedures\" /></rsb:script>");
			catalog.Q("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This is a system table that lists the metadata of the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /><input name=\"SchemaName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:push op=\"sapgatewayadoListColumns\" /></rsb:script>");
			// Pushes two operations in sequence, one for tables and one for views.
			catalog.Q("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"Type\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /></rsb:info><rsb:push op=\"sapgatewayadoListTables\" /><rsb:push op=\"sapgatewayadoListViews\" /></rsb:script>");
			catalog.Q("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the OAuth access token from SAPGateway. \"><input name=\"AuthMode\" desc=\"The type of authentication mode to use. The allowed values are APP, WEB.\" values=\"APP,WEB\" default=\"WEB\" /><input name=\"Verifier\" desc=\"The verifier token returned by SAPGateway after using the URL obtained with GetOAuthAuthorizationURL. Required if AuthMode is set to WEB.\" /><input name=\"CallbackUrl\" desc=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"Scope\" desc=\"The scope or permissions you are requesting. In AuthMode = APP, the scope must be provided unless it's defined as a connection property.\" /><input name=\"State\" desc=\"Any value that you wish to be sent with the callback.\" /><input name=\"PKCEVerifier\" desc=\"Specifies 128 bytes of random data with high entropy to make guessing the code value difficult. Used when AuthScheme=OAuthPKCE.\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from SAPGateway.\" /><output name=\"OAuthRefreshToken\" desc=\"A token that may be used to obtain a new access token.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime for the access token in seconds.\" /></rsb:info><api:set attr=\"Operation\" value=\"GetOAuthAccessToken\" /><rsb:call op=\"sapgatewayadoGetOAuthAccessToken\"><rsb:push /></rsb:call></rsb:script>");
			catalog.Q("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Gets the SAPGateway authorization URL. Access the URL returned in the output in a Web browser. This requests the access token that can be used as part of the connection string to SAPGateway.\"><input name=\"CallbackUrl\" desc=\"The URL that SAPGateway will return to after the user has authorized your app.\" /><input name=\"Scope\" desc=\"The scope or permissions you are requesting.\" required=\"true\" /><input name=\"State\" desc=\"An opaque value used by the client to maintain state between the request and callback.\" /><input name=\"PKCEVerifier\" desc=\"Specifies 128 bytes of random data with high entropy to make guessing the code value difficult. Used when AuthScheme=OAuthPKCE.\" /><output name=\"PKCEVerifier\" desc=\"The auto generated 128 bytes of random data. Used when AuthScheme=OAuthPKCE.\" /><output name=\"URL\" desc=\"The URL to be entered into a Web browser to obtain the verifier token and authorize the data provider with.\" /></rsb:info><api:set attr=\"Operation\" value=\"GetOAuthAuthorizationURL\" /><rsb:call op=\"sapgatewayadoGetOAuthAuthorizationURL\"><rsb:push /></rsb:call></rsb:script>");
			catalog.Q("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with SAPGateway.\"><input name=\"OAuthRefreshToken\" desc=\"The refresh token used to refresh the old token.\" required=\"true\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from SAPGateway.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime on the access token.\" /></rsb:info><api:set attr=\"Operation\" value=\"RefreshOAuthAccessToken\" /><rsb:call op=\"sapgatewayadoRefreshOAuthAccessToken\"><rsb:push /></rsb:call></rsb:script>");
			// Marked other:ishidden in its info, like the two other license and cache entries that
			// follow.
			catalog.Q("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			catalog.Q("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
			catalog.Q("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			// Declares a column but pushes no operation, unlike the other entries.
			catalog.Q("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/script/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
		}
		
		/// <summary>
		/// Returns null for a null or empty name and for a name with no entry, so callers can test
		/// the result instead of catching an exception.
		/// </summary>
		public string FindScript(string name) {
			string script = (string)null;
			if (!string.IsNullOrEmpty(name)) {
                // Upper-casing with the invariant culture keeps the match independent of the
                // current culture for the ASCII names registered above.
                string key = name.ToUpperInvariant();
				if (this.scripts.ContainsKey((object)key))
					script = this.scripts.bb(key); 
			} 
			return script;
		}
		
		/// <summary>
		/// Returns the list object itself; since List is a reference type, changes made by a caller
		/// show up for every catalog that shares this connection's list.
		/// </summary>
		public System.Collections.Generic.List<string[]> GetRows() {
			System.Collections.Generic.List<string[]> result = this.rows;
			return result;
		}
		
		/// <summary>
		/// Inherits FindScript's rules, so a null or empty name gives false rather than an
		/// exception.
		/// </summary>
		public bool HasScript(string name) {
			bool exists = this.FindScript(name) != null;
			return exists;
		}
		
		/// <summary>
		/// Copies the stored script texts into a new array, one element per step of the enumerator.
		/// </summary>
		public string[] ScriptValues() {
			Enumerator enumerator = this.scripts.g();
			string[] values = new string[this.scripts.L()];
			int index = 0;
			// The array length comes from L() and index advances once per enumerator step, so the
			// two counts have to agree for the array to be filled exactly.
			while (enumerator.VO())
				values[index++] = (string)enumerator.Vi(); 
			return values;
		}
		
		/// <summary>
		/// Passes the same mixed-case name used at registration; OpenCatalog upper-cases it, so it
		/// finds the "SAPGATEWAY" entry.
		/// </summary>
		public static ScriptCatalog ForSapGateway() {
			ScriptCatalog catalog = ScriptCatalog.OpenCatalog("SAPGateway");
			return catalog;
		}
		
		/// <summary>
		/// A null connection makes ToUpper throw a NullReferenceException; there is no guard here.
		/// </summary>
		public static bool ConnectionExists(string connection) {
			string key = connection.ToUpper();
			bool exists = ScriptCatalog.scriptsByConnection.ContainsKey((object)key);
			return exists;
		}
		
		/// <summary>
		/// A null connection throws on ToUpper; an unknown one yields a catalog with its own empty
		/// tables instead of an error, so FindScript then returns null for every name.
		/// </summary>
		public static ScriptCatalog OpenCatalog(string connection) {
			string key = connection.ToUpper();
			ScriptCatalog catalog = new ScriptCatalog();
			// Only scriptsByConnection is checked, and the row list is then read under the same
			// key, relying on RegisterRows having stored a list for each registered connection.
			if (ScriptCatalog.scriptsByConnection.ContainsKey((object)key)) {
				catalog.scripts = ScriptCatalog.scriptsByConnection.bb(key);
				catalog.rows = ScriptCatalog.rowsByConnection.bb(key); 
			} 
			return catalog;
		}
		
		/// <summary>
		/// Stores the list under the connection key before AddRows runs, so entries added to the
		/// list are visible through rowsByConnection.
		/// </summary>
		private static void RegisterRows() {
			System.Collections.Generic.List<string[]> list = (System.Collections.Generic.List<string[]>)new HeaderList<string[]>();
			ScriptCatalog.rowsByConnection.Q("SAPGateway".ToUpper(), list);
			ScriptCatalog.AddRows(list);
		}
		
		private static void AddRows(System.Collections.Generic.List<string[]> list) {
		}
	}
}
