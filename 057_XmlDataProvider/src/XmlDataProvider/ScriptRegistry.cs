/*
 * Holds the built-in script texts for the XML provider and the base plumbing that runs a script
 * and reads its reply. A static table is filled once, the first time ScriptRegistry is touched. It
 * maps an upper-cased provider name to a second map from upper-cased script file names to XML
 * script text. ForProvider hands out a fresh registry bound to one provider's scripts, and
 * GetScript looks names up after upper-casing them. ScriptExecutorBase runs a method on a
 * ScriptContext between two subclass hooks, gathers response chunks in a buffer, and keeps the
 * first error so that reading the result throws it instead of returning data.
 */
#region Imports

using System;
using System.Xml.Schema;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.XPath;
using System.IO;

#endregion

namespace XmlDataProvider {
/// <summary>
/// Per-provider view over the static script table; instances are made only through ForProvider or
/// GetXmlRegistry because the constructor is private.
/// </summary>
internal class ScriptRegistry {
  /// <summary>
  /// Shared by every instance and written only by the static constructor: the outer key is the
  /// upper-cased provider name, the inner map goes from upper-cased script file names (with their
  /// .RSD or .RSB suffix) to the full script text.
  /// </summary>
  private static CountingMap<String,CountingMap<String,String>> providerScripts;
  /// <summary>
  /// Starts as an empty map, so a registry for a provider missing from the table answers null from
  /// GetScript, false from HasScript, and builds its name list from this empty map.
  /// </summary>
  private CountingMap<String,String> scripts = new CountingMap<String,String>();
  /// <summary>
  /// Private so that callers cannot create a registry whose scripts never came from the static
  /// table.
  /// </summary>
  private ScriptRegistry() {}
  /// <summary>
  /// Runs once, before the first use of any static or instance member, so ForProvider can rely on
  /// the table being filled.
  /// </summary>
  static ScriptRegistry() {
    providerScripts = new CountingMap<String,CountingMap<String,String>>();
    CountingMap<String,String> xmlScripts = new CountingMap<String,String>();
    // The inner map is placed under the provider key before its entries are added, and the later
    // entries still go into the same xmlScripts object that the outer map was handed here;
    // "XML".ToUpper() leaves the key as "XML", which is the key that GetXmlRegistry asks for.
    providerScripts.rD("XML".ToUpper(), xmlScripts);
    // Used only for the SYS_DATA script, whose text is assembled from two pieces.
    StringBuilder builder = null;






    // Every script key in this block is already upper case, which GetScript needs because it
    // upper-cases the requested name and never lowers a stored key.
    xmlScripts.rD("SYS_CONNECT.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"sys_connect\" desc=\"This is a system table that allows you to test a connection.\">  </api:info>  <api:call op=\"xmlproviderTestConnection\" out=\"toout\" /></api:script>");
    builder = new StringBuilder();
    // This string and the next Append together form one script; the split falls in the middle of a
    // word, so neither piece is a whole document and both must be appended in this order.
    builder.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"sys_data\" desc=\"This is a system table that provides data from an XML Document. Normally you do not use this table directly. It is used when you access data from XML services.\">    <input name=\"*\"         desc=\"Input varies depending on the table.\" />    <input name=\"TableName\" desc=\"The name of the table.\" />      </api:info>  <api:script method=\"GET\">    <api:set attr=\"method\" value=\"GET\" />    <api:call op=\"xmlproviderGet\">      <api:push />    </api:call>  </api:script>  <!-- To add support for INSERTS please see the Customizing Schemas -> INSERT Execution page within the help for further information and examples. -->  <api:script method=\"POST\">    <api:throw code=\"500\" desc=\"Inserts are currently only supported using custom scripts. To add support for INSERT, please see the Modeling XML Data -> Customizing Schemas -> INSERT Execution page within the product documentation for further information and examples.\" />  </api:script>  <!-- To add support for UPDATES please see the Customizing Schemas -> UPDATE Execution page within the help for further information and examples. -->  <api:script method=\"MERGE\">    <api:throw code=\"500\" desc=\"Updates are currently only supported using custom scripts. To add support for UPDATE, please see the Modeling XML Data -> Customizing Schemas -> UPDATE Execution page within the product documentation for further information and examples.\" />  </api:script>  <!-- To add support for DELETES please see the Customizing Schemas -> DELETE Execution page within the help for further information and examples. -->  <api:script method=\"DELETE\">    <api:throw code=\"500\" desc=\"Deletes are currently only supported using custom scripts. To add support for DELETE, please see the Modeling XML Data -> Customizing Schemas -> UPDATE Execution page wit");
    builder.Append("hin the product documentation for further information and examples.\" />  </api:script></api:script>");
    // Only the joined builder text is stored, so the SYS_DATA entry holds both pieces as one
    // string.
    xmlScripts.rD("SYS_DATA.RSD", builder.ToString());
    xmlScripts.rD("SYS_DISCONNECT.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"Sys_Disconnect\" desc=\"This is a system table that allows you to disconnect a connection.\">  </api:info>  <api:call op=\"xmlproviderDisconnect\" input=\"_input\">    <api:push />  </api:call></api:script>");
    // This script and the license, cache and extension-column scripts below use an rsb root prefix
    // rather than the api prefix of the others; they are stored as plain text like the rest, and
    // nothing in this class parses them.
    xmlScripts.rD("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />    <attr name=\"TableName\"                    desc=\"The name of the table.\" />    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />    <attr name=\"Type\"                         desc=\"The type of the column.\" />    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />  </rsb:info>  <rsb:push op=\"coreListIndexes\" /></rsb:script>");
    // Calls an operation and pushes each output item named column, so one row comes out per column
    // the operation returns.
    xmlScripts.rD("SYS_TABLECOLUMNS.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"sys_tablecolumns\" desc=\"This scripts lists the table columns.\">    <attr  name=\"ColumnName\"                       desc=\"The name of the column.\" />    <attr  name=\"IsKey\"          xs:type=\"boolean\" desc=\"Whether or not the column is a key.\" />    <attr  name=\"SystemDataType\"                   desc=\"The datatype of the column.\" />    <attr  name=\"IsReadOnly\"     xs:type=\"boolean\" desc=\"Whether or not the column is read-only.\" />    <attr  name=\"Description\"                      desc=\"The description of the column.\" />    <input name=\"TableName\"                        desc=\"The name of the table to describe.\" />  </api:info>  <api:call op=\"xmlproviderSysTableColumns\" out=\"column\">    <api:push item=\"column\" />  </api:call></api:script>");
    xmlScripts.rD("SYS_TABLES.RSD", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"sys_tables\" desc=\"This lists the available tables.\">    <attr name=\"Id\" />    <attr name=\"SchemaName\" />    <attr name=\"CatalogName\" />    <attr name=\"TableType#\" />    <attr name=\"TableName\"   desc=\"The name of the table.\" />  </api:info>  <api:call op=\"xmlproviderSysTables\" out=\"table\">    <api:push item=\"table\" />  </api:call></api:script>");
    xmlScripts.rD("CREATESCHEMA.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"CreateSchema\" desc=\"Creates a schema file for the collection.\">    <input  name=\"TableName\"    required=\"True\"                                   desc=\"The name of the table.\" />    <input  name=\"URI\"                                                            desc=\"The Uniform Resource Identifier (URI) of the XML resource.\" />    <input  name=\"XPath\"                                                          desc=\"The XPath of an element that repeats at the same height within the XML document (used to split the document into multiple rows).\" />    <input  name=\"WriteToFile\"                                                    desc=\"Whether to write to an output file or not. Defaults to true, must be set to false to write to FileStream or FileData.\" />    <input  name=\"FileName\"                                                       desc=\"The complete schema file name of the generated schema.\" />    <input  name=\"FileStream\"                                 streamoutput=\"true\" desc=\"Stream to write the schema to. Only used if WriteToFile=false.\" />    <input  name=\"Method\"                       default=\"GET\"                     desc=\"The HTTP method to use when retrieving data.\" />    <input  name=\"ContentType\"                                                    desc=\"The Content-Type header to send with PostData, if any is provided.\" />    <input  name=\"Data\"                                                           desc=\"The data to send in the HTTP request body.\" />    <output name=\"Result\"                                                         desc=\"Returns Success or Failure.\" />    <output name=\"FileData\"                                                       desc=\"The content of the schema encoded as base64. Only returned if WriteToFile=false and FileStream is not provided.\" />  </api:info>  <api:call op=\"xmlproviderCreateSchema\">    <api:push />  </api:call></api:script>");
    // The check elements copy AccessType, Scope and AccessToken into OAuthParam attributes only
    // when the caller supplied them, and then the operation name is set before the shared OAuth
    // call runs.
    xmlScripts.rD("GETOAUTHACCESSTOKEN.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"GetOAuthAccessToken\" desc=\"Obtains the OAuth access token to be used for authentication with data sources using OAuth.\">    <input  name=\"Other_Options\"                                                                    desc=\"Other options to control behavior of OAuth.\" />    <!-- v1 -->    <input  name=\"Cert\"                                                                             desc=\"Path for a personal certificate .pfx file. Only available for OAuth 1.0.\" />    <input  name=\"Cert_Password\"                                                                    desc=\"Personal certificate password. Only available for OAuth 1.0.\" />    <input  name=\"AuthToken\"                                                                        desc=\"The request token returned by GetOAuthAuthorizationUrl. Available only for OAuth 1.0.\" />    <input  name=\"AuthKey\"                                                                          desc=\"The request secret key returned by GetOAuthAuthorizationUrl. Available only for OAuth 1.0.\" />    <input  name=\"AuthSecret\"                                                                       desc=\"The legacy name for AuthKey, included for compatibility.\" />    <input  name=\"Sign_Method\"            values=\"HMAC-SHA1,PLAINTEXT\"          default=\"HMAC-SHA1\" desc=\"The signature method used to calculate the signature for OAuth 1.0.\" />    <!-- end v1 -->    <input  name=\"GrantType\"              values=\"CODE,PASSWORD,CLIENT,REFRESH\"                     desc=\"Authorization grant type. Only available for OAuth 2.0.\" />    <input  name=\"Post_Data\"                                                                        desc=\"The post data to submit, if any.\" />    <input  name=\"AuthMode\"               values=\"APP, WEB\"                     default=\"WEB\"       desc=\"The type of authentication mode to use.\" />    <input  name=\"Verifier\"                                                                         desc=\"The verifier code returned by the data source after permission for the app to connect has been granted.  WEB AuthMode only.\" />    <input  name=\"Scope\"                                                                            desc=\"The scope of access to the APIs.  By default, access to all APIs used by this data provider will be specified.\" />    <input  name=\"CallbackURL\"                                                                      desc=\"This field determines where the response is sent. \" />    <input  name=\"Prompt\"                                                                           desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\"/>    <input  name=\"AccessType\"                                                                       desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" />    <input  name=\"State\"                                                                            desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to Google authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />    <output name=\"OAuthAccessToken\"                                                                 desc=\"The authentication token returned from Google. This can be used in subsequent calls to other operations for this particular service.\" />    <output name=\"OAuthAccessTokenSecret\"                                                           desc=\"The OAuth access token secret.\" />    <output name=\"OAuthRefreshToken\"                                                                desc=\"A token that may be used to obtain a new access token.\" />    <output name=\"ExpiresIn\"                                                                        desc=\"The remaining lifetime on the access token.\" />    <output name=\"*\"                                                                                desc=\"Other outputs that may be returned by the data source.\" />  </api:info>  <api:check attr=\"_input.AccessType\">    <api:set attr=\"OAuthParam:access_type\" value=\"[_input.AccessType]\" />  </api:check>  <api:check attr=\"_input.Scope\">    <api:set attr=\"OAuthParam:scope\" value=\"[_input.Scope]\" />  </api:check>  <api:check attr=\"_input.AccessToken\">    <api:set attr=\"OAuthParam:access_token\" value=\"[_input.AccessToken]\" />  </api:check>  <api:set attr=\"operation\" value=\"GetOAuthAccessToken\" />  <api:call op=\"utiladoCloudOAuth\" out=\"toout\" ignoreprefix=\"ggl\">    <api:push item=\"toout\" />  </api:call></api:script>");
    xmlScripts.rD("GETOAUTHAUTHORIZATIONURL.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"GetOAuthAuthorizationURL\" desc=\"Obtains the OAuth authorization URL used for authentication with data sources using OAuth.\">    <!-- v1 -->    <input  name=\"Cert\"                                                            desc=\"Path for a personal certificate .pfx file. Only available for OAuth 1.0.\" />    <input  name=\"Cert_Password\"                                                   desc=\"Personal certificate password. Only available for OAuth 1.0.\" />    <input  name=\"Sign_Method\"    values=\"HMAC-SHA1,PLAINTEXT\" default=\"HMAC-SHA1\" desc=\"The signature method used to calculate the signature for OAuth 1.0.\" />    <!-- end v1 -->    <input  name=\"Scope\"                                                           desc=\"The scope of access to the APIs.  By default, access to all APIs used by this data provider will be specified.\" />    <input  name=\"CallbackURL\"                                                     desc=\"The URL the user will be redirected to after authorizing your application.\" />    <input  name=\"Prompt\"                                                          desc=\"This field indicates the prompt to present the user. It accepts one of the following values: NONE, CONSENT, SELECT ACCOUNT. The default is SELECT_ACCOUNT, so a given user will be prompted to select the account to connect to. If it is set to CONSENT, the user will see a consent page every time, even if they have previously given consent to the application for a given set of scopes. Lastly, if it is set to NONE, no authentication or consent screens will be displayed to the user.\"  default=\"SELECT_ACCOUNT\"/>    <input  name=\"AccessType\"                                                      desc=\"This field indicates if your application needs to access a Google API when the user is not present at the browser. This parameter defaults to ONLINE. If your application needs to refresh access tokens when the user is not present at the browser, then use OFFLINE. This will result in your application obtaining a refresh token the first time your application exchanges an authorization code for a user.\" />    <input  name=\"State\"                                                           desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to the Google authorization server and back. Possible uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\" />    <input  name=\"Other_Options\"                                                   desc=\"Other options to control the behavior of OAuth.\" />    <output name=\"AuthToken\"                                                       desc=\"The authorization token, passed into the GetOAuthAccessToken stored procedure.\" />    <output name=\"AuthKey\"                                                         desc=\"The authorization secret token, passed into the GetOAuthAccessToken stored procedure.\" />    <output name=\"AuthSecret\"                                                      desc=\"A legacy name used for AuthKey, accepted for compatibility.\" />    <output name=\"URL\"                                                             desc=\"The URL to complete user authentication.\" />  </api:info>  <api:check attr=\"_input.AccessType\">    <api:set attr=\"OAuthParam:access_type\" value=\"[_input.AccessType]\" />  </api:check>  <api:check attr=\"_input.Scope\">    <api:set attr=\"OAuthParam:scope\" value=\"[_input.Scope]\" />  </api:check>  <api:set attr=\"response_type\" value=\"CODE\" />  <api:set attr=\"Operation\" value=\"GetOAuthAuthorizationURL\" />  <api:call op=\"utiladoCloudOAuth\" out=\"toout\" ignoreprefix=\"ggl\">    <api:push item=\"toout\" />  </api:call></api:script>");
    // Fixes the grant type to REFRESH and the mode to WEB inside the script, so a caller supplies
    // only the refresh token.
    xmlScripts.rD("REFRESHOAUTHACCESSTOKEN.RSB", "<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.cdata.com/ns/rsbscript/2\" xmlns:other=\"http://apiscript.com/other?v1\">  <api:info title=\"RefreshOAuthAccessToken\" desc=\"Exchanges a refresh token for a new access token.\">    <input  name=\"OAuthRefreshToken\"      required=\"true\" desc=\"The refresh token returned from the original authorization code exchange.\" />    <output name=\"OAuthAccessToken\"                       desc=\"The authentication token returned from the data source. This can be used in subsequent calls to other operations for this particular service.\" />    <output name=\"OAuthAccessTokenSecret\"                 desc=\"The new OAuthAccessTokenSecret returned from the service.\" />    <output name=\"OAuthRefreshToken\"                      desc=\"The authentication token returned from the data source. This can be used in subsequent calls to other operations for this particular service.\" />    <output name=\"ExpiresIn\"                              desc=\"The remaining lifetime on the access token.\" />  </api:info>  <api:set attr=\"grant_type\" value=\"REFRESH\" />  <api:set attr=\"authmode\" value=\"WEB\" />  <api:set attr=\"Operation\" value=\"GetOAuthAccessToken\" />  <api:call op=\"utiladoCloudOAuth\" out=\"toout\" ignoreprefix=\"ggl\">    <api:push item=\"toout\" />  </api:call></api:script>");
    // Marked hidden in its info element; it shares its pushed operation with the trial-license
    // script below and differs only in the inputs it declares.
    xmlScripts.rD("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
    xmlScripts.rD("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </rsb:info>  <rsb:push op=\"coreClearMetadataCache\"/></rsb:script>");
    xmlScripts.rD("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
    xmlScripts.rD("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </rsb:info></rsb:script>");
  }
  /// <summary>
  /// Returns null both for a null or empty name and for a name that has no entry; callers cannot
  /// tell those two cases apart from the result.
  /// </summary>
  public  String GetScript(String name) {
    String script = null;
    if (!String.IsNullOrEmpty(name)) {
      // Invariant upper-casing lets "sys_tables.rsd" and "SYS_TABLES.RSD" reach the same entry,
      // because every stored key is upper case.
      String key = name.ToUpperInvariant();
      // The value is read only after ContainsKey confirms the key, so a missing name leaves script
      // as null.
      if (scripts.ContainsKey(key)) {
        script = scripts.T(key);
      }
    }
    return script;
  }
  /// <summary>
  /// True exactly when GetScript would return a non-null text, so it follows the same null, empty
  /// and case rules.
  /// </summary>
  public  bool HasScript(String name) {
    return (GetScript(name) != null);
  }

  /// <summary>
  /// Returns the stored keys, which are the upper-cased file names, not the names the caller first
  /// passed in.
  /// </summary>
  public  String[] ScriptNames() {
    KeyEnumerator keys = scripts.B();
    // The array is sized from the map before the walk starts, and the loop below fills it slot by
    // slot from index zero.
    String[] names = new String[scripts.M()];
    int index = 0;
    // The loop body is empty: the condition call and the step expression do all the work, storing
    // each key, cast to String, at the current index and then moving the index up by one.
    for (
      ; keys.Zp(); names[index++] = (String)keys.ZQ()) {}
    return names;
  }
  /// <summary>
  /// Shortcut for the one provider the static constructor fills; each call returns a new registry
  /// object.
  /// </summary>
  public static ScriptRegistry GetXmlRegistry() {
    return ForProvider("XML");
  }
  /// <summary>
  /// A null provider throws at ToUpper before any lookup; an unknown name yields a registry whose
  /// scripts map is empty rather than null.
  /// </summary>
  public static ScriptRegistry ForProvider(String provider) {
    // Upper-cased so that "xml" and "Xml" find the same outer key as "XML".
    String key = provider.ToUpper();
    ScriptRegistry registry = new ScriptRegistry();
    if (providerScripts.ContainsKey(key)) {
      // Swaps the empty default map for the provider's map held in the static table; the instance
      // map made by the field initializer is dropped.
      registry.scripts  = providerScripts.T(key);
    }
    return registry;
  }
}

/// <summary>
/// Adds only constructors; all behaviour comes from CommandBase.
/// </summary>
internal class XmlCommand : CommandBase {
  /// <summary>
  /// The parameterless form passes null options to the base, so CommandBase has to cope with a
  /// missing ConnectionOptions.
  /// </summary>
  public XmlCommand() : this(null) {}
  public XmlCommand(ConnectionOptions options) : base(options) {
  }
}

/// <summary>
/// Adds only constructors; all behaviour comes from QueryBase.
/// </summary>
internal class XmlQuery : QueryBase {
  /// <summary>
  /// Passes null QueryOptions to the base when none are given.
  /// </summary>
  public XmlQuery() : this(null) {}
  public XmlQuery(QueryOptions options) : base(options) {
  }
}

/// <summary>
/// Adds constructors and one entry point over StatementBase.
/// </summary>
internal class XmlStatement : StatementBase {
  /// <summary>
  /// Passes null StatementOptions to the base when none are given.
  /// </summary>
  public XmlStatement() : this(null) {}
  public XmlStatement(StatementOptions options) : base(options) {
  }
  /// <summary>
  /// Makes two inherited calls in a fixed order, handing the statement text only to the first;
  /// nothing is returned, so any result or error has to come through the base class.
  /// </summary>
  public void ExecuteStatement(String statement) {
    P(statement);
    w();
  }
}

/// <summary>
/// Subclasses fill in the two hooks; the base runs a method on a context between them, collects
/// response data in buffer, and surfaces the first recorded error when the result is read.
/// </summary>
internal abstract class ScriptExecutorBase {
  /// <summary>
  /// Holds the first error seen, whether from SetError or from the buffer during AppendChunk; later
  /// errors never replace it and this class never clears it, so once set, every later read from the
  /// same executor throws it.
  /// </summary>
  protected internal ProviderException pendingError;

