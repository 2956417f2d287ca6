/*
 * Keeps static per-company tables of script texts keyed by upper-cased file name, plus per-company
 * lists of string-array rows, and hands out ScriptRegistry instances that look into them. The
 * static constructor fills both maps once, under one hard-coded company key, before any member is
 * used. InitializeRows registers that company's row list before the script store is built and
 * filled. ForCompany and GetDefault are the only ways to get an instance, and GetScript is the
 * single lookup path, which HasScript reuses. Company keys are upper-cased with ToUpper and script
 * names with ToUpperInvariant.
 */
using System;
using System.Collections.Generic;

namespace App.Interop
{
    internal class ScriptRegistry
    {
        /// <summary>
        /// Company key (upper-cased) to that company's script store; only the static constructor
        /// writes to it, and it adds exactly one key.
        /// </summary>
        private static KeyValueStore<string, KeyValueStore<string, string>> scriptsByCompany;

        /// <summary>
        /// Row lists under the same upper-cased company keys as scriptsByCompany; ForCompany reads
        /// it with a key it has just found in scriptsByCompany, so both maps must hold matching
        /// keys.
        /// </summary>
        private static KeyValueStore<string, List<string[]>> rowsByCompany;

        /// <summary>
        /// Starts as an empty store of this instance's own, so GetScript on a registry for an
        /// unknown company finds nothing and returns null; ForCompany replaces it for a known
        /// company.
        /// </summary>
        private KeyValueStore<string, string> scripts = new KeyValueStore<string, string>();

        /// <summary>
        /// Starts as an empty HeaderList, so GetRows returns an empty list rather than null for an
        /// unknown company.
        /// </summary>
        private List<string[]> rows = new HeaderList<string[]>();

        /// <summary>
        /// Private, so every instance comes from ForCompany or GetDefault.
        /// </summary>
        private ScriptRegistry()
        {
        }

