/*
 * Keeps built-in script texts and table column lists in two static maps keyed by "REST", and hands
 * out gu instances that read them. The static constructor runs RegisterTables first, which passes
 * a new column list to tables.e under "REST". It then passes a new script map to procedures.e
 * under the same key and fills that map with XML script strings named by upper-case file names. B
 * builds a new instance and, when procedures has the key, replaces its two fields with what
 * procedures.S and tables.S give for that key; G is B with "REST". O, c and j read the instance's
 * script map, and i hands back its column list.
 */
using System;
using System.Collections.Generic;
using MelmeTro;

namespace dwo240f
{
  /// <summary>
  /// Class for REST built-ins.
  /// </summary>
  internal class gu
  {
    /// <summary>
    /// Procedures definitions for REST stored procedures and functions.
    /// </summary>
    private static DPL<string, DPL<string, string>> procedures = new DPL<string, DPL<string, string>>();

    /// <summary>
    /// Table access definition for the latest version of the product.
    /// </summary>
    private static DPL<string, List<string[]>> tables = new DPL<string, List<string[]>>();

    // Scripts for procedures and functions.
    private DPL<string, string> scriptsByName = new DPL<string, string>();

    // Column definition for this instance.
    private List<string[]> tableColumns = new gEA<string[]>();

    /// <summary>
    /// The constructor is private, so instances come only from B, or from G through B. Each one
    /// starts with its own newly created map and list from the field initializers, which B may then
    /// replace.
    /// </summary>
    private gu()
    {
    }

