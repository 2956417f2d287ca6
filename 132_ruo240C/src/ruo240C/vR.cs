using System.Collections.Generic;

namespace ruo240C
{
	internal class vR
	{
		/// <summary>
		/// The scripts defined by this registry, keyed by upper-case file name.
		/// </summary>
		private GYl<string, string> scripts = new GYl<string, string>();

		/// <summary>
		/// The schemas defined by this registry.
		/// </summary>
		private List<string[]> schemas = new vaG<string[]>();

		/// <summary>
		/// The scripts grouped by the schema they are defined by.
		/// </summary>
		private static GYl<string, GYl<string, string>> scriptsBySchema = new GYl<string, GYl<string, string>>();

		/// <summary>
		/// The schemas grouped by the schema they are defined by.
		/// </summary>
		private static GYl<string, List<string[]>> schemasBySchema = new GYl<string, List<string[]>>();

		/// <summary>
		/// Private, so instances come only from I, or from h, which calls it.
		/// </summary>
		private vR()
		{
		}

		/// <summary>
		/// Runs once before vR is first used. RegisterSchemas goes first so that schemasBySchema
		/// has a "SQL" entry alongside the script table set up below.
		/// </summary>
		static vR()
		{
			RegisterSchemas();

			// Scripts for "SQL"
			GYl<string, string> sqlScripts = new GYl<string, string>();
			// Keys in this map are the upper-cased schema name, matching the ToUpper done in G and
			// I.
			scriptsBySchema.f("SQL".ToUpper(), sqlScripts);
			// Each value is an rsb:script XML text. Its info element declares the inputs and
			// outputs, and its push or call element names the operation to run. Keys are
			// upper-case file names, with .RSB used for the operation scripts.
			sqlScripts.f("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Gets an authentication token from AzureAD.\"><input name=\"AuthMode\" description=\"\" values=\"APP,WEB\" default=\"APP\" /><input name=\"Verifier\" description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" /><input name=\"Scope\" description=\"\" default=\"https://database.windows.net//.default offline_access\" /><input name=\"CallbackUrl\" description=\"\" default=\"\" /><input name=\"State\" description=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the AzureDataCatalog authorization server and back. Uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" /><output name=\"OAuthAccessToken\" description=\"The access token used for communication with Azure AD.\" /><output name=\"OAuthRefreshToken\" description=\"The OAuth refresh token. This is the same as the access token in the case of Azure AD.\" /><output name=\"ExpiresIn\" description='The remaining lifetime on the access token. A -1 denotes that it will not expire.' default=\"3000\" /></rsb:info><rsb:push op=\"sqladoSQLGetOAuthAccessToken\" /></rsb:script>");
			sqlScripts.f("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source. The authorization URL can be used to generate a verifier required to obtain the OAuth token.\"><input name=\"CallbackURL\" description=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"Scope\" description=\"\" default=\"https://database.windows.net//.default\" /><input name=\"State\" desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Dynamics authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" /><output name=\"Url\" description=\"The authorization url that will need to be opened for the user to authorize your app.\" /></rsb:info><rsb:call op=\"sqladoSQLGetOAuthAuthorizationURL\"><rsb:push /></rsb:call></rsb:script>");
			// Differs from GETOAUTHACCESSTOKEN.RSB only in setting _input.GrantType to REFRESH and
			// authMode to WEB before pushing the same op.
			sqlScripts.f("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with AzureDataCatalog.\"><input name=\"OAuthRefreshToken\" desc=\"Set this to the token value that expired.\" required=\"true\" /><output name=\"OAuthAccessToken\" desc='The authentication token returned from AzureDataCatalog. This can be used in subsequent calls to other operations for this particular service.' /><output name=\"OAuthRefreshToken\" desc='This is the same as the access token.' /><output name=\"ExpiresIn\" desc='The remaining lifetime on the access token.' /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:push op=\"sqladoSQLGetOAuthAccessToken\" /></rsb:script>");
			// The SYS_ scripts are marked other:ishidden. License activation and trial install
			// both push coreInstallLicense, each with different required inputs.
			sqlScripts.f("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			sqlScripts.f("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
			sqlScripts.f("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			// The only .RSD entry names no operation. It declares an internal column list holding
			// NextPageToken as a string of column size 255.
			sqlScripts.f("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
		}

		/// <summary>
		/// Returns the script text for a file name, or null when name is null, empty or not a key.
		/// Matching ignores case: "getoauthaccesstoken.rsb" becomes "GETOAUTHACCESSTOKEN.RSB" and
		/// finds the SQL entry.
		/// </summary>
		public string f(string name)
		{
			string script = null;
			if (string.IsNullOrEmpty(name))
			{
				return script;
			}
			string key = name.ToUpperInvariant();
			if (scripts.ContainsKey(key))
			{
				script = scripts.E(key);
			}
			return script;
		}

		/// <summary>
		/// Returns the list object itself rather than a copy, so any change a caller makes to it is
		/// seen by this registry.
		/// </summary>
		public List<string[]> S()
		{
			return this.schemas;
		}

		/// <summary>
		/// True exactly when f finds a script, so null or empty names give false.
		/// </summary>
		public bool V(string name)
		{
			return f(name) != null;
		}

		/// <summary>
		/// Allocates an array sized by scripts.m(), then fills it from index 0 in the order the
		/// enumerator yields items, casting each item to string.
		/// </summary>
		public string[] K()
		{
			KtY enumerator = scripts.G();
			string[] names = new string[scripts.m()];
			int index = 0;
			while (enumerator.Td())
			{
				names[index++] = (string)enumerator.uZ();
			}
			return names;
		}

		/// <summary>
		/// Shortcut for the registry registered under "SQL".
		/// </summary>
		public static vR h()
		{
			return I("SQL");
		}

		/// <summary>
		/// name must not be null, since ToUpper is called on it directly. Because the name is
		/// upper-cased first, "sql" and "SQL" both match.
		/// </summary>
		public static bool G(string name)
		{
			string key = name.ToUpper();
			return scriptsBySchema.ContainsKey(key);
		}

		/// <summary>
		/// Always returns a new instance. For a registered name, both fields are replaced with what
		/// the static maps return for that key. A null name throws at ToUpper.
		/// </summary>
		public static vR I(string name)
		{
			string key = name.ToUpper();
			vR registry = new vR();
			if (scriptsBySchema.ContainsKey(key))
			{
				registry.scripts = scriptsBySchema.E(key);
				// schemasBySchema is read without a check of its own. This relies on
				// RegisterSchemas having added every key that scriptsBySchema holds.
				registry.schemas = schemasBySchema.E(key);
			}
			return registry;
		}

		/// <summary>
		/// Passes the "SQL" key and a new list to schemasBySchema.f, then hands that same list
		/// object to AddSchemas.
		/// </summary>
		private static void RegisterSchemas()
		{
			List<string[]> values = new vaG<string[]>();
			schemasBySchema.f("SQL".ToUpper(), values);

			AddSchemas(values);
		}

		private static void AddSchemas(List<string[]> values)
		{
		}
	}
}
