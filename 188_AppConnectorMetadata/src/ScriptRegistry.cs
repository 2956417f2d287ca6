/*
 * Holds built-in script texts for a connector provider, keyed by upper-case file names ending in
 * .RSD or .RSB, and hands out registries that look them up by name. A static constructor fills one
 * shared table once, entering a single provider, D365FinOp, with its map of scripts. Callers get
 * an instance only through GetDefault or GetForProvider, which pick the provider's map by
 * upper-cased name. FindScript, HasScript and GetScriptNames then read from that instance's map. A
 * registry for an unknown provider keeps the fresh map from its field initializer instead of a
 * provider's map.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime;using System.Runtime.CompilerServices;using System.Runtime.InteropServices;

namespace App.Connector.Metadata {
internal class ScriptRegistry {

	/// <summary>
	/// Provider table shared by every instance, looked up with an upper-cased provider name, each
	/// entry holding that provider's own map of script texts. It is built once in the static
	/// constructor and afterwards only read, by GetForProvider.
	/// </summary>
	static LookupMap<string, LookupMap<string, string>> scriptsByProvider;
	/// <summary>
	/// Starts as a new, separate map for each instance; GetForProvider replaces it with the
	/// provider's map when the name is found, and otherwise this one stays.
	/// </summary>
	LookupMap<string, string> scripts = new LookupMap<string, string>();

	/// <summary>
	/// Private, so instances come only from GetDefault or GetForProvider, which choose the map the
	/// instance reads.
	/// </summary>
	ScriptRegistry() {
	}

	/// <summary>
	/// Runs once, before the type is first used, so the table is ready before any factory call. The
	/// provider name goes through ToUpper so that its key is in the same case GetForProvider
	/// produces from a caller's name.
	/// </summary>
	static ScriptRegistry() {
		scriptsByProvider = new LookupMap<string, LookupMap<string, string>>();
		LookupMap<string, string> map = new LookupMap<string, string>();
		// Keys passed to map.g below are all upper-case file names, matching the ToUpperInvariant
		// key FindScript builds; for example, FindScript("sys_tables.rsd") forms "SYS_TABLES.RSD".
		scriptsByProvider.g("D365FinOp".ToUpper(), map);

		// Scripts whose names end in .RSD describe system tables such as sys_call, sys_connect and
		// sys_tables: an info block lists inputs, outputs or columns, followed by the op the
		// script calls or pushes.
		map.g("SYS_CALL.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_call\" description=\"This is a system table which allows you to call a stored procedure. Normally you do not need to use this table directly.\">    <input  name=*             description=\"The query we want to execute.\"/>    <output name=*             description=\"The query result.\"/>  </rsb:info>  <rsb:push op=\"dynamics365axadoExecProcedure\"/></rsb:script>  ");

		map.g("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">  </rsb:info>    <rsb:set attr=\"_input.prefix\" value=\"odata\"/>  <rsb:call op=\"dynamics365axadoTestConnection\"  in=\"_input\">  </rsb:call></rsb:script>");

		// sys_data is the one script here with nested method blocks, so GET, MERGE, POST and
		// DELETE each reach their own op (ExecuteSearch, ExecuteUpdate, ExecuteInsert,
		// ExecuteDelete).
		map.g("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service. Normally you do not use this table directly. It is used when you access data from Dynamics NAV.\">    <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />  </rsb:info>  <rsb:script method=\"GET\">    <rsb:call op=\"dynamics365axadoExecuteSearch\" in=\"_input\">      <rsb:push/>    </rsb:call>  </rsb:script>  <rsb:script method=\"MERGE\">    <rsb:call op=\"dynamics365axadoExecuteUpdate\" input=\"_input\">      <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"POST\">    <rsb:call op=\"dynamics365axadoExecuteInsert\" input=\"_input\">     <rsb:push />    </rsb:call>  </rsb:script>  <rsb:script method=\"DELETE\">    <rsb:call op=\"dynamics365axadoExecuteDelete\" input=\"_input\">      <rsb:push />    </rsb:call>    </rsb:script></rsb:script>");

		map.g("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />    <attr name=\"TableName\"                    desc=\"The name of the table.\" />    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />    <attr name=\"Type\"                         desc=\"The type of the column.\" />    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />  </rsb:info>  <rsb:push op=\"coreListIndexes\" /></rsb:script>");

		map.g("SYS_SPPARAMS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"Sys_ProcedureParameters\" description=\"This is a system table that provides a list of available parameters for a specified procedure.\">  </rsb:info>  <rsb:call op=\"dynamics365axadoListProcedureParams\">    <rsb:push/>   </rsb:call></rsb:script>");

		map.g("SYS_SPS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_sps\" description=\"This lists the available procedures.\">    <input name=\"procedureName\"    description=\"The name of procedures\"/>    <output name=*                 description=\"The parameter of procedures.\"/>  </rsb:info>  <rsb:push op=\"dynamics365axadoListProcedures\"/></rsb:script>");

		map.g("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\">      <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />    <attr name=\"Description\" desc=\"The description of the column.\" />    <input name=\"TableName\" desc=\"The name of the table to describe.\" />  </rsb:info>  <rsb:call op=\"dynamics365axadoListColumns\" >    <rsb:push />  </rsb:call></rsb:script>");

		map.g("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"This lists the available tables.\">  <attr name=\"Id\" />  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"TableType#\" />  <attr name=\"TableName\" desc=\"The name of the table.\" />  </rsb:info>    <rsb:call op=\"dynamics365axadoListTables\"  in=\"_input\">    <rsb:push/>  </rsb:call>     <rsb:call op=\"dynamics365axadoListViews\">     <rsb:push/>   </rsb:call></rsb:script>");

		// Names ending in .RSB hold operations rather than tables. CreateSchema sets the four
		// per-method op names that sys_data uses into _input before pushing coreCreateSchema.
		map.g("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table or view.\">    <input name=\"TableName\"                                     desc=\"The name of the table or view.\" required=\"True\"/>    <input name=\"FileName\"                                      desc=\"The full file path and name of the schema to generate. Ex : 'C:\\\\Users\\\\User\\\\Desktop\\\\Schemas\\\\Contents.rsd'\" required=\"True\"/>    \t<output name=\"Result\"                                       desc=\"Returns Success or Failure.\"/>  </rsb:info>  <rsb:set attr=\"_input.getop\"    value=\"dynamics365axadoExecuteSearch\"/>  <rsb:set attr=\"_input.mergeop\"  value=\"dynamics365axadoExecuteUpdate\"/>  <rsb:set attr=\"_input.postop\"   value=\"dynamics365axadoExecuteInsert\"/>  <rsb:set attr=\"_input.deleteop\" value=\"dynamics365axadoExecuteDelete\"/>      <rsb:push op=\"coreCreateSchema\" /></rsb:script>");

		map.g("GETADMINCONSENTURL.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">\t<rsb:info title=\"GetAdminConsentURL\" \t\tdescription=\"Gets the admin consent URL that must be opened separately by an admin of a given domain to grant access to your application. Only needed when using custom OAuth credentials.\">  \t\t<input name=\"CallbackUrl\" description=\"The URL the user will be redirected to after authorizing your application. This value must match the Reply URL in the Azure AD app settings.\"/>    <input name=\"State\"       description=\"The same value for state that you sent when you requested the authorization code.\" />    \t\t<output name=\"URL\" desc=\"The authorization URL, entered into a Web browser to obtain the verifier token and authorize your app.\"/>\t\t</rsb:info>\t\t    <rsb:push op=\"dynamics365axadoGetAdminConsentURL\" />\t</rsb:script>");

		map.g("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">\t<rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the auth token used to authenticate to the service.\">\t\t<input name=\"AuthMode\"           description=\"The type of authentication you are attempting. Use App for a Windows application, or Web for Web-based applications.\" default=\"APP\" />     <input name=\"Verifier\"           description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" />     <input name=\"CallbackUrl\"        description=\"The URL the user will be redirected to after authorizing your application.\" />     <input name=\"State\"              desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Dynamics authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />            <output name=\"OAuthAccessToken\"       description=\"The OAuth access token.\"/>    <output name=\"*\"                      description=\"Other outputs that may be returned by the data source.\"/>\t</rsb:info>\t\t\t<rsb:call op=\"dynamics365axadoGetOAuthAccessToken\">\t\t<rsb:push/>\t</rsb:call>\t</rsb:script>");

		map.g("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">\t<rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source. The authorization URL can be used to generate a verifier required to obtain the OAuth token.\">    <input name=\"CallbackURL\"        description=\"The URL the user will be redirected to after authorizing your application.\" />    <input name=\"State\"          desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Dynamics authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />        <output name=\"Url\"    description=\"The authorization url that will need to be opened for the user to authorize your app.\"/>\t</rsb:info>\t\t  \t<rsb:call op=\"dynamics365axadoGetOAuthAuthorizationURL\" >\t\t<rsb:push />\t</rsb:call>\t</rsb:script>");

		// RefreshOAuthAccessToken calls the same op as GetOAuthAccessToken, but first sets
		// GrantType to REFRESH and authMode to WEB.
		map.g("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"RefreshOAuthAccessToken\" description=\"Obtains an updated OAuthAccessToken if passed a token to refresh.\">    <input name=\"OAuthRefreshToken\"  desc=\"The refresh token returned from the original authorization code exchange.\" required=true />    <output name=\"OAuthAccessToken\"          desc='The new OAuthAccessToken returned from the service.'/>    <output name=\"OAuthRefreshToken\" desc='A token that may be used to obtain a new access token.'/>    <output name=\"ExpiresIn\"         desc='The remaining lifetime on the access token.'/>  </rsb:info>  <rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" />  <rsb:set attr=\"authMode\" value=\"WEB\"/>  <rsb:call op=\"dynamics365axadoGetOAuthAccessToken\">    <rsb:push />  </rsb:call>\t</rsb:script>");

		// This script and the trial-license and cache-clearing scripts below are marked
		// other:ishidden; both license scripts push the same coreInstallLicense op with different
		// required inputs.
		map.g("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");

		map.g("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </rsb:info>  <rsb:push op=\"coreClearMetadataCache\"/></rsb:script>");

		map.g("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");

		// Last entry: sys_extensionColumns calls no op, having only an info block with a single
		// NextPageToken column, and is marked other:isinternal.
		map.g("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.scripts.example/ns/rsbscript/2\">  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </rsb:info></rsb:script>");
	}

	/// <summary>
	/// Returns null for a null or empty name and for a name with no matching key; otherwise it
	/// returns the value c gives for the upper-cased key.
	/// </summary>
	public string FindScript(string name) {
		string ret = null;
		if (!string.IsNullOrEmpty(name)) {
			// Invariant upper-casing matches the upper-case keys whatever the thread culture, also
			// for names that contain letters such as 'i'.
			string key = name.ToUpperInvariant();
			// Only a key that the map contains reaches c; any other name leaves ret null.
			if (scripts.ContainsKey(key)) {
				ret = scripts.c(key);
			}
		}

		return ret;
	}

	/// <summary>
	/// True exactly when FindScript gives a non-null text, so a null or empty name yields false;
	/// matching ignores case because FindScript upper-cases the name against upper-case keys.
	/// </summary>
	public bool HasScript(string name) {
		bool ret = (FindScript(name) != null);
		return ret;
	}

	/// <summary>
	/// Builds a new array sized by scripts.X() and fills it, in iteration order, with each item nl
	/// yields from the iterator N returns. Each call makes a fresh array, so callers may change it
	/// without touching the map.
	/// </summary>
	public string[] GetScriptNames() {
		ColumnIterator e = scripts.N();
		string[] names = new string[scripts.X()];
		int i = 0;
		// nx is called before each nl, and i advances after each store, so slot 0 gets the first
		// item; the cast throws InvalidCastException if an item is not a string.
		while (e.nx())
			names[i++] = (string)e.nl();

		string[] ret = names;
		return ret;
	}

	/// <summary>
	/// Same as GetForProvider("D365FinOp"), the only provider the static constructor enters, so the
	/// result holds the full set of built-in scripts.
	/// </summary>
	public static ScriptRegistry GetDefault() {
		ScriptRegistry ret = GetForProvider("D365FinOp");
		return ret;
	}

	/// <summary>
	/// cName must not be null, because ToUpper is called on it directly. Matching ignores case, so
	/// "d365finop" and "D365FINOP" both become the key the static constructor used. Any other name
	/// returns a registry that keeps its own new map.
	/// </summary>
	public static ScriptRegistry GetForProvider(string cName) {
		string name = cName.ToUpper();
		ScriptRegistry ret = new ScriptRegistry();
		// When the provider is found, the instance reads the table's map for it instead of its
		// own; the table itself is not changed here.
		if (scriptsByProvider.ContainsKey(name))
			ret.scripts = scriptsByProvider.c(name);

		return ret;
	}

}
}