  /// <summary>
  /// Collects the response bytes as AppendChunk passes them in; the read methods take their result
  /// from it.
  /// </summary>
  protected internal ResponseBuffer buffer = new ResponseBuffer();

  /// <summary>
  /// Called before the context runs the method, so a subclass can prepare the context or its own
  /// state.
  /// </summary>
  protected internal abstract void BeforeExecute(ScriptContext context);

  /// <summary>
  /// Called after the context has run and before the buffer is read, so a subclass can finish
  /// processing before the result is taken.
  /// </summary>
  protected internal abstract void AfterExecute(ScriptContext context);

  public ScriptExecutorBase() : base() {
  }
  /// <summary>
  /// Same as ExecuteAndRead with no charset, so the buffer is read by the branch that takes no
  /// charset.
  /// </summary>
  public String ExecuteText(ScriptContext context,String method) {
    String result = ExecuteAndRead(context, method, null);
    return result;
  }
  /// <summary>
  /// The order is fixed: BeforeExecute, then the context runs the method, then AfterExecute, and
  /// only then is the result read, so any error recorded while running is thrown by ReadResult
  /// rather than returned as text.
  /// </summary>
  public String ExecuteAndRead(ScriptContext context,String method,String charset) {
    BeforeExecute(context);
    context.L(method);
    AfterExecute(context);
    // If BeforeExecute, the context call or AfterExecute throws, the exception leaves this method
    // and ReadResult is not reached.
    String result = ReadResult(charset);
    return result;
  }
  /// <summary>
  /// Runs the same three steps as ExecuteAndRead but returns the buffer as bytes, with no charset
  /// step.
  /// </summary>
  public byte[] ExecuteBytes(ScriptContext context,String method) {
    BeforeExecute(context);
    context.L(method);
    AfterExecute(context);
    byte[] result = ReadBytes();
    return result;
  }
  /// <summary>
  /// Runs the method "POST" and reads the result with no charset.
  /// </summary>
  public String ExecutePost(ScriptContext context) {
    String result = ExecuteAndRead(context,"POST",null);
    return result;
  }
  /// <summary>
  /// Runs the method "GET" and reads the result with no charset.
  /// </summary>
  public String ExecuteGet(ScriptContext context) {
    String result = ExecuteAndRead(context,"GET",null);
    return result;
  }
  /// <summary>
  /// Reads whatever the buffer already holds without running anything, and still throws any pending
  /// error first.
  /// </summary>
  public String ReadResponse() {
    String result = ReadResult(null);
    return result;
  }
  /// <summary>
  /// The pending error is checked first, so a failed run never returns partial text.
  /// </summary>
  public String ReadResult(String charset) {
    String result;
    if (pendingError  != null) {
      throw pendingError ;
    } else if (StringHelper.LJ(charset)) {
      result = buffer.d();
    } else {
      // The charset is handed to the buffer before the read, so the read that follows depends on
      // this call having come first.
      buffer.y(charset);
      result = buffer.F();
    }
    return result;
  }
  /// <summary>
  /// Mirrors ReadResult: it throws the pending error if one is set and otherwise returns the
  /// buffer's bytes.
  /// </summary>
  public byte[] ReadBytes() {
    byte[] result;
    if (pendingError  != null) {
      throw pendingError ;
    } else {
      result = buffer.w();
    }
    return result;
  }
  /// <summary>
  /// Accepts a status and discards it; it changes no field.
  /// </summary>
  public void ReportStatus(int code,String message) {

  }
  /// <summary>
  /// This and the other Report methods below have empty bodies, so calling them has no effect on
  /// the buffer or on the pending error.
  /// </summary>
  public void ReportProgress(String name,int value,String message) {}
  /// <summary>
  /// Only a non-zero code records an error, and only when none is pending, so the first failure
  /// wins; the code becomes the error's first argument as text, for example 404 becomes "404".
  /// </summary>
  public void SetError(int code,String message) {
    if (code != 0 && pendingError  == null) pendingError  = new ProviderException(""+code,message);
  }
  /// <summary>
  /// Discards the code.
  /// </summary>
  public void ReportCode(int code) {}
  /// <summary>
  /// Discards the code and message; unlike SetError it never records an error.
  /// </summary>
  public void ReportMessage(int code,String message) {}
  /// <summary>
  /// Discards the warning.
  /// </summary>
  public void ReportWarning(String name,String message) {}
  /// <summary>
  /// Discards the detail.
  /// </summary>
  public void ReportDetail(int code,String name,String value) {
  }
  /// <summary>
  /// Discards the flags.
  /// </summary>
  public void ReportFlags(String name,bool[] flags) {}
  /// <summary>
  /// Discards the schema details.
  /// </summary>
  public void ReportSchema(String name,String type,String format,String size,String description,bool required) {}
  /// <summary>
  /// Discards the blob; its bytes do not reach buffer, which is filled only through AppendChunk.
  /// </summary>
  public void ReportBlob(byte[] data,String name,String type,String encoding,bool[] flags) {}
  /// <summary>
  /// Discards the name.
  /// </summary>
  public void ReportName(String name) {
  }
  /// <summary>
  /// Discards the count.
  /// </summary>
  public void ReportCount(int count) {}
  /// <summary>
  /// Discards the item.
  /// </summary>
  public void ReportItem(String name,int index,String value) {}
  /// <summary>
  /// Virtual so a subclass can handle chunks another way; this version keeps only chunks of kind 1
  /// and stops adding data once an error is pending.
  /// </summary>
  public virtual void AppendChunk(int kind,byte[] data,int offset,int length) {
    if (kind == 1 && pendingError  == null) {
      // A ProviderException from the buffer is stored instead of thrown, so the producer keeps
      // calling in, later chunks are skipped by the check above, and the error surfaces when
      // ReadResult or ReadBytes runs; other exception types still propagate from here.
      try {
        buffer.K(data,offset,length);
      } catch(ProviderException error) {
        pendingError  = error;
      }
    }
  }
}
}
