/*
 * Holds a fixed set of named script definitions and column lists for each connection name, built
 * once in static tables and handed out through catalog instances. The static constructor fills the
 * column table first, then registers one connection and adds each script under its upper-cased
 * file name. ForConnection, or GetDefault, which calls it with the one registered name, creates an
 * instance holding that connection's entries. Lookups then go through GetScript, HasScript,
 * GetScriptNames and GetColumns, and script names match regardless of case because they are
 * upper-cased before the lookup.
 */
using System;
using DataProviders;
using System.Collections.Generic;

namespace DataProviders {
  internal class ScriptCatalog {
    /// <summary>
    /// Static table keyed by upper-cased connection name; each value maps upper-cased script file
    /// names to their script text. It is filled only in the static constructor.
    /// </summary>
    private static TypeMap<string,TypeMap<string,string>> scriptsByConnection = new TypeMap<string,TypeMap<string,string>>();
    /// <summary>
    /// Column lists keyed the same way as scriptsByConnection; InitializeColumns adds its entry
    /// before any scripts are registered.
    /// </summary>
    private static TypeMap<string,List<string[]>> columnsByConnection = new TypeMap<string,List<string[]>>();
    /// <summary>
    /// Per-instance values start empty, so a catalog for an unregistered connection returns null
    /// from GetScript, false from HasScript and an empty list from GetColumns instead of failing.
    /// </summary>
    private TypeMap<string,string> scripts = new TypeMap<string,string>();
      private List<string[]> columns = new ItemList<string[]>();
    /// <summary>
    /// Private so that instances come only from ForConnection, which chooses their scripts and
    /// columns.
    /// </summary>
    private ScriptCatalog() {
    }
    /// <summary>
    /// Runs once before the type is first used; the static field initializers above run before this
    /// body, so both tables already exist when InitializeColumns writes to columnsByConnection.
    /// </summary>
    static ScriptCatalog() {
      InitializeColumns();
        TypeMap<string,string> connectionScripts = new TypeMap<string,string>();
        // The connection key is stored upper-cased to match the ToUpper applied in IsRegistered
        // and ForConnection, and the script keys below are written in upper case so that
        // GetScript's upper-cased name can match them.
        scriptsByConnection.e("Databricks".ToUpper(), connectionScripts);
      // sys_connect.rsd
      connectionScripts.e("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\"></rsb:info></rsb:script>");
      // sys_data.rsd
      connectionScripts.e("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified Databrix database. Normally you do not use this table directly.\"></rsb:info></rsb:script>");
      // sys_disconnect.rsd
      connectionScripts.e("SYS_DISCONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_disconnect\" description=\"This is a system table that disconnects the specified Databrix connection.\"></rsb:info></rsb:script>");
      // sys_tablecolumns.rsd
      connectionScripts.e("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\"></rsb:info></rsb:script>");
      // sys_tables.rsd
      connectionScripts.e("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"></rsb:info></rsb:script>");
      // GetOAuthAccessToken.rsb
      connectionScripts.e("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Gets an authentication token from AzureAD.\"><input name=\"AuthMode\" description=\"\" values=\"APP,WEB\" default=\"WEB\" required=\"true\" /><input name=\"PKCEVerifier\" description=\"The PKCEVerifier GetOAuthAuthorizationURL returns.\" /><input name=\"Verifier\" description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\" /><input name=\"CallbackUrl\" description=\"\" default=\"\" /><input name=\"State\" description=\"Indicates any state which may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the AzureDataCatalog authorization server and back. Uses include redirecting the user to the correct resource in your site, nonces, and cross-site-request-forgery mitigations.\" /><output name=\"OAuthAccessToken\" description=\"The access token used for communication with Azure AD.\" /><output name=\"OAuthRefreshToken\" description=\"The OAuth refresh token. This is the same as the access token in the case of Azure AD.\" /><output name=\"ExpiresIn\" description=\"The remaining lifetime on the access token. A -1 denotes that it will not expire.\" /></rsb:info><rsb:push op=\"databricksadoGetOAuthAccessToken\" /></rsb:script>");
      // GetOAuthAuthorizationURL.rsb
      connectionScripts.e("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationUrl\" description=\"Gets an authorization URL from the data source. The authorization URL can be used to generate a verifier required to obtain the OAuth token.\"><input name=\"CallbackURL\" description=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"State\" desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Dynamics authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" /><output name=\"Url\" description=\"The authorization url that will need to be opened for the user to authorize your app.\" /></rsb:info><rsb:call op=\"databricksadoGetOAuthAuthorizationURL\"><rsb:push /></rsb:call></rsb:script>");
      // RefreshOAuthAccessToken.rsb
      connectionScripts.e("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with AzureDataCatalog.\"><input name=\"OAuthRefreshToken\" desc=\"The refresh token returned from the original authorization code exchange.\" required='true' /><output name=\"OAuthAccessToken\" desc='The authentication token returned from AzureDataCatalog. This can be used in subsequent calls to other operations for this particular service.' /><output name=\"OAuthRefreshToken\" desc='The authentication token returned from AzureDataCatalog. This can be used in subsequent calls to other operations for this particular service.' /><output name=\"ExpiresIn\" desc='The remaining lifetime on the access token.' /></rsb:info><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:push op=\"databricksadoRefreshOAuthAccessToken\" /></rsb:script>");
      // sys_activatelicense.rsb
      connectionScripts.e("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      // sys_clearmetadatacache.rsb
      connectionScripts.e("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
      // sys_installtriallicense.rsb
      connectionScripts.e("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      // sys_extensionColumns.rsd
      connectionScripts.e("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
    }
      /// <summary>
      /// Returns the script text for a name, or null when the name is null, empty or not in this
      /// catalog. For example, "sys_tables.rsd" becomes "SYS_TABLES.RSD", which is one of the
      /// registered connection's keys.
      /// </summary>
      public string GetScript(string name) {
        string script = null;
        if (String.IsNullOrEmpty(name)) {
          return null;
        }
        // Invariant upper-casing matches the plain ASCII keys under every culture.
        string uppe = name.ToUpperInvariant();
        // Checking ContainsKey first means a missing name leaves script at its starting value of
        // null.
        if (this.scripts.ContainsKey(uppe)) {
          script = this.scripts.B(uppe);
        }
        return script;
      }
      /// <summary>
      /// Returns the instance's own list rather than a copy, so a caller that changes it changes
      /// what later calls on this catalog return.
      /// </summary>
      public List<string[]> GetColumns() {
      return this.columns;
    }
    /// <summary>
    /// True only when GetScript finds a script, so a null or empty name gives false without an
    /// exception.
    /// </summary>
    public bool HasScript(string name) {
          return GetScript(name) != null;
    }
    /// <summary>
    /// Builds an array sized from the scripts map and fills it in the order the key enumerator
    /// yields names, with i counting the entries written; the names come back upper-cased, as they
    /// were stored.
    /// </summary>
    public string[] GetScriptNames() {
      KeyEnumerator keys = this.scripts.B();
      string[] names = new string[this.scripts.F()];
            int i = 0;
      while (keys.fd()) {
        names[i++] = (string)keys.fL();
      }
      return names;
    }
    /// <summary>
    /// Shortcut for the one connection the static constructor registers, so callers get its scripts
    /// and columns without repeating the name.
    /// </summary>
    public static ScriptCatalog GetDefault() {
      ScriptCatalog catalog = ForConnection("Databricks");
      return catalog;
    }
    /// <summary>
    /// Upper-cases the name with the current culture, as ForConnection does, and reports whether a
    /// connection is registered under it; a null name throws NullReferenceException from ToUpper.
    /// </summary>
    public static bool IsRegistered(string name) {
      string uppercaseName = name.ToUpper();
      return scriptsByConnection.ContainsKey(uppercaseName);
    }
    /// <summary>
    /// Each call creates a new catalog, and an unregistered name keeps the empty defaults instead
    /// of failing. For example, "databricks" becomes "DATABRICKS" and picks up the registered
    /// scripts and columns.
    /// </summary>
    public static ScriptCatalog ForConnection(string name) {
        string uppe = name.ToUpper();
        ScriptCatalog catalog = new ScriptCatalog();
        // Scripts and columns are read together under the same key, because both tables get their
        // entry for a connection in the static constructor.
        if (scriptsByConnection.ContainsKey(uppe)) {
            catalog.scripts = scriptsByConnection.B(uppe);
            catalog.columns = columnsByConnection.B(uppe);
        }
        return catalog;
    }
        /// <summary>
        /// Registers the column list under the upper-cased connection name, then passes that same
        /// list to AddColumns to receive any column entries.
        /// </summary>
        private static void InitializeColumns() {
            List<string[]> columnList = new ItemList<string[]>();
            columnsByConnection.e("Databricks".ToUpper(), columnList);
            // Paging Column Information:
            // None
            AddColumns(columnList); }
        private static void AddColumns(List<string[]> columnList) {
        }
    }
}
