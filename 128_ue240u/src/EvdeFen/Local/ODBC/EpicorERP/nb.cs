/*
 * Keeps a static registry, filled once by the static constructor, that maps an upper-cased source
 * name to a set of script texts and a list of table rows, and hands out Nb instances that read one
 * entry of that registry. S builds a new Nb and, only when the name is registered, points its
 * descriptions and tables at that name's entries; otherwise the instance keeps its own empty
 * collections. P is S called with the single name registered here. U, y and t then read the
 * descriptions, and K returns the table rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using EvdeFen.Local.ODBC.EpicorERP;

namespace EvdeFen.Local.ODBC.EpicorERP {
internal class Nb {

  // Define description map
  static Nqp<string, Nqp<string, string>> descriptionMaps = new Nqp<string, Nqp<string, string>>();

  // Define table factories
  static Nqp<string, List<string[]>> tableFactories = new Nqp<string, List<string[]>>();

  /// <summary>
  /// Per-instance defaults. They stay empty unless S finds the requested name and replaces them, so
  /// a Nb for an unknown name answers null, false, an empty array or an empty list rather than
  /// throwing.
  /// </summary>
  Nqp<string, string> descriptions = new Nqp<string, string>();
  List<string[]> tables = new Cvb<string[]>();

  /// <summary>
  /// Private so that instances come only from S or P, which decide whether the registry entries
  /// replace the empty defaults.
  /// </summary>
  private Nb() { }

  /// <summary>
  /// Runs once before the first use of Nb, so S, P and i always see both registries filled. The
  /// table registry is built first, then the script map is registered under the upper-cased name
  /// and filled with one entry per script file name.
  /// </summary>
  static Nb() {
    InitTableFactories();
    Nqp<string, string> scripts = new Nqp<string, string>();
    // The key comes from the culture-sensitive ToUpper, the same call S and i apply to their
    // argument, so registration and lookup agree under the current culture.
    descriptionMaps.n("EpicorERP".ToUpper(), scripts);
    // Script keys are upper-case file names ending in .RSD or .RSB. U upper-cases its argument
    // with the invariant culture, so a request such as "sys_tables.rsd" reaches the
    // "SYS_TABLES.RSD" entry.
    scripts.n("SERVICES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Services\" description=\"Query the available Epicor services.\"><attr name=\"Name\" xs:type=\"string\" readonly=\"true\" required=\"false\" desc=\"The name of the service.\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"epicorerpadoExecuteSearch\" output=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script></rsb:script>");
    scripts.n("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\"></rsb:info><rsb:call op=\"epicorerpadoTestConnection\" /></rsb:script>");
    // This script declares the Table, Filter and related inputs, then binds GET, MERGE, POST and
    // DELETE each to its own search, update, insert or delete operation, all driven by the same
    // _input item.
    scripts.n("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified Epicor service. Normally you do not use this table directly. It is used when you access data.\"><attr name=\"Id\" desc=\"Name of the item being passed in.\" key=\"true\" /><input name=\"*\" desc=\"Input varies depending on the table.\" /><input name=\"Table\" desc=\"The name of the table.\" required=\"true\" /><input name=\"Filter\" desc=\"An optional custom filter that can be used instead of the one generated from the query.\" /><input name=\"QueryOptions\" /><input name=\"InlineColumns\" desc=\"In-line columns to return. In-line columns are entities associated with the row.\" /><input name=\"InlineData\" desc=\"The content of the in-line data. If this parameter is set, the product will parse this data instead of getting data from the source.\" /><input name=\"DirectUrl\" desc=\"A direct URL to get data from. Overrides all other inputs other than InlineData and gets data from this URL.\" /></rsb:info><rsb:script method=\"GET\"><rsb:call op=\"epicorerpadoExecuteSearch\" in=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"MERGE\"><rsb:call op=\"epicorerpadoExecuteUpdate\" input=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"POST\"><rsb:call op=\"epicorerpadoExecuteInsert\" input=\"_input\"><rsb:push /></rsb:call></rsb:script><rsb:script method=\"DELETE\"><rsb:call op=\"epicorerpadoExecuteDelete\" input=\"_input\"><rsb:push /></rsb:call></rsb:script></rsb:script>");
    scripts.n("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\"><attr name=\"IndexName\" desc=\"The name of the index.\" /><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"CatalogName\" desc=\"The name of the catalog.\" /><attr name=\"SchemaName\" desc=\"The name of the schema.\" /><attr name=\"TableName\" desc=\"The name of the table.\" /><attr name=\"IsUnique\" xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\" /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\" /><attr name=\"Type\" desc=\"The type of the column.\" /><attr name=\"SortOrder\" desc=\"The order used in the collation of the index.\" /><input name=\"TableName\" desc=\"The name of the table to list indexes for.\" /></rsb:info><rsb:push op=\"coreListIndexes\" /></rsb:script>");
    scripts.n("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tablecolumns\" description=\"This script lists the table columns.\"><attr name=\"ColumnName\" desc=\"The name of the column.\" /><attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The data type of the column.\" /><attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" /><attr name=\"Description\" desc=\"The description of the column.\" /><input name=\"TableName\" desc=\"The name of the table to describe.\" /></rsb:info><rsb:call op=\"epicorerpadoListColumns\"><rsb:push /></rsb:call></rsb:script>");
    scripts.n("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_tables\" description=\"This lists the available tables.\"><attr name=\"Id\" /><attr name=\"SchemaName\" /><attr name=\"CatalogName\" /><attr name=\"TableType#\" /><attr name=\"TableName\" desc=\"The name of the table.\" /></rsb:info><rsb:call op=\"epicorerpadoListTables\"><rsb:push /></rsb:call><rsb:call op=\"epicorerpadoListViews\"><rsb:push /></rsb:call></rsb:script>");
    // The three OAuth scripts set IsOAuthOp and operationName before making their call. The
    // refresh script at 81 also sets the grant type to REFRESH and the auth mode to WEB.
    scripts.n("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the OAuth access token from the Azure AD Authentication Provider. \"><input name=\"AuthMode\" desc=\"The type of authentication mode to use. The allowed values are APP, WEB. \" /><input name=\"Verifier\" desc=\"The verifier token returned by the Azure AD Authentication Provider after using the URL obtained with GetOAuthAuthorizationURL. Required for only the Web AuthMode.\" /><input name=\"CallbackUrl\" desc=\"The URL the user will be redirected to after authorizing your application.\" /><input name=\"State\" desc=\"Any value that you wish to be sent with the callback.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" /><output name=\"OAuthAccessToken\" desc=\"The authentication token returned from the Azure AD Authentication Provider.\" /><output name=\"OAuthRefreshToken\" desc=\"A token that may be used to obtain a new access token.\" /><output name=\"ExpiresIn\" desc=\"The remaining lifetime for the access token in seconds.\" /></rsb:info><rsb:set attr=\"IsOAuthOp\" value=\"true\" /><rsb:set attr=\"operationName\" value=\"GetOAuthAccessToken\" /><rsb:call op=\"epicorerpadoGetOAuthAccessToken\" out=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script>");
    scripts.n("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"GetOAuthAuthorizationURL\" desc=\"Gets the Azure AD authorization URL. Access the URL returned in the output in a Web browser. This requests the access token that can be used as part of the connection string to the Azure AD Authentication Provider.\"><input name=\"CallbackUrl\" desc=\"The URL that Azure AD Authentication Provider will return to after the user has authorized your app.\" required=\"true\" /><input name=\"State\" desc=\"Any value that you wish to be sent with the callback.\" /><input name=\"Prompt\" description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" /><output name=\"URL\" desc=\"The URL to be entered into a Web browser to obtain the verifier token and authorize the data provider with.\" /></rsb:info><rsb:set attr=\"IsOAuthOp\" value=\"true\" /><rsb:set attr=\"operationName\" value=\"GetOAuthAuthorizationURL\" /><rsb:call op=\"epicorerpadoGetOAuthAuthorizationURL\" out=\"out\"><rsb:push item=\"out\" /></rsb:call></rsb:script>");
    scripts.n("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with the Azure AD Authentication Provider.\"><input name=\"OAuthRefreshToken\" desc=\"The refresh token returned with the previous access token.\" required=\"true\" /><output name=\"OAuthAccessToken\" desc='The authentication token returned from the Azure AD Authentication Provider.' /><output name=\"OAuthRefreshToken\" desc=\"The refresh token that may be used to obtain a new access token.\" /><output name=\"ExpiresIn\" desc='The remaining lifetime on the access token.' /></rsb:info><rsb:set attr=\"IsOAuthOp\" value=\"true\" /><rsb:set attr=\"operationName\" value=\"RefreshOAuthAccessToken\" /><rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" /><rsb:set attr=\"authMode\" value=\"WEB\" /><rsb:call op=\"epicorerpadoRefreshOAuthAccessToken\"><rsb:push /></rsb:call></rsb:script>");
    scripts.n("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"ProductKey\" required=\"true\" desc=\"The product key to be activated.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
    scripts.n("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\"><input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" /><input name=\"Name\" desc=\"The table or procedure name.\" /></rsb:info><rsb:push op=\"coreClearMetadataCache\" /></rsb:script>");
    scripts.n("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\"><input name=\"Name\" required=\"true\" desc=\"The user name.\" /><input name=\"Email\" required=\"true\" desc=\"The user email address.\" /><input name=\"FileLocation\" required=\"true\" desc=\"The location to store the license file.\" /></rsb:info><rsb:push op=\"coreInstallLicense\" /></rsb:script>");
    // Declares only one extension column, NextPageToken, and has no method body, so it supplies
    // metadata and no data operation.
    scripts.n("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\"><rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\"><attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" /></rsb:info></rsb:script>");
  }

  /// <summary>
  /// Returns null for a null or empty name, and for any name whose upper-cased form fails the
  /// ContainsKey check. Only a present key leads to the descriptions.n call, so a name like
  /// "Sys_Tables.rsd" yields the text stored under "SYS_TABLES.RSD".
  /// </summary>
  public string U(string name) {
    string result = null;
    if (!String.IsNullOrEmpty(name)) {
      string key = name.ToUpperInvariant();
      if (descriptions.ContainsKey(key)) {
      result = descriptions.n(key);
      }
    }
    return result;
  }

  /// <summary>
  /// Returns the instance's own list object, not a copy, so changes a caller makes to it show up in
  /// later calls on this instance.
  /// </summary>
  public List<string[]> K() {
    List<string[]> result = tables;
    return result;
  }

  /// <summary>
  /// True exactly when U finds text for the name, so null, empty and unknown names all give false.
  /// </summary>
  public bool y(string name) {
    bool exists = (U(name) != null);
    return exists;
  }

  /// <summary>
  /// Sizes the array from descriptions.y() and then fills it in the order the enumerator yields
  /// items, casting each one to string. For an unknown source name the array is empty.
  /// </summary>
  public string[] t() {
    IeI enumerator = descriptions.g();
    string[] names = new string[descriptions.y()];
    int index = 0;
    while (enumerator.kx()) {
      names[index++] = (string)enumerator.kQ();
    }
    string[] result = names;
    return result;
  }

  /// <summary>
  /// Same result as S with the one name this class registers.
  /// </summary>
  public static Nb P() {
    Nb model = S("EpicorERP");
    return model;
  }

  /// <summary>
  /// Unlike U, this upper-cases with the current culture, matching how the registry keys were
  /// built, and a null name throws NullReferenceException at the ToUpper call.
  /// </summary>
  public static bool i(string name) {
    string key = name.ToUpper();
    bool found = descriptionMaps.ContainsKey(key);
    return found;
  }

  /// <summary>
  /// Always returns a new instance, even for an unknown name. A null name throws at ToUpper. Both
  /// fields are replaced only when descriptionMaps reports the key, so a known name gets its
  /// scripts and its table rows together.
  /// </summary>
  public static Nb S(string name) {
    string key = name.ToUpper();
    Nb model = new Nb();
    if (descriptionMaps.ContainsKey(key)) {
      model.descriptions = descriptionMaps.n(key);
      model.tables = tableFactories.n(key);
    }
    return model;
  }

  /// <summary>
  /// Registers the list before adding rows to it, under the same culture-sensitive upper-cased key
  /// used for the script map, so S finds both entries with one key.
  /// </summary>
  static void InitTableFactories() {
    List<string[]> tableList = new Cvb<string[]>();
    tableFactories.n("EpicorERP".ToUpper(), tableList);
    AddTables(tableList);
  }

  static void AddTables(List<string[]> tableList) {
    // Each row is a flat string array: a kind tag first, then alternating attribute names and
    // values. Here that is VIEW followed by the title and description pairs, five elements in all.
    tableList.Add(new string[] { "VIEW", "title", "Services", "description", "Query the available Epicor services." });
  }
}
}