    /// <summary>
    /// Initializes built-in stored procedures and functions.
    /// </summary>
    static gu()
    {
      // B reads tables.S with the same key whenever procedures contains it. Both maps are
      // therefore given a "REST" entry here, the tables one first.
      RegisterTables();

      // Built-in procedures and functions for REST.
      DPL<string, string> builtIns = new DPL<string, string>();
      // The key is upper-cased because H and B upper-case their argument before they check
      // procedures.
      procedures.e("REST".ToUpper(), builtIns);
      // Script names are stored upper-case with their extension because O upper-cases the
      // requested name with ToUpperInvariant, so "sys_connect.rsd" becomes "SYS_CONNECT.RSD" and
      // matches. This script has no columns or inputs and only calls restadoTestConnection with
      // output toout.
      builtIns.e("SYS_CONNECT.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_connect\" desc=\"This is a system table that allows you to test a connection.\"></api:info><api:call op=\"restadoTestConnection\" out=\"toout\" /></api:script>");
      // The GET branch calls restadoGet and pushes each result. The POST, MERGE and DELETE
      // branches only throw code 500, so through this script the table can be read but not
      // written.
      builtIns.e("SYS_DATA.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_data\" desc=\"This is a system table that provides data from an JSON/XML Document. Normally you do not use this table directly. It is used when you access data from RESTful services.\"><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"TableName\" desc=\"The name of the table.\" /></api:info><api:script method=\"GET\"><api:call op=\"restadoGet\"><api:push /></api:call></api:script><api:script method=\"POST\"><api:throw code=\"500\" desc=\"Inserts are currently only supported using custom scripts. To add support for INSERT, please see the Modeling REST Data -> Customizing Schemas -> INSERT Execution page within the product documentation for further information and examples.\" /></api:script><api:script method=\"MERGE\"><api:throw code=\"500\" desc=\"Updates are currently only supported using custom scripts. To add support for UPDATE, please see the Modeling REST Data -> Customizing Schemas -> UPDATE Execution page within the product documentation for further information and examples.\" /></api:script><api:script method=\"DELETE\"><api:throw code=\"500\" desc=\"Deletes are currently only supported using custom scripts. To add support for DELETE, please see the Modeling REST Data -> Customizing Schemas -> UPDATE Execution page within the product documentation for further information and examples.\" /></api:script></api:script>");
      // Sys_Disconnect passes the caller's _input to restadoDisconnect and pushes what it yields.
      builtIns.e("SYS_DISCONNECT.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"Sys_Disconnect\" desc=\"This is a system table that allows you to disconnect a connection.\"></api:info><api:call op=\"restadoDisconnect\" input=\"_input\"><api:push /></api:call></api:script>");
      // Unlike the api-prefixed scripts, this one uses the rsb prefix and a push with op
      // coreListIndexes. It declares its result columns as attr elements, including boolean
      // IsUnique and IsPrimary, and takes TableName as its one input.
      builtIns.e("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
      // Each item that restadoSysTableColumns gives through the column output is pushed as one row
      // with ColumnName, IsKey, SystemDataType, IsReadOnly and Description. The table to describe
      // comes from the TableName input.
      builtIns.e("SYS_TABLECOLUMNS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_tablecolumns\" desc=\"This scripts lists the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" xs:type=\"boolean\" desc=\"Whether or not the column is a key.\" /><attr name=\"SystemDataType\" desc=\"The datatype of the column.\" /><attr name=\"IsReadOnly\" xs:type=\"boolean\" desc=\"Whether or not the column is read-only.\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></api:info><api:call op=\"restadoSysTableColumns\" out=\"column\"><api:push item=\"column\" /></api:call></api:script>");
      // The restadoSysTables call pushes one row per item of its table output, using the columns
      // declared in the info block.
      builtIns.e("SYS_TABLES.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"sys_tables\" desc=\"This lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /></api:info><api:call op=\"restadoSysTables\" out=\"table\"><api:push item=\"table\" /></api:call></api:script>");
      // TableName is the only required input, and Method defaults to GET. When WriteToFile is
      // false, the schema goes to FileStream, or comes back base64-encoded in FileData if no
      // stream is given.
      builtIns.e("CREATESCHEMA.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"CreateSchema\" desc=\"Creates a schema file for the collection.\"><input name=\"TableName\" required=\"True\" desc=\"The name of the table.\" /><input name=\"Format\" values=\"XML,JSON,CSV\" desc=\"The format of the returned data\" /><input name=\"URI\" desc=\"The Uniform Resource Identifier (URI) of the XML resource.\" /><input name=\"XPath\" desc=\"For XML/JSON: The XPath of an element that repeats at the same height within the document (used to split the document into multiple rows).\" /><input name=\"WriteToFile\" desc=\"Whether to write to an output file or not. Defaults to true, must be set to false to write to FileStream or FileData.\" /><input name=\"FileName\" desc=\"The complete schema file name of the generated schema.\" /><input name=\"FileStream\" streamoutput=\"true\" desc=\"Stream to write the schema to. Only used if WriteToFile=false.\" /><input name=\"Method\" default=\"GET\" desc=\"The HTTP method to use when retrieving data.\" /><input name=\"ContentType\" desc=\"The Content-Type header to send with PostData, if any is provided.\" /><input name=\"Data\" desc=\"The data to send in the HTTP request body.\" /><output name=\"Result\" desc=\"Returns Success or Failure.\" /><output name=\"FileData\" desc=\"The content of the schema encoded as base64. Only returned if WriteToFile=false and FileStream is not provided.\" /></api:info><api:call op=\"restadoCreateSchema\"><api:push /></api:call></api:script>");
      // Each api:check block runs only when its _input attribute is present. It copies AccessType,
      // Scope, AccessToken or Prompt into an OAuthParam attribute, and lower-cases AccessType and
      // Prompt first, so Prompt=CONSENT is sent as consent. The operation attribute is then set to
      // GetOAuthAccessToken before utiladoCloudOAuth is called with ignoreprefix ggl.
      builtIns.e("GETOAUTHACCESSTOKEN.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"GetOAuthAccessToken\" desc=\"Obtains the OAuth access token to be used for authentication with data sources using OAuth.\"><input name=\"Other_Options\" desc=\"Other options to control behavior of OAuth.\" /><input name=\"Cert\" desc=\"Path for a personal certificate .pfx file. Only available for OAuth 1.0.\" /><input name=\"Cert_Password\" desc=\"Personal certificate password. Only available for OAuth 1.0.\" /><input name=\"AuthToken\" desc=\"The request token returned by GetOAuthAuthorizationUrl. Available only for OAuth 1.0.\" /><input name=\"AuthKey\" desc=\"The request secret key returned by GetOAuthAuthorizationUrl. Available only for OAuth 1.0.\" /><input name=\"AuthSecret\" desc=\"The legacy name for AuthKey, included for compatibility.\" /><input name=\"Sign_Method\" values=\"HMAC-SHA1,PLAINTEXT\" default=\"HMAC-SHA1\" desc=\"The signature method used to calculate the signature for OAuth 1.0.\" /><input name=\"GrantType\" values=\"CODE,PASSWORD,CLIENT,REFRESH\" desc=\"Authorization grant type. Only available for OAuth 2.0.\" /><input name=\"Post_Data\" desc=\"The post data to submit, if any.\" /><input name=\"AuthMode\" values=\"APP, WEB\" default=\"WEB\" desc=\"The type of authentication mode to use.\" /><input name=\"Verifier\" desc=\"The verifier code returned by the data source after permission for the app to connect has been granted.  WEB AuthMode only.\" /><input name=\"Scope\" desc=\"The scope of access to the APIs.  By default, access to all APIs used by this data provider will be specified.\" /><input name=\"CallbackURL\" desc=\"This field determines where the response is sent. \" /><input name=\"Prompt\" desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT_ACCOUNT. If set to SELECT_ACCOUNT, a given user will be prompted to select the account to which to connect. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\" /><input name=\"AccessType\" desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" /><input name=\"State\" desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" /><input name=\"PKCEVerifier\" desc=\"The PKCEVerifier returned by GetOAuthAuthorizationURL. Only required when AuthScheme=OAuthPKCE.\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.\" /><output name=\"OAuthAccessTokenSecret\" desc=\"The OAuth access token secret.\" /><output name=\"OAuthRefreshToken\" desc=\"A token that may be used to obtain a new access token.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime on the access token.\" /><output name=\"*\" desc=\"Other outputs that may be returned by the data source.\" /></api:info><api:check attr=\"_input.AccessType\"><api:set attr=\"OAuthParam:access_type\" value=\"[_input.AccessType | toLower()]\" /></api:check><api:check attr=\"_input.Scope\"><api:set attr=\"OAuthParam:scope\" value=\"[_input.Scope]\" /></api:check><api:check attr=\"_input.AccessToken\"><api:set attr=\"OAuthParam:access_token\" value=\"[_input.AccessToken]\" /></api:check><api:check attr=\"_input.Prompt\"><api:set attr=\"OAuthParam:prompt\" value=\"[_input.Prompt | toLower()]\" /></api:check><api:set attr=\"operation\" value=\"GetOAuthAccessToken\" /><api:call op=\"utiladoCloudOAuth\" out=\"toout\" ignoreprefix=\"ggl\"><api:push item=\"toout\" /></api:call></api:script>");
      // This follows the access-token script but has no AccessToken check. It also fixes
      // response_type to CODE and sets Operation to GetOAuthAuthorizationURL before calling
      // utiladoCloudOAuth.
      builtIns.e("GETOAUTHAUTHORIZATIONURL.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"GetOAuthAuthorizationURL\" desc=\"Obtains the OAuth authorization URL used for authentication with data sources using OAuth.\"><input name=\"Cert\" desc=\"Path for a personal certificate .pfx file. Only available for OAuth 1.0.\" /><input name=\"Cert_Password\" desc=\"Personal certificate password. Only available for OAuth 1.0.\" /><input name=\"Sign_Method\" values=\"HMAC-SHA1,PLAINTEXT\" default=\"HMAC-SHA1\" desc=\"The signature method used to calculate the signature for OAuth 1.0.\" /><input name=\"Scope\" desc=\"The scope of access to the APIs.  By default, access to all APIs used by this data provider will be specified.\" /><input name=\"CallbackURL\" desc=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"Prompt\" desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT_ACCOUNT. If set to SELECT_ACCOUNT, a given user will be prompted to select the account to which to connect. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\" /><input name=\"AccessType\" desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" /><input name=\"State\" desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Possible uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" /><input name=\"Other_Options\" desc=\"Other options to control the behavior of OAuth.\" /><output name=\"AuthToken\" desc=\"The authorization token, passed into the GetOAuthAccessToken stored procedure.\" /><output name=\"AuthKey\" desc=\"The authorization secret token, passed into the GetOAuthAccessToken stored procedure.\" /><output name=\"AuthSecret\" desc=\"A legacy name used for AuthKey, accepted for compatibility.\" /><output name=\"URL\" desc=\"The URL to complete user authentication.\" /><output name=\"PKCEVerifier\" desc=\"A random value used as input for GetOAuthAccessToken. Only provided when AuthScheme=OAuthPKCE.\" /></api:info><api:check attr=\"_input.AccessType\"><api:set attr=\"OAuthParam:access_type\" value=\"[_input.AccessType | toLower()]\" /></api:check><api:check attr=\"_input.Scope\"><api:set attr=\"OAuthParam:scope\" value=\"[_input.Scope]\" /></api:check><api:check attr=\"_input.Prompt\"><api:set attr=\"OAuthParam:prompt\" value=\"[_input.Prompt | toLower()]\" /></api:check><api:set attr=\"response_type\" value=\"CODE\" /><api:set attr=\"Operation\" value=\"GetOAuthAuthorizationURL\" /><api:call op=\"utiladoCloudOAuth\" out=\"toout\" ignoreprefix=\"ggl\"><api:push item=\"toout\" /></api:call></api:script>");
      // OAuthRefreshToken is the only input, and it is required. The script fixes grant_type to
      // REFRESH and authmode to WEB, then reuses the GetOAuthAccessToken operation of
      // utiladoCloudOAuth instead of naming an operation of its own.
      builtIns.e("REFRESHOAUTHACCESSTOKEN.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.evdefen.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\"><api:info title=\"RefreshOAuthAccessToken\" desc=\"Exchanges a refresh token for a new access token.\"><input name=\"OAuthRefreshToken\" required=\"true\" desc=\"The refresh token returned from the original authorization code exchange.\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from the data source. This can be used in subsequent calls to other operations for this particular service.\" /><output name=\"OAuthAccessTokenSecret\" desc=\"The new OAuthAccessTokenSecret returned from the service.\" /><output name=\"OAuthRefreshToken\" desc=\"The authentication token returned from the data source. This can be used in subsequent calls to other operations for this particular service.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime on the access token.\" /></api:info><api:set attr=\"grant_type\" value=\"REFRESH\" /><api:set attr=\"authmode\" value=\"WEB\" /><api:set attr=\"Operation\" value=\"GetOAuthAccessToken\" /><api:call op=\"utiladoCloudOAuth\" out=\"toout\" ignoreprefix=\"ggl\"><api:push item=\"toout\" /></api:call></api:script>");
      // The info block marks this script hidden with other:ishidden. It needs ProductKey and
      // FileLocation and pushes through op coreInstallLicense.
      builtIns.e("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      // CacheType limits the choice to All, Tables, Views, TableColumns, Procedures or
      // ProcedureParameters. Name, which is optional, selects one table or procedure for
      // coreClearMetadataCache.
      builtIns.e("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
      // This script uses the same coreInstallLicense op as SYS_ACTIVATELICENSE but requires Name,
      // Email and FileLocation instead of a ProductKey.
      builtIns.e("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
      // This script has only an info block with no call or push and is marked other:isinternal. It
      // declares a single string column, NextPageToken, of size 255, tagged other:extension
      // api_call.
      builtIns.e("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
    }

    /// <summary>
    /// Gets the procedure or function definition. 
    /// </summary>
    /// <param name="name">The name of the procedure.</param>
    /// <returns>The script that is the procedure definition, or null if not found.</returns>
    public string O(string name)
    {
      // The result stays null for a null or empty name and for a name with no entry in this
      // instance's map.
      string script = null;
      // The check comes before ToUpperInvariant, so a null name returns null and does not throw.
      if (!string.IsNullOrEmpty(name))
      {
        // Matching ignores the caller's casing: "Sys_Tables.rsd" and "SYS_TABLES.RSD" both become
        // the stored key "SYS_TABLES.RSD".
        var key = name.ToUpperInvariant();
        // S is called only after ContainsKey confirms the key, so missing names never reach S.
        if (scriptsByName.ContainsKey(key))
        {
          script = scriptsByName.S(key);
        }
      }
      // A non-null result is the stored XML script text for that name.
      return script;
    }

    /// <summary>
    /// Returns a list of all native tables.
    /// </summary>
    /// <returns>A List of native tables.</returns>
    public List<string[]> i()
    {
      // The instance's list reference is returned as it is, with no copy made here.
      return tableColumns;
    }

    /// <summary>
    /// Returns true if procedure name exists as a native procedure or function.
    /// </summary>
    /// <param name="name">The name of the procedure.</param>
    /// <returns>True if the procedure or function was defined.</returns>
    public bool c(string name)
    {
      // c relies on O for its answer, so it has the same rules: a null or empty name gives false,
      // and casing is ignored. For example, c("createschema.rsb") is true on an instance from G.
      bool exists = O(name) != null;
      return exists;
    }

    /// <summary>
    /// Returns the names of the scripts the native instance provides.
    /// </summary>
    /// <returns></returns>
    public string[] j()
    {
      // Names are gathered from the instance's own script map, so an instance from B for an
      // unknown key lists whatever its initializer-created map holds.
      JAN keys = scriptsByName.w();
      // The array is sized once from scriptsByName.o() before the walk begins, and index fills it
      // from slot 0 up.
      string[] names = new string[scriptsByName.o()];
      int index = 0;
      // The loop runs while keys.Tq() is true, and each pass writes one slot.
      while (keys.Tq())
      {
        // The cast assumes each value from keys.TA() is a string. Because index++ is
        // post-increment, the first name lands in slot 0.
        names[index++] = (string)keys.TA();
      }
      // Names come back in the order the walk yields them, which need not match the order they
      // were added in the static constructor.
      return names;
    }

    /// <summary>
    /// Returns a native instance for the native tables and procedures with the latest definitions.
    /// </summary>
    /// <returns></returns>
    public static gu G()
    {
      // "REST".ToUpper() gives "REST", which B upper-cases again. That is the key the static
      // constructor filled, so this instance holds the built-in scripts.
      gu instance = B("REST".ToUpper());
      return instance;
    }

    /// <summary>
    /// Returns true if key exists in the native procedures.
    /// </summary>
    /// <param name="name">name of the procedure</param>
    /// <returns>True if native library has defined name</returns>
    public static bool H(string name)
    {
      // ToUpper uses the current culture, and a null name throws NullReferenceException here. H
      // checks version keys, not script names: H("rest") is true, but H("SYS_TABLES.RSD") is
      // false.
      string key = name.ToUpper();
      // procedures is keyed by version name, and the static constructor fills it only for "REST".
      bool exists = procedures.ContainsKey(key);
      return exists;
    }

    /// <summary>
    /// Returns the native instance of stored procedures that correspond to the version.
    /// </summary>
    /// <param name="databaseVersion">The version of the product to initialize the native instance for.</param>
    /// <returns>The native instance of procedures and functions for stored procedures.</returns>
    public static gu B(string databaseVersion)
    {
      // As in H, a null argument throws here. "rest" becomes "REST".
      string key = databaseVersion.ToUpper();
      // A new instance is made on every call, so B never returns null and never hands back the
      // same object twice.
      gu instance = new gu();
      // For a key with no entry, such as "SOAP", the instance keeps its initializer-created map
      // and list. O then returns null for any name, unless that new map already holds something.
      if (procedures.ContainsKey(key))
      {
        // The instance takes the map that procedures.S gives for the key in place of its own.
        instance.scriptsByName = procedures.S(key);
        // tables is read with the same key, on the premise that RegisterTables gave tables an
        // entry for every key that procedures has.
        instance.tableColumns = tables.S(key);
      }

      // Whether the key was found or not, the caller gets a usable instance.
      return instance;
    }

    /// <summary>
    /// Registers table structures specific to REST.
    /// </summary>
    private static void RegisterTables()
    {
      // A gEA is created and used as the column list for "REST".
      List<string[]> definitions = new gEA<string[]>();
      // The list is handed to tables.e before any definitions are added to it.
      tables.e("REST".ToUpper(), definitions);
      // AddTableDefinitions has an empty body, so nothing is added to the list here.
      AddTableDefinitions(definitions);
    }

    /// <summary>
    /// Adds table structures specific to REST.
    /// </summary>
    /// <param name="definitions">Table definitions for this version of the product.</param>
    private static void AddTableDefinitions(List<string[]> definitions)
    {
    }
  }
}
