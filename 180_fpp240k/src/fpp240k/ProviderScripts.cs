/*
 * Holds built-in script text and entry lists for each provider, keyed by the upper-cased provider
 * name, and hands out per-provider instances built from them. The static constructor creates both
 * static tables once, has InitEntries register the PostgreSQL entry list, and then passes the
 * PostgreSQL script table and eight named scripts to ese.n. ForProvider and GetDefault create a
 * fresh instance that takes its script table and entry list from the static tables when the
 * provider key is present, or keeps empty defaults otherwise. GetScript, HasScript and
 * GetScriptNames then look up scripts by upper-cased name within that instance only.
 */
using System.Collections.Generic;

namespace fpp240k
{
	internal class ProviderScripts
	{
		/// <summary>
		/// Script tables per provider, keyed by upper-cased provider name; its keys decide which
		/// providers IsProviderSupported and ForProvider accept.
		/// </summary>
		private static ese<string, ese<string, string>> scriptsByProvider;
		/// <summary>
		/// Entry lists per provider under the same keys; ForProvider reads it without its own key
		/// check, so every key in scriptsByProvider needs a matching entry here.
		/// </summary>
		private static ese<string, List<string[]>> entriesByProvider;
		/// <summary>
		/// Empty defaults that remain when ForProvider is given an unsupported provider, so lookups
		/// on such an instance find nothing instead of failing.
		/// </summary>
		private ese<string, string> scripts = new ese<string, string>();
		private List<string[]> entries = new LpZ<string[]>();
		/// <summary>
		/// Private so instances come only from ForProvider or GetDefault.
		/// </summary>
		private ProviderScripts()
		{
		}
		static ProviderScripts()
		{
			// Both tables must exist before InitEntries runs, since it writes into
			// entriesByProvider.
			ProviderScripts.scriptsByProvider = new ese<string, ese<string, string>>();
			ProviderScripts.entriesByProvider = new ese<string, List<string[]>>();
			ProviderScripts.InitEntries();
			ese<string, string> ese = new ese<string, string>();
			// Upper-cased the same way ForProvider and IsProviderSupported upper-case their input,
			// so "PostgreSQL" is found as "POSTGRESQL".
			ProviderScripts.scriptsByProvider.n("PostgreSQL".ToUpper(), ese);
			// Script names are stored in upper case because GetScript upper-cases the requested
			// name before the lookup; each value is an rsb:script XML document whose rsb:info
			// lists the inputs and outputs, followed by the operation it pushes or calls.
			ese.n("GETADMINCONSENTURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetAdminConsentURL\" description=\"Gets the admin consent URL that must be opened separately by an admin of a given domain to grant access to your application. Only needed when using custom OAuth credentials.\"><input name=\"CallbackUrl\" description=\"The URL the user will be redirected to after authorizing your application. This value must match the Reply URL in the Azure AD app settings.\" /><input name=\"State\" description=\"The same value for state that you sent when you requested the authorization code.\" /><output name=\"URL\" desc=\"The authorization URL, entered into a Web browser to obtain the verifier token and authorize your app.\" /></rsb:info><rsb:push op=\"authGetAdminOAuthAuthorizationURL\" /></rsb:script>");
			ese.n("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Gets an authentication token from Azure Active Directory.\"><input name=\"AuthMode\" description=\"\" values=\"APP,WEB\" default=\"APP\" /><input name=\"Verifier\" description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" /><input name=\"Scope\" description=\"\" default=\"https://ossrdbms-aad.database.windows.net/.default\" /><input name=\"CallbackUrl\" description=\"\" default=\"\" /><input name=\"State\" description=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the AzureDataCatalog authorization server and back. Uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. If set to 'None', the user will not be prompted.\" /><input name=\"AccessType\" desc=\"Indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to OFFLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=true /><output name=\"OAuthAccessToken\" description='The authentication token returned from Azure Active Directory. This can be used in subsequent calls to other operations for this particular service.' /><output name=\"OAuthRefreshToken\" description='This is the same as the access token.' /><output name=\"ExpiresIn\" description='The remaining lifetime on the access token. -1 denotes that it will not expire.' default=\"3000\" /></rsb:info><rsb:set attr=\"operation\" value=\"GetOAuthAccessToken\" /><rsb:push op=\"authAuthProcedureExecutor\" /></rsb:script>");
			ese.n("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source. The authorization URL can be used to generate a verifier required to obtain the OAuth token.\"><input name=\"CallbackURL\" description=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"Scope\" description=\"\" default=\"https://ossrdbms-aad.database.windows.net/.default\" /><input name=\"State\" desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Dynamics authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. If set to 'None', the user will not be prompted.\" /><input name=\"AccessType\" desc=\"Indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to OFFLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" Values=\"ONLINE,OFFLINE\" default=\"OFFLINE\" required=true /><output name=\"Url\" description=\"The authorization url that will need to be opened for the user to authorize your app.\" /></rsb:info><rsb:set attr=\"operation\" value=\"GetOAuthAuthorizationUrl\" /><rsb:call op=\"authAuthProcedureExecutor\"><rsb:push /></rsb:call></rsb:script>");
			ese.n("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with Azure Active Directory.\"><input name=\"OAuthRefreshToken\" desc=\"Set this to the token value that expired.\" required=\"true\" /><output name=\"OAuthAccessToken\" desc='The authentication token returned from Azure Active Directory. This can be used in subsequent calls to other operations for this particular service.' /><output name=\"OAuthRefreshToken\" desc='This is the same as the access token.' /><output name=\"ExpiresIn\" desc='The remaining lifetime on the access token.' /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:set attr=\"operation\" value=\"RefreshOAuthAccessToken\" /><rsb:push op=\"authAuthProcedureExecutor\" /></rsb:script>");
			ese.n("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			ese.n("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
			ese.n("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
			// The .RSD entry holds only an info block with one attribute and no operation, unlike
			// the .RSB scripts before it.
			ese.n("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
		}
		/// <summary>
		/// Null or empty names, and names not in this instance's table, both yield null. Example:
		/// "getOAuthAccessToken.rsb" becomes "GETOAUTHACCESSTOKEN.RSB" and matches the PostgreSQL
		/// table.
		/// </summary>
		public string GetScript(string name)
		{
			string result = null;
			string result2;
			if (string.IsNullOrEmpty(name))
			{
				result2 = result;
			}
			else
			{
				// Invariant upper-casing keeps the lookup independent of the current culture.
				string key = name.ToUpperInvariant();
				if (this.scripts.ContainsKey(key))
				{
					result = this.scripts.I(key);
				}
				result2 = result;
			}
			return result2;
		}
		public List<string[]> GetEntries()
		{
			// Returns the instance's list itself, not a copy, so callers that change it change
			// what this instance holds.
			List<string[]> entries = this.entries;
			return entries;
		}
		public bool HasScript(string name)
		{
			// True only when GetScript finds a non-null script, so null or empty names give false.
			bool result = this.GetScript(name) != null;
			return result;
		}
		public string[] GetScriptNames()
		{
			Nfi nfi = this.scripts.m();
			// The array length comes from scripts.p() and the loop writes one slot for each Fx()
			// that returns true; more items than that length would throw IndexOutOfRangeException,
			// fewer would leave trailing nulls.
			string[] array = new string[this.scripts.p()];
			int num = 0;
			while (nfi.Fx())
			{
				// Each item from Fh() is cast to string, so an item of another type throws
				// InvalidCastException.
				array[num++] = (string)nfi.Fh();
			}
			string[] result = array;
			return result;
		}
		public static ProviderScripts GetDefault()
		{
			// Same as ForProvider("PostgreSQL"), the one provider key the static constructor sets
			// up.
			ProviderScripts result = ProviderScripts.ForProvider("PostgreSQL");
			return result;
		}
		public static bool IsProviderSupported(string provider)
		{
			// Culture-sensitive upper-casing; a null provider throws NullReferenceException here.
			// Example: "postgresql" gives "POSTGRESQL", which is present, so the result is true.
			string key = provider.ToUpper();
			bool result = ProviderScripts.scriptsByProvider.ContainsKey(key);
			return result;
		}
		public static ProviderScripts ForProvider(string provider)
		{
			// A null provider throws NullReferenceException before any instance is created.
			string key = provider.ToUpper();
			// A new instance is returned on every call, whether the provider is supported or not.
			ProviderScripts providerScripts = new ProviderScripts();
			ProviderScripts result;
			if (ProviderScripts.scriptsByProvider.ContainsKey(key))
			{
				// Both tables are taken together under one key so an instance never pairs one
				// provider's scripts with another provider's entries.
				providerScripts.scripts = ProviderScripts.scriptsByProvider.I(key);
				providerScripts.entries = ProviderScripts.entriesByProvider.I(key);
			}
			result = providerScripts;
			return result;
		}
		private static void InitEntries()
		{
			List<string[]> list = new LpZ<string[]>();
			// Passed under the same upper-cased key as the script table so that ForProvider's
			// unchecked read of entriesByProvider finds it.
			ProviderScripts.entriesByProvider.n("PostgreSQL".ToUpper(), list);
			ProviderScripts.AddEntries(list);
		}
		private static void AddEntries(List<string[]> list)
		{
		}
	}
}