        /// <summary>
        /// Runs once, before the first use of the type, so every instance sees the maps already
        /// filled.
        /// </summary>
        static ScriptRegistry()
        {
            scriptsByCompany = new KeyValueStore<string, KeyValueStore<string, string>>();
            rowsByCompany = new KeyValueStore<string, List<string[]>>();
            InitializeRows();
            // Script names are stored already upper-cased, so GetScript's ToUpperInvariant of the
            // caller's name lines up with them.
            KeyValueStore<string, string> store = new KeyValueStore<string, string>();
            scriptsByCompany.n("D365BusinessCentral".ToUpper(), store);
            // Keys ending in .RSD hold the system-table scripts (procedure calls, connection test,
            // data access, indexes, schemas, procedures and their parameters, columns, tables);
            // each declares its inputs and attributes in the info element and then names the
            // operation that produces rows.
            store.n("SYS_CALL.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_call\" description=\"This is a system table which allows you call a stored procedure. Normally you do not use this table directly.\"><input name=* description=\"The query we want to execute.\" /><output name=* desc='The query result.' /></rsb:info><rsb:push op=\"dynamics365navadoExecProcedure\" /></rsb:script>");
            store.n("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\"></rsb:info><rsb:set attr=\"_input.prefix\" value=\"odata\" /><rsb:call op=\"dynamics365navadoTestConnection\" in=\"_input\"></rsb:call></rsb:script>");
            // This script holds one nested script per method (GET, MERGE, POST, DELETE), each
            // calling a different operation, so one table name covers reads and all three kinds of
            // write.
            store.n("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified OData service. Normally you do not use this table directly. It is used when you access data from Dynamics NAV.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"dynamics365navadoExecuteSearch\" in=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"MERGE\"><rsb:call op=\"dynamics365navadoExecuteUpdate\" input=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"POST\"><rsb:call op=\"dynamics365navadoExecuteInsert\" input=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"DELETE\"><rsb:call op=\"dynamics365navadoExecuteDelete\" input=\"_input\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
            store.n("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
            store.n("SYS_SCHEMAS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_schemas\" description=\"This lists the available schemas.\"></rsb:info><rsb:call op=\"dynamics365navadoListSchemas\"><rsb:push /></rsb:call></rsb:script>");
            store.n("SYS_SPPARAMS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_ProcedureParameters\" description=\"This is a system table that provides a list of available parameters for a specified procedure.\"><input name=\"procedureName\" description=\"The name of procedures\" /></rsb:info><rsb:call op=\"dynamics365navadoListProcedureParams\"><rsb:push /></rsb:call></rsb:script>");
            store.n("SYS_SPS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_sps\" description=\"This lists the available procedures.\"><input name=\"procedureName\" description=\"The name of procedures\" /><output name=* desc='The parameter of procedures.' /></rsb:info><rsb:push op=\"dynamics365navadoListProcedures\" /></rsb:script>");
            store.n("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /><input name=\"SchemaName\" desc=\"The name of the schema to describe.\" /></rsb:info><rsb:call op=\"dynamics365navadoListColumns\"><rsb:push /></rsb:call></rsb:script>");
            // Two calls in sequence, one for tables and one for views, so the pushed result holds
            // both kinds under one listing.
            store.n("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /></rsb:info><rsb:call op=\"dynamics365navadoListTables\"><rsb:push /></rsb:call><rsb:call op=\"dynamics365navadoListViews\"><rsb:push /></rsb:call></rsb:script>");
            // Keys ending in .RSB hold the procedure-style scripts: the OAuth consent URL,
            // authorization URL, access-token and refresh steps, plus the hidden license and
            // metadata-cache entries below.
            store.n("GETADMINCONSENTURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetAdminConsentURL\" description=\"Generates the admin consent URL required for granting application access to a specified domain. An administrator must open this URL separately to authorize the application when using custom OAuth credentials.\"><input name=\"CallbackUrl\" description=\"The URL where users are redirected after authorizing the application. It must match the Reply URL configured in the Azure Active Directory (AD) app settings.\" /><input name=\"State\" desc=\"The state parameter you originally sent when requesting the authorization code. It helps maintain state between request and callback.\" /><output name=\"URL\" desc=\"The authorization URL that users enter in a Web browser to retrieve the verifier token and grant access to your application.\" /></rsb:info><rsb:push op=\"dynamics365navadoGetAdminConsentURL\" /></rsb:script>");
            store.n("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Retrieves the OAuth access token needed for authenticating API requests to the service. This token is essential for maintaining secure communication.\"><input name=\"AuthMode\" description=\"Specifies the authentication type. Use 'App' for Windows applications or 'Web' for browser-based authentication.\" default=\"APP\" /><input name=\"Verifier\" description=\"The verifier token returned by the service, required to obtain the access token when using Web authentication. This token is retrieved by navigating to the URL returned in GetOAuthAuthorizationUrl.\" /><input name=\"CallbackUrl\" description=\"The URL where users are redirected after authorizing the application. It must match the Reply URL configured in the Azure AD app settings.\" /><input name=\"State\" desc=\"A value that helps maintain state between request and response. This parameter makes a round trip to the Dynamics authorization server and back. It can be used to redirect users to the correct resource, implement nonces, or mitigate cross-site request forgery attacks.\" /><input name=\"Prompt\" description=\"Defines the authentication prompt behavior. Defaults to 'select_account' (prompts users to choose an account). Other options: 'None' (no prompt), 'login' (forces credential entry), or 'consent' (triggers the OAuth consent dialog for permissions approval).\" /><output name=\"OAuthAccessToken\" description=\"The OAuth access token used for authentication and API requests.\" /><output name=\"OAuthRefreshToken\" description=\"A token used to obtain a new access token without requiring user interaction.\" /><output name=\"ExpiresIn\" description=\"The duration (in seconds) until the access token expires.\" /></rsb:info><rsb:call op=\"dynamics365navadoGetOAuthAccessToken\"><rsb:push /></rsb:call></rsb:script>");
            store.n("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Generates an authorization URL from the data source. This URL is used to obtain an authorization code or verifier, which is required to complete the OAuth authentication process.\"><input name=\"CallbackURL\" description=\"The URL where users are redirected after authorizing the application. It must match the Reply URL configured in the Azure AD app settings.\" /><input name=\"State\" desc=\"A value that helps maintain state between request and response. This parameter makes a round trip to the Dynamics authorization server and back. It can be used to redirect users to the correct resource, implement nonces, or mitigate cross-site request forgery attacks.\" /><input name=\"Prompt\" description=\"Defines the authentication prompt behavior. Defaults to 'select_account' (prompts users to choose an account). Other options: 'None' (no prompt), 'login' (forces credential entry), or 'consent' (triggers the OAuth consent dialog for permissions approval).\" /><output name=\"Url\" description=\"The authorization URL that users must open in a web browser to approve access for the application.\" /></rsb:info><rsb:call op=\"dynamics365navadoGetOAuthAuthorizationURL\"><rsb:push /></rsb:call></rsb:script>");
            // Sets the grant type to REFRESH and the auth mode to WEB before calling the same
            // operation GETOAUTHACCESSTOKEN.RSB uses, so the refresh path differs from a first
            // token request only in those two values.
            store.n("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes an expired OAuth access token using a valid refresh token. Ensures uninterrupted authentication without requiring user reauthorization.\"><input name=\"OAuthRefreshToken\" desc=\"The refresh token obtained during the initial authorization code exchange. This token is used to request a new access token without requiring user interaction.\" required=true /><output name=\"OAuthAccessToken\" desc=\"The newly issued OAuth access token, used for authentication and API requests.\" /><output name=\"OAuthRefreshToken\" desc=\"A new refresh token that can be used to obtain future access tokens.\" /><output name=\"ExpiresIn\" desc=\"The duration (in seconds) until the access token expires.\" /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:call op=\"dynamics365navadoGetOAuthAccessToken\"><rsb:push /></rsb:call></rsb:script>");
            // Marked hidden; both license entries push the same operation and differ only in their
            // required inputs (product key and file location here; name, email and file location
            // for the trial).
            store.n("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            store.n("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
            store.n("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
            // Marked internal and names no operation; it only declares the NextPageToken extension
            // column.
            store.n("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
        }

        /// <summary>
        /// Returns null for a null or empty name or for a name not in this instance's store, and
        /// the script text otherwise.
        /// </summary>
        public string GetScript(string name)
        {
            string result = null;
            if (string.IsNullOrEmpty(name))
            {
                return result;
            }

            // Upper-casing makes the lookup case-insensitive, e.g. "sys_tables.rsd" becomes
            // "SYS_TABLES.RSD" and matches the stored key.
            string key = name.ToUpperInvariant();
            // The ContainsKey check keeps lookups of absent names from reaching scripts.m, leaving
            // result null instead.
            if (scripts.ContainsKey(key))
            {
                result = scripts.m(key);
            }

            return result;
        }

        /// <summary>
        /// Returns the field as it stands; no copy is made here, so for a known company it is
        /// whatever ForCompany got from rowsByCompany.
        /// </summary>
        public List<string[]> GetRows()
        {
            return rows;
        }

        /// <summary>
        /// Relies on GetScript's null result, so null, empty and unknown names all give false.
        /// </summary>
        public bool HasScript(string name)
        {
            return GetScript(name) != null;
        }

        /// <summary>
        /// Lists the stored keys, which are already upper-cased.
        /// </summary>
        public string[] GetScriptNames()
        {
            IKeyEnumerator enumerator = scripts.q();
            // The array is sized from scripts.d() before the walk, and each item the enumerator
            // returns is cast to string and written at the next index.
            string[] array = new string[scripts.d()];
            int num = 0;
            while (enumerator.wl())
            {
                array[num++] = (string)enumerator.wJ();
            }

            return array;
        }

        /// <summary>
        /// Same as ForCompany with the one company key the static constructor registers.
        /// </summary>
        public static ScriptRegistry GetDefault()
        {
            return ForCompany("D365BusinessCentral");
        }

        /// <summary>
        /// ToUpper on a null company throws a NullReferenceException rather than returning false.
        /// </summary>
        public static bool HasCompany(string company)
        {
            string key = company.ToUpper();
            return scriptsByCompany.ContainsKey(key);
        }

        /// <summary>
        /// Always returns a new instance. For a known company its fields are replaced by what the
        /// two static maps hold for that key; for any other company it keeps its own empty store
        /// and list. For example, "d365businesscentral" upper-cases to the registered key and gets
        /// the full script set, while "Other" gets a registry whose GetScript always returns null.
        /// </summary>
        public static ScriptRegistry ForCompany(string company)
        {
            string key = company.ToUpper();
            // Built before the key check, so an unknown company still gets a usable instance
            // instead of null.
            ScriptRegistry result = new ScriptRegistry();
            if (scriptsByCompany.ContainsKey(key))
            {
                result.scripts = scriptsByCompany.m(key);
                // Read without its own ContainsKey check, trusting that every key in
                // scriptsByCompany also has a row list, as the static constructor ensures for its
                // one key.
                result.rows = rowsByCompany.m(key);
            }

            return result;
        }

        /// <summary>
        /// Registers the row list under the same upper-cased key the script store uses, then hands
        /// it to AddRows to fill.
        /// </summary>
        private static void InitializeRows()
        {
            List<string[]> list = new HeaderList<string[]>();
            rowsByCompany.n("D365BusinessCentral".ToUpper(), list);
            AddRows(list);
        }

        /// <summary>
        /// Adds nothing, so the registered row list stays empty and GetRows returns an empty list
        /// for the default company.
        /// </summary>
        private static void AddRows(List<string[]> list)
        {
        }
    }
}
