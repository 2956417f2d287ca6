/*
 * Holds a fixed, built-in set of XML script texts for one provider and hands them out by name. The
 * static constructor builds an outer table keyed by upper-case provider name, with a single entry
 * whose inner table pairs upper-case script names ending in .RSD or .RSB with script text. Callers
 * get an instance only through GetDefault or GetForName, which create a fresh registry and attach
 * that provider's inner table when the provider key is known. GetScript, HasScript and
 * GetScriptNames then read only that attached table, and lookups ignore case because stored and
 * requested names are both upper case.
 */
using System;
using System.Collections.Generic;
namespace CosmosDb.Metadata {
  internal class ScriptRegistry {
    /// <summary>
    /// Shared by every instance and built once by the static constructor; the keys are upper-case
    /// provider names and the values are script-name-to-text tables.
    /// </summary>
    private static Dictionary<string, Dictionary<string, string>> scriptsByProvider;
    /// <summary>
    /// Starts as an empty table so a registry for an unknown provider still answers lookups, with
    /// GetScript returning null for any name.
    /// </summary>
    private Dictionary<string, string> scripts = new Dictionary<string, string>();
    /// <summary>
    /// Private, so instances come only from GetForName or GetDefault, which decide which table the
    /// instance reads.
    /// </summary>
    private ScriptRegistry() {
    }
    /// <summary>
    /// Runs once before first use of the type, so the provider table exists before GetForName or
    /// GetDefault can read it.
    /// </summary>
    static ScriptRegistry() {
      scriptsByProvider = new Dictionary<string, Dictionary<string, string>> ();
      // Inner table for the single provider; script names given to it are already upper case,
      // matching the upper-casing that GetScript applies to requested names.
      Dictionary<string, string> providerScripts = new Dictionary<string, string>();
      // "CosmosDB".ToUpper() yields "COSMOSDB", the same key GetForName derives when GetDefault
      // passes "CosmosDB", so the default registry finds this table.
      scriptsByProvider.s("CosmosDB".ToUpper(), providerScripts);
      // Each entry pairs an upper-case name with a complete XML script; most scripts declare their
      // inputs and outputs in an info block and then name the op they push or call.
      providerScripts.s("SYS_CALL.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_call\"  description=\"This is a system table which allows you call a stored procedure. Normally you do not use this table directly.\">  <input  name=*              description=\"The query we want to execute.\"/>  <output name=*              desc='The query result.'/>  </rsb:info>  <rsb:push op=\"cosmosdbadoCosmosDbExecuteSP\"/></rsb:script>  ");
      providerScripts.s("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that you can use to test a connection.\">  </rsb:info>    <rsb:call op=\"cosmosdbadoTestConnection\" /></rsb:script>");
      // Chooses its op by request method: GET pushes the select op, while POST, MERGE and DELETE
      // all push the same create-update-delete op, each passing the _input item.
      providerScripts.s("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_data\" description=\"This is a system table that provides data from the specified CosmosDB. Normally you do not use this table directly.\">    <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=\"Table\" desc=\"The name of the table.\" />  </rsb:info>    <rsb:script method=\"GET\">    <rsb:push op=\"cosmosdbadoMultiThreadSelect\" input=\"_input\"/>  </rsb:script>  <rsb:script method=\"POST\">    <rsb:push op=\"cosmosdbadoMultiThreadCUD\" input=\"_input\"/>  </rsb:script>  <rsb:script method=\"MERGE\">    <rsb:push op=\"cosmosdbadoMultiThreadCUD\" input=\"_input\"/>  </rsb:script>    <rsb:script method=\"DELETE\">    <rsb:push op=\"cosmosdbadoMultiThreadCUD\" input=\"_input\"/>  </rsb:script>  </rsb:script>");
      providerScripts.s("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />    <attr name=\"TableName\"                    desc=\"The name of the table.\" />    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />    <attr name=\"Type\"                         desc=\"The type of the column.\" />    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />  </rsb:info>  <rsb:push op=\"coreListIndexes\" /></rsb:script>");
      providerScripts.s("SYS_SCHEMAS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_schemas\" description=\"This lists the available schemas.\">    <attr name=\"Rid\" />  </rsb:info>    <rsb:script method=\"GET\">    <rsb:push op=\"cosmosdbadoSysSchemas\"/>  </rsb:script></rsb:script>");
      providerScripts.s("SYS_SPPARAMS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_spparams\" description=\"This is a system table that lists the metadata of the procedure parameters.\">    <input name=\"procedureName\" description=\"The name of the procedure to describe.\"/>  </rsb:info>  <rsb:push op=\"cosmosdbadoSysSpParams\"/></rsb:script>");
      providerScripts.s("SYS_SPS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_procedures\" description=\"This lists the available procedures.\">    <input name=\"procedureName\" description=\"The name of procedures\"/>    <output name=* desc='The parameter of procedures.'/>  </rsb:info>    <rsb:push op=\"cosmosdbadoSysSps\"/></rsb:script>");
      providerScripts.s("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">    <attr  name=\"ColumnName\"         desc=\"The name of the column.\" />    <attr  name=\"IsKey\"              desc=\"Whether or not the column is a key.\"  />    <attr  name=\"SystemDataType\"     desc=\"The data type of the column.\" />    <attr  name=\"IsReadOnly\"         desc=\"Whether or not the column is read-only.\" />    <attr  name=\"Description\"        desc=\"The description of the column.\" />    <input name=\"TableName\"          desc=\"The table name for which to list columns.\" />    <input name=\"CatalogName\"        desc=\"The catalog name for which to list columns.\" />    <input name=\"SchemaName\"         desc=\"The schema name for which to list columns.\" />  </rsb:info>    <rsb:script method=\"GET\">    <rsb:push op=\"cosmosdbadoSysTableColumns\"/>  </rsb:script></rsb:script>");
      providerScripts.s("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"This lists the available tables.\">  <attr  name=\"Id\" />  <attr  name=\"SchemaName\" />  <attr  name=\"CatalogName\" />  <attr  name=\"Type\" />  <attr  name=\"TableType#\" />  <attr  name=\"TableName\"      desc=\"The name of the table.\" />  <input name=\"CatalogName\"    desc=\"The catalog name for which to list tables.\" />  <input name=\"SchemaName\"     desc=\"The schema name for which to list tables.\" />  </rsb:info>    <rsb:script method=\"GET\">    <rsb:push op=\"cosmosdbadoSysTables\"/>  </rsb:script></rsb:script>");
      // Sets OperationName and constraintType before calling the shared execute op, then pushes
      // the item returned in toout as the script's output.
      providerScripts.s("ADDDOCUMENT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"AddDocument\" description=\"Insert entire JSON string to CosmosDB.\">\t    \t<input  name=\"Database\"        required=\"true\"  desc=\"Name of the database.\"  />\t<input  name=\"Table\"           required=\"true\"  desc=\"Name of the table.\"  />    <input  name=\"PartitionKey\"    required=\"true\"  desc=\"Partition key value of the table.\" />     <input  name=\"Document\"    \t   required=\"true\"  desc=\"The JSON string to be inserted.\" /> \t\t<output name=\"Success\"      desc=\"Returns true if the operation is successful.\" />   </rsb:info>   <rsb:set attr=\"OperationName\"    value=\"AddDocument\" />   <rsb:set attr=\"constraintType\"   value=\"insert\"/>   <rsb:call op=\"cosmosdbadoExecuteOperation\" out=\"toout\">    <rsb:push item=\"toout\" />  </rsb:call>    </rsb:script>");
      providerScripts.s("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"CreateSchema\"    desc=\"Creates a schema file for the collection.\">    <input  name=\"SchemaName\"       desc=\"The schema of the collection.\"          required=\"True\"                                                  />    <input  name=\"TableName\"        desc=\"The name of the collection.\"            required=\"True\"                                                  />    <input  name=\"FileName\"         desc=\"The full file path and name of the schema to generate. If not set, the FileData output is used instead.\" />    <input   name=\"FileStream\"   desc=\"An instance of an output stream where file data is written to. Only used if FileName is not set.\"                           xs:streamoutput=\"true\"   />     <output name=\"Result\"           desc=\"Returns Success or Failure.\"                                                                             />    <output name=\"FileData\"         desc=\"The generated schema encoded in Base64. Only returned if FileName is not set.\"                           />  </rsb:info>    <rsb:call op=\"cosmosdbadoCosmosDbCreateSchema\" out=\"toout\">    <rsb:push item=\"toout\"/>  </rsb:call></rsb:script>");
      // Follows the same set-then-call pattern as AddDocument, with operationName selecting the
      // token step and the out item pushed as output.
      providerScripts.s("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">   <rsb:info title=\"GetOAuthAccessToken\" description=\"Gets the OAuth access token from CosmosDB. \">     <input   name=\"AuthMode\"            description=\"The type of authentication you are attempting. Use App for a Windows application, or Web for Web-based applications.\"                                                                                  default=\"APP\"                                                     />     <input   name=\"Verifier\"            description=\"A verifier returned by the service that must be input to return the access token. Needed only when using the Web auth mode. Obtained by navigating to the URL returned in GetOAuthAuthorizationUrl.\"                                                                     />     <input   name=\"CallbackUrl\"         description=\"The URL the user will be redirected to after authorizing your application.\"                                                                                                                                                                                              />     <input   name=\"Scope\"               description=\"The scope or permissions you are requesting.\"                                                                                                                                                             />     <input   name=\"Prompt\"              description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" />    <output  name=\"OAuthAccessToken\"    description=\"The access token used for communication with CosmosDB.\"                                                                                                                                                                                                                         />     <output  name=\"OAuthRefreshToken\"   description=\"A token that may be used to obtain a new access token.\"                                                                                                                                                                                                                  />     <output  name=\"ExpiresIn\"           description=\"The remaining lifetime for the access token in seconds.\"                                                                                                                                                                                                                 />   </rsb:info>   <rsb:set attr=\"operationName\" value=\"GetOAuthAccessToken\" />   <rsb:call op=\"cosmosdbadoExecuteOperation\" out=\"out\">     <rsb:push item=\"out\" />   </rsb:call> </rsb:script>");
      providerScripts.s("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">   <rsb:info title=\"GetOAuthAuthorizationURL\" description=\"Gets the CosmosDB authorization URL. Access the URL returned in the output in a Web browser. This requests the access token that can be used as part of the connection string to CosmosDB.\">     <input   name=\"CallbackUrl\"   desc=\"The URL that CosmosDB will return to after the user has authorized your app.\"                                                                                                                                                                                                                                                                                                                                                               />     <input   name=\"Scope\"         desc=\"The scope or permissions you are requesting.\"                                                                   />     <input   name=\"State\"         desc=\"This field indicates any state that may be useful to your application upon receipt of the response. Your application receives the same value it sent, as this parameter makes a round-trip to CosmosDB authorization server and back. Uses include redirecting the user to the correct resource in your site, using nonces, and mitigating cross-site request forgery.\"                                                                     />     <input   name=\"Prompt\"        description=\"Defaults to 'select_account' which prompts the user to select account while authenticating. Set to 'None', for no prompt, 'login' to force user to enter their credentials or 'consent' to trigger the OAuth consent dialog after the user signs in, asking the user to grant permissions to the app.\" />    <output  name=\"URL\"           desc=\"The URL to be entered into a Web browser to obtain the verifier token and authorize the data provider with.\"                                                                                                                                                                                                                                                                                                                               />   </rsb:info>   <rsb:set attr=\"operationName\" value=\"GetOAuthAuthorizationURL\" />   <rsb:call op=\"cosmosdbadoExecuteOperation\" out=\"out\">     <rsb:push item=\"out\" />   </rsb:call> </rsb:script>");
      // Sets _input.GrantType to REFRESH and authMode to WEB before the call, so the refresh
      // always runs with those values whatever the caller passed.
      providerScripts.s("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">   <rsb:info title=\"RefreshOAuthAccessToken\" description=\"Refreshes the OAuth access token used for authentication with CosmosDB.\">     <input   name=\"OAuthRefreshToken\"   desc=\"The refresh token returned from the original authorization code exchange.\"                                                                     required=\"true\"   />     <input   name=\"Scope\"               desc=\"The scope or permissions you are requesting.\"                                                     />     <output  name=\"OAuthAccessToken\"    desc=\"The new OAuthAccessToken returned from the service.\"                                                                                                             />     <output  name=\"OAuthRefreshToken\"   desc=\"A token that may be used to obtain a new access token.\"                                                                                                          />     <output  name=\"ExpiresIn\"           desc=\"The remaining lifetime on the access token.\"                                                                                                                     />   </rsb:info>   <rsb:set attr=\"_input.GrantType\" value=\"REFRESH\" />   <rsb:set attr=\"authMode\" value=\"WEB\" />   <rsb:set attr=\"operationName\" value=\"RefreshOAuthAccessToken\" />   <rsb:call op=\"cosmosdbadoExecuteOperation\" out=\"out\">     <rsb:push item=\"out\" />   </rsb:call> </rsb:script>");
      // This script and the next two carry other:ishidden set to true and push core ops rather
      // than provider ops.
      providerScripts.s("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
      providerScripts.s("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </rsb:info>  <rsb:push op=\"coreClearMetadataCache\"/></rsb:script>");
      providerScripts.s("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
      // Declares only an info block with one column and pushes or calls no op.
      providerScripts.s("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </rsb:info></rsb:script>");
    }
    /// <summary>
    /// Returns the script text for a name in any letter case, or null when the name is null, empty
    /// or not in this registry's table.
    /// </summary>
    public string GetScript(String name) {
      string script = null;
      // Null and empty names return null before any upper-casing, so ToUpperInvariant is never
      // called on null.
      if (String.IsNullOrEmpty(name)) return script;
      // Invariant upper-casing matches the stored keys regardless of the current culture; for
      // example "sys_tables.rsd" becomes "SYS_TABLES.RSD" and finds that entry.
      string key = name.ToUpperInvariant();
      // Checked first so a missing name leaves script as null instead of reaching the read below.
      if (scripts.ContainsKey(key)) {
        script = (string) scripts.B(key);
      }      return script;
    }
    /// <summary>
    /// True only when GetScript gives non-null text, so null, empty and unknown names all give
    /// false.
    /// </summary>
    public bool HasScript(string name) {
      bool found = GetScript(name)!=null;
      return found;
    }
    /// <summary>
    /// Builds an array of the script names held by this registry's table.
    /// </summary>
    public string[] GetScriptNames() {
      KeyCursor keys = scripts.l();
      // The array length is taken from scripts.E() before the loop, and index grows by one per
      // step, so the loop must yield no more names than that length.
      string[] names = new string[scripts.E()];
      int index = 0;
      while (keys.oI()){
        names[index++] = (string) keys.oo();
      }  
      return names;  
    }
    /// <summary>
    /// Returns the registry for the one provider the static constructor registers.
    /// </summary>
    public static ScriptRegistry GetDefault() {
      ScriptRegistry registry = GetForName("CosmosDB");
      return registry;
    }
    /// <summary>
    /// Builds a new registry for the given provider name; a null name throws NullReferenceException
    /// at ToUpper.
    /// </summary>
    public static ScriptRegistry GetForName(String name) {
      // Upper-casing lets "cosmosdb", "CosmosDB" and "COSMOSDB" all reach the same key.
      String key = name.ToUpper();
      // A new instance per call, so assigning its scripts field never changes any other registry
      // instance.
      ScriptRegistry registry = new ScriptRegistry();
      // For a name with no table the instance keeps its empty field table, so GetScript returns
      // null for every name instead of throwing.
      if (scriptsByProvider.ContainsKey(key)) {
        // Replaces the empty starting table with the value read for this provider key, cast back
        // to a script-name-to-text table.
        registry.scripts =(Dictionary<string, string>) scriptsByProvider.B(key);
      }
      return registry;
    }
  }
}
