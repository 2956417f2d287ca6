/*
 * Holds embedded script texts and column schema lists for each data provider, and hands out
 * catalogs that look scripts up by name regardless of case. The static constructor fills the
 * shared provider tables once, passing a set of MySQL script texts to a store kept under the
 * upper-cased provider key. ForProvider builds a new catalog and, when the provider is known,
 * gives it that provider's script store and schema list. Every instance method reads only those
 * two fields, so a catalog for an unknown provider answers from the stores made by the field
 * initializers.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;

namespace Archiving {
    /// <summary>
    /// Instances are built only through the static factories, since the constructor is private.
    /// </summary>
    internal class ScriptCatalog {
        /// <summary>
        /// Provider key, upper-cased, mapped to a table of script names and their texts; it is
        /// shared by every catalog.
        /// </summary>
        private static KeyedStore<string, KeyedStore<string, string>> scriptsByProvider;
        /// <summary>
        /// Provider key mapped to that provider's list of column schema rows, each row a string
        /// array.
        /// </summary>
        private static KeyedStore<string, System.Collections.Generic.List<string[]>> columnSchemasByProvider;
        /// <summary>
        /// Replaced in ForProvider when the provider is known, so a catalog for an unknown provider
        /// keeps this store of its own.
        /// </summary>
        private KeyedStore<string, string> scripts = new KeyedStore<string, string>();
        private System.Collections.Generic.List<string[]> columnSchemas = (System.Collections.Generic.List<string[]>)new ItemList2<string[]>();
        
        private ScriptCatalog() : base()
        {
        }
        
        /// <summary>
        /// Both provider maps must be created before InitializeColumnSchemas runs, because it uses
        /// columnSchemasByProvider, which is still null until it is assigned.
        /// </summary>
        static ScriptCatalog() {
            scriptsByProvider = new KeyedStore<string, KeyedStore<string, string>>();
            columnSchemasByProvider = new KeyedStore<string, System.Collections.Generic.List<string[]>>();
            InitializeColumnSchemas();
            KeyedStore<string, string> mySqlScripts = new KeyedStore<string, string>();
            // The MySQL table is handed to the provider map first and filled afterwards, under the
            // same upper-cased key that ForProvider and HasProvider build.
            scriptsByProvider.e("MySQL".ToUpperInvariant(), mySqlScripts);
            // Script names are written in upper case to match the upper-cased names that GetScript
            // and HasScript build; a name stored in lower case would never be matched.
            mySqlScripts.e("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Gets an authentication token from AzureAD.\"><input name=\"AuthMode\" description=\"\" values=\"APP,WEB\" default=\"APP\" /><input name=\"Verifier\" description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" /><input name=\"Scope\" description=\"\" /><input name=\"CallbackUrl\" description=\"\" default=\"\" /><input name=\"State\" description=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the AzureDataCatalog authorization server and back. Uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" /><input name=\"*\" /><output name=\"OAuthAccessToken\" description=\"The access token used for communication with Azure AD.\" /><output name=\"OAuthRefreshToken\" description=\"The OAuth refresh token. This is the same as the access token in the case of Azure AD.\" /><output name=\"ExpiresIn\" description='The remaining lifetime on the access token. A -1 denotes that it will not expire.' default=\"3000\" /></rsb:info><rsb:push op=\"mysqladoMySQLGetAzureADOAuthAccessToken\" /></rsb:script>");
            mySqlScripts.e("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source. The authorization URL can be used to generate a verifier required to obtain the OAuth token.\"><input name=\"CallbackURL\" description=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"Scope\" description=\"\" default=\"https://ossrdbms-aad.database.windows.net/.default offline_access\" /><input name=\"State\" desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Dynamics authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" /><input name=\"*\" /><output name=\"Url\" description=\"The authorization url that will need to be opened for the user to authorize your app.\" /></rsb:info><rsb:call op=\"mysqladoMySQLGetAzureADOAuthAuthorizationURL\"><rsb:push /></rsb:call></rsb:script>");
            mySqlScripts.e("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with AzureDataCatalog.\"><input name=\"OAuthRefreshToken\" desc=\"Set this to the token value that expired.\" required=\"true\" /><input name=\"*\" /><output name=\"OAuthAccessToken\" desc='The authentication token returned from Azure AD. This can be used in subsequent calls to other operations for this particular service.' /><output name=\"OAuthRefreshToken\" desc='This is the same as the access token.' /><output name=\"ExpiresIn\" desc='The remaining lifetime on the access token.' /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:push op=\"mysqladoMySQLGetAzureADOAuthAccessToken\" /></rsb:script>");
            mySqlScripts.e("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            mySqlScripts.e("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
            mySqlScripts.e("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            // This entry has an .RSD name rather than .RSB and declares an extension column
            // instead of an operation.
            mySqlScripts.e("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
        }
        
        /// <summary>
        /// Returns the script text for a name, or null when the name is null, empty or not in this
        /// catalog's table.
        /// </summary>
        public string GetScript(string name) {
            string script = null;
            string key, result;
            bool hasName = !string.IsNullOrEmpty(name);
            if (!hasName) {
                result = script;
            } else {
                // Upper-casing makes the match ignore case, so "getoauthaccesstoken.rsb" becomes
                // "GETOAUTHACCESSTOKEN.RSB" and finds the MySQL entry.
                key = name.ToUpperInvariant();
                // The key is checked before it is read, so a missing name yields null rather than
                // reaching the store's lookup.
                bool missing = !scripts.ContainsKey((object)key);
                if (!missing) {
                    script = scripts.e(key);
                }
                result = script;
            }
            return result;
        }
        
        /// <summary>
        /// Returns the catalog's own list rather than a copy, so changes a caller makes are seen
        /// through this catalog.
        /// </summary>
        public System.Collections.Generic.List<string[]> GetColumnSchemas() {
            System.Collections.Generic.List<string[]> result = this.columnSchemas;
            return result;
        }
        
        /// <summary>
        /// True only when GetScript finds text, so null or empty names give false.
        /// </summary>
        public bool HasScript(string name) {
            bool found = !(GetScript(name) == null);
            return found;
        }
        
        /// <summary>
        /// Lists the script names in the order the store's enumerator yields them.
        /// </summary>
        public string[] GetAllScripts() {
            ParamEnumerator keys = scripts.G();
            string[] names = new string[scripts.e()];
            int index = 0;
            while (keys.aT()) {
                // The index advances once per key, filling the array from position zero.
                names[index++] = (string)keys.aR();
            }
            return names;
        }
        
        /// <summary>
        /// Shortcut for ForProvider with the MySQL key.
        /// </summary>
        public static ScriptCatalog GetMySqlCatalog() {
            ScriptCatalog catalog = ForProvider("MySQL");
            return catalog;
        }
        
        /// <summary>
        /// Upper-cases the provider name before the lookup, so "mysql" and "MySQL" both match; a
        /// null provider throws NullReferenceException.
        /// </summary>
        public static bool HasProvider(string provider) {
            string key = provider.ToUpperInvariant();
            bool found = scriptsByProvider.ContainsKey((object)key);
            return found;
        }
        
        /// <summary>
        /// Returns a new catalog on every call and never null. An unknown provider gets a catalog
        /// with the default stores, so its lookups find nothing.
        /// </summary>
        public static ScriptCatalog ForProvider(string provider) {
            string key = provider.ToUpperInvariant();
            ScriptCatalog catalog = new ScriptCatalog();
            ScriptCatalog result;
            bool missing = !scriptsByProvider.ContainsKey((object)key);
            if (!missing) {
                // Both fields are taken from the provider tables under the same key, so the
                // scripts and schemas always belong to the same provider.
                catalog.scripts = scriptsByProvider.e(key);
                catalog.columnSchemas = columnSchemasByProvider.e(key);
            }
            result = catalog;
            return result;
        }
        
        /// <summary>
        /// Creates the MySQL schema list, adds it to the schema map, and only then passes it on to
        /// be filled.
        /// </summary>
        private static void InitializeColumnSchemas() {
            System.Collections.Generic.List<string[]> schemas = (System.Collections.Generic.List<string[]>)new ItemList2<string[]>();
            columnSchemasByProvider.e(StringUtil.lg("MySQL"), schemas);
            AddColumnSchemas(schemas);
        }
        
        private static void AddColumnSchemas(System.Collections.Generic.List<string[]> schemas) {
        }
    }
}
