/*
 * Holds a fixed, in-memory set of script documents keyed by file-style names, grouped under a
 * provider key, together with a list of row arrays for that provider. The static constructor fills
 * both per-provider maps once, before any member of the type is used. Open and GetDefault then
 * create instances: they uppercase the provider name and, when it is registered, set the
 * instance's two fields to that provider's entries. GetSetting and the other instance members read
 * those fields, and GetSetting uppercases the requested name so that any casing works. Nothing in
 * this class adds or removes entries after the static constructor finishes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using System.Data.Odbc;

using QueryRewriting;

namespace QueryRewriting
{
  /// <summary>
  /// Instance state is only the two collections that Open assigns, and the public instance members
  /// only read them.
  /// </summary>
  internal class RsdScriptRegistry
  {
    /// <summary>
    /// Per-instance script map keyed by uppercase name. This instance is created by the field
    /// initializer, and Open keeps it when the provider name is not registered.
    /// </summary>
    private ContextVariableDictionary<String, String> scripts = new ContextVariableDictionary<String, String>();
    /// <summary>
    /// Row list returned by GetRows. It is declared as List&lt;String[]&gt; but created as
    /// ItemList, and Open replaces it for a registered provider, the same way it replaces the
    /// script map.
    /// </summary>
    private List<String[]> rows = new ItemList<String[]>();
    
    /// <summary>
    /// Shared map from uppercase provider key to that provider's script map. The static constructor
    /// fills it once, and Exists and Open read it.
    /// </summary>
    private static ContextVariableDictionary<String, ContextVariableDictionary<String, String>> scriptsByProvider = new ContextVariableDictionary<String, ContextVariableDictionary<String, String>>();
    /// <summary>
    /// Shared map from uppercase provider key to row list, filled by InitializeRows. Both static
    /// maps are filled under the same key, and that matters because Open checks only
    /// scriptsByProvider before it reads this map.
    /// </summary>
    private static ContextVariableDictionary<String, List<String[]>> rowsByProvider = new ContextVariableDictionary<String, List<String[]>>();
    
    /// <summary>
    /// Private, so instances come only from Open or GetDefault.
    /// </summary>
    private RsdScriptRegistry()
    {
    }

    /// <summary>
    /// Runs once, before the type is first used. It builds the row list first, then creates the
    /// provider's script map, registers it, and adds 18 scripts. For the most part, names ending in
    /// .RSD declare table columns as attr elements plus the operation run for a request, and names
    /// ending in .RSB declare input and output elements for an operation. If any statement here
    /// throws, later use of the type fails with TypeInitializationException.
    /// </summary>
    static RsdScriptRegistry()
    {
      // Fills rowsByProvider under the same provider key that is used for the scripts below.
      InitializeRows();
      
      // This map is handed to scriptsByProvider before any script is added, so every later
      // addition goes into this same local object.
      ContextVariableDictionary<String, String> providerScripts = new ContextVariableDictionary<String, String>();
      // The literal is already uppercase, so ToUpper returns it unchanged. It matches the key that
      // Exists and Open produce by uppercasing their argument, so a mixed-case spelling of the
      // same word reaches this entry.
      scriptsByProvider.D("SERVICENOW".ToUpper(), providerScripts);
      String itemsScript = null;
      {
      // Builds the Items script from many fragments with a StringBuilder. The resulting document
      // marks ID as the key, maps each column to a backend field through internalName, and gives
      // types such as decimal, boolean and int. It takes Category and Catalogs from aggregate
      // paths, and its GET script runs the select call and pushes that call's output item.
      itemsScript = new StringBuilder().Append("<").Append("rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/") .Append("rsbscript/2\"><rsb:info title=\"Items\" desc") .Append("ription=\"Lists all catalog items.\"><attr name=") .Append("\"ID\" xs:type=\"string\" key=\"true\" other:internalName=\"s") .Append("ys_id\" other:isResourceId=\"true\" desc=\"Unique identifier of th") .Append("e item.\" /><attr name=\"Name\" xs:type=\"string\" other:internal") .Append("Name=\"name\" desc=\"Name of the item.\" /><attr name=\"Sh") .Append("ortDescription\" xs:type=\"string\" other:internalName=\"short_de") .Append("scription\" desc=\"Brief description of the item.\" />") .Append("<attr name=\"Price\" xs:type=\"decimal\" other:int") .Append("ernalName=\"price\" other:internaldatatype=\"currency\" des") .Append("c=\"Price of item expressed in the currency defined by PriceCur") .Append("rency\" /><attr name=\"PriceCurrency\" xs:type=\"string\" other:inter") .Append("nalName=\"price_currency\" desc=\"Country currency code for which t") .Append("he item price is expressed.\" /><attr name=\"Type\" xs:type=\"stri") .Append("ng\" other:internalName=\"type\" desc=\"Type of the item.\" />") .Append("<attr name=\"Description\" xs:type=\"string\" other:intern") .Append("alName=\"description\" desc=\"Detailed description of the item.\" ") .Append("/><attr name=\"Icon\" xs:type=\"string\" other:internalName=\"icon\" de") .Append("sc=\"Source of the small icon displayed beside the item name.\" ") .Append("/><attr name=\"URL\" xs:type=\"string\" other:internalName=\"url\" des") .Append("c=\"The URL of this item.\" /><attr name=\"Picture\" xs:type=\"string\" ") .Append("other:internalName=\"picture\" desc=\"Path to the image to display fo") .Append("r the item.\" /><attr name=\"KBArticle\" xs:type=\"string\" other:internalN") .Append("ame=\"kb_article\" desc=\"Knowledge based article associated with th") .Append("e item.\" /><attr name=\"MandatoryAttachment\" xs:type=\"boole") .Append("an\" other:internalName=\"mandatory_attachment\" desc=\"The number of th") .Append("e comment local to the bug. The Description is 0, comments start ") .Append("with 1.\" /><attr name=\"RequestMethod\" xs:type=\"string\" other:intern") .Append("alName=\"request_method\" desc=\"The login name of the comment's author.") .Append("\" /><attr name=\"VisibleStandalone\" xs:type=\"boolean\" other:internalName") .Append("=\"visible_standalone\" desc=\"A flag indicating whether this item is v") .Append("isible as standalone or not.\" /><attr name=\"LocalCurrency\" xs:ty") .Append("pe=\"string\" other:internalName=\"local_currency\" desc=\"Country curre") .Append("ncy code for the local currency.\" /><attr name=\"SystemClassName\" xs") .Append(":type=\"string\" other:internalName=\"sys_class_name\" desc=\"Table to ") .Append("which the record belongs, such as sc_cat_item_producer.\" />") .Append("<attr name=\"Order\" xs:type=\"int\" other:internalName=\"order\" desc") .Append("=\"Pre-defined order to which the item belongs.\" />") .Append("<attr name=\"RecurringPrice\" xs:type=\"decimal\" other:internalName") .Append("=\"recurring_price\" other:internaldatatype=\"currency\" des") .Append("c=\"Amount of the recurring fee associated with the item.\" />") .Append("<attr name=\"RecurringPriceCurrency\" xs:type=\"string\" other:intern") .Append("alName=\"recurring_price_currency\" desc=\"Country currency code for ") .Append("which the recurring fees are expressed.\" />") .Append("<attr name=\"LocalizedPrice\" xs:type=\"decimal\" other:internalName") .Append("=\"localized_price\" other:internaldatatype=\"currency\" des") .Append("c=\"Price of the item expressed in the currency defined by Local") .Append("Currency.\" />") .Append("<attr name=\"LocalizedRecurringPrice\" xs:type=\"decimal\" other:inter") .Append("nalName=\"localized_recurring_price\" other:internaldatatyp") .Append("e=\"currency\" desc=\"Price of the recurring fee expressed in the cur") .Append("rency defined by local_currency.\" />") .Append("<attr name=\"Category\" xs:type=\"string\" other:aggregate=\"/json/resu") .Append("lt/category\" desc=\"Array of categories that contain this item.\" />") .Append("<attr name=\"Catalogs\" xs:type=\"string\" other:aggregate=\"/json/resu") .Append("lt/catalogs\" desc=\"Array of the catalogs that contain this item.\" />") .Append("</rsb:info><rsb:script method=\"GET\"><rsb:call op=\"servicenowado") .Append("Select\" out=\"toout\"><rsb:push item=\"toout\" /></rsb:call></") .Append("rsb:script></rsb:script>").ToString();
      }
      // Every key is stored uppercase with its extension, which GetSetting depends on. GetSetting
      // uppercases the requested name before the lookup, so "Items.rsd" finds this entry but
      // "Items" does not.
      providerScripts.D("ITEMS.RSD", itemsScript);
      // A system table script with no columns. It only runs the connection-test operation and
      // pushes its result.
      providerScripts.D("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"Sys_Connect\" desc" +
                     "ription=\"This is a system table that allows you to t" +
                     "est a connection.\"></rsb:info><rsb:call op=\"" +
                     "servicenowadoTestConnection\"><rsb:push" +
                     " /></rsb:call></rsb:script>");
      // Generic data script. It accepts any input plus Table (required), SQL and ExternalIdColumn.
      // It maps GET, POST, MERGE, GETDELETED and DELETE to the select, insert, update, get-deleted
      // and delete operations, and passes the collected _input to each.
      providerScripts.D("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"Sys_Data\" desc" +
                     "ription=\"This is a system table that provides data f" +
                     "rom the specified Service-Now List. Normally you d" +
                     "o not use this table directly. It is used when you" +
                     " access data from custom lists.\"><input name=\"*\"" +
                     " desc=\"Input varies depending on the table.\" /><in" +
                     "put name=\"Table\" desc=\"The name of the table.\"" +
                     " required=\"true\" /><input name=\"SQL\" desc=" +
                     "\"Specifies the SQL query to execute against the Service" +
                     "-Now servers. If this pseudo column is set from the" +
                     " WHERE clause it will take precedence over the ori" +
                     "ginal query.\" /><input name=\"ExternalIdColumn\"" +
                     " desc=\"Specifies the external Id column to use if perf" +
                     "orming an Insert. If this value is specified, an up" +
                     "sert will be used when the insert command is calle" +
                     "d.\" /></rsb:info><rsb:script method=\"GET\"><" +
                     "rsb:push op=\"servicenowadoSelect\" input=" +
                     "\"_input\" /></rsb:script><rsb:script method=\"POST" +
                     "\"><rsb:push op=\"servicenowadoInsert\" input" +
                     "=\"_input\" /></rsb:script><rsb:script method=\"MER" +
                     "GE\"><rsb:push op=\"servicenowadoUpdate\"" +
                     " input=\"_input\" /></rsb:script><rsb:" +
                     "script method=\"GETDELETED\"><rsb:push op=\"servicenowa" +
                     "doGetDeleted\" input=\"_input\" /></rsb:s" +
                     "cript><rsb:script method=\"DELETE\"><rsb:push op" +
                     "=\"servicenowadoDelete\" input=\"_input\" /></r" +
                     "sb:script></rsb:script>");
      // Lists index columns for the table named by the TableName input. Unlike the other system
      // tables, it pushes a core list-indexes operation directly instead of wrapping it in a call
      // element.
      providerScripts.D("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"Sys_Indexes\" desc" +
                     "ription=\"This is a system table that lists the indexe" +
                     "s of the table.\"><attr name=\"IndexName\" desc=" +
                     "\"The name of the index.\" /><attr name=\"ColumnName\" " +
                     "desc=\"The name of the column.\" /><attr name=\"Catalo" +
                     "gName\" desc=\"The name of the catalog.\" /><attr " +
                     "name=\"SchemaName\" desc=\"The name of the schema." +
                     "\" /><attr name=\"TableName\" desc=\"The name of the t" +
                     "able.\" /><attr name=\"IsUnique\" xs:type=\"boolean" +
                     "\" desc=\"Indicates whether the index value is unique.\"" +
                     " /><attr name=\"IsPrimary\" xs:type=\"boolean\" desc" +
                     "=\"Indicates whether the column is primary key.\"" +
                     " /><attr name=\"Type\" desc=\"The type of the column.\"" +
                     " /><attr name=\"SortOrder\" desc=\"The order used in th" +
                     "e collation of the index.\" /><input name=\"TableName" +
                     "\" desc=\"The name of the table to list indexes for.\"" +
                     " /></rsb:info><rsb:push op=\"coreListIndexes\" />" +
                     "</rsb:script>");
      // Declares the column metadata (name, key flag, data type, read-only, nullable, generated,
      // description) for the TableName input, and fills it through the list-columns operation.
      providerScripts.D("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsb" +
                     "script/2\"><rsb:info title=\"Sys_TableColumns\" desc" +
                     "ription=\"This is a system table that lists the metad" +
                     "ata of the table columns.\"><attr name=\"ColumnName\" d" +
                     "esc=\"The name of the column.\" /><attr name=\"IsKey\"" +
                     " desc=\"Whether or not the column is a key.\" xs:type" +
                     "=\"boolean\" /><attr name=\"SystemDataType\" desc=\"The da" +
                     "ta type of the column.\" /><attr name=\"IsReadOnly\" des" +
                     "c=\"Whether or not the column is read-only.\" xs:type=\"boolea" +
                     "n\" /><attr name=\"IsNullable\" desc=\"Whether or not the column " +
                     "is nullable.\" xs:type=\"boolean\" /><attr name=\"IsDBGenerated\"" +
                     " desc=\"Whether or not the column will have a default value" +
                     " in Service-Now.\" xs:type=\"string\" /><attr name=\"Description\" desc=" +
                     "\"The description of the column.\" /><input name=\"TableName\"" +
                     " desc=\"The name of the table to describe.\" /></rsb:info><rsb:cal" +
                     "l op=\"servicenowadoListColumns\"><rsb:push" +
                     " /></rsb:call></rsb:script>");
      // Lists tables through the list-tables operation, with columns Id, SchemaName, CatalogName,
      // TableType# and TableName.
      providerScripts.D("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"Sys_Tables\" desc" +
                     "ription=\"This is a system table that provides a list o" +
                     "f tables.\"><attr name=\"Id\" desc=\"The Id of the col" +
                     "umn.\" /><attr name=\"SchemaName\" desc=\"The name of th" +
                     "e Schema.\" /><attr name=\"CatalogName\" desc=\"The name" +
                     " of the Catalogue.\" /><attr name=\"TableType#\" desc=" +
                     "\"Type of columns\" /><attr name=\"TableName\" desc" +
                     "=\"The name of the table.\" /></rsb:info><rsb:cal" +
                     "l op=\"servicenowadoListTables\"><rsb:push /" +
                     "></rsb:call></rsb:script>");
      // Requires ID and Quantity. It sets operationName to AddToCart and constraintType to insert,
      // then runs the generic execute-operation call and pushes its out item.
      providerScripts.D("ADDTOCART.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"AddToCart\" desc" +
                     "ription=\"Adds the specified item to the cart of the cur" +
                     "rent user.\"><input name=\"ID\" description=\"Unique" +
                     " ID of the item to add to the current cart.\" r" +
                     "equired=\"true\" /><input name=\"Quantity\" description" +
                     "=\"Number of the item to add to the cart. Cannot be a" +
                     " negative number.\" required=\"true\" /><outp" +
                     "ut name=\"Success\" description=\"Whether or not the" +
                     " stored procedure was successful.\" /></rsb:info><r" +
                     "sb:set attr=\"operationName\" value=\"AddToCart\" " +
                     "/><rsb:set attr=\"constraintType\" value=\"insert\" /><rsb:call" +
                     " op=\"servicenowadoExecuteOperation\" out=\"out\"><rsb:push " +
                     "item=\"out\" /></rsb:call></rsb:script>");
      // Needs TableName, plus either FileName or FileStream for the output. Besides operationName,
      // it sets _input.getop, mergeop, postop and deleteop to the select, update, insert and
      // delete operations. It then pushes the call's result without naming an out item.
      providerScripts.D("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"CreateSchema\" des" +
                     "c=\"Creates a schema file for the specified table or vi" +
                     "ew. It you specify 'Location' connection property, th" +
                     "e schema file will be created in the directory it ad" +
                     "dresses.\"><input name=\"TableName\" desc=\"The nam" +
                     "e of the table or view.\" required=\"True\" /><input n" +
                     "ame=\"FileName\" desc=\"The full name of the schema to gene" +
                     "rate. Ex: 'CartItems.rsd'.\" /><input name=\"FileStream" +
                     "\" desc=\"An instance of an output stream where file da" +
                     "ta is written to. Only used if FileName is not set.\" st" +
                     "reamoutput=\"true\" /><output name=\"Result\" desc" +
                     "=\"Returns Success or Failure.\" /><output name=\"Fi" +
                     "leData\" desc=\"If the FileName input is empty.\" />" +
                     "</rsb:info><rsb:set attr=\"operationName\" value=\"Create" +
                     "Schema\" /><rsb:set attr=\"_input.getop\" value=\"s" +
                     "ervicenowadoSelect\" /><rsb:set attr=\"_input.me" +
                     "rgeop\" value=\"servicenowadoUpdate\" /><rsb:set a" +
                     "ttr=\"_input.postop\" value=\"servicenowadoInsert\" />" +
                     "<rsb:set attr=\"_input.deleteop\" value=\"servicenowado" +
                     "Delete\" /><rsb:call op=\"servicenowadoExecuteOperation" +
                     "\"><rsb:push /></rsb:call></rsb:script>");
      // Requires SysId, and accepts LocalPath or a FileStream output. Its FileData output is
      // declared as BASE64 for the case where neither target is given.
      providerScripts.D("DOWNLOADATTACHMENT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/" +
                     "ns/rsbscript/2\"><rsb:info title=\"DownloadAttachment" +
                     "\" description=\"Download a file attachment from a spe" +
                     "cific record.\"><input name=\"SysId\" descriptio" +
                     "n=\"Sys_id of the attachment file.\" required=\"true\" />" +
                     "<input name=\"LocalPath\" description=\"The local file" +
                     " path for the location where the file will be saved o" +
                     "n disk.\" /><input name=\"FileStream\" description=\"A" +
                     "n instance of an output stream where file data is wr" +
                     "itten to. Only used if LocalPath is not set.\" stream" +
                     "output=\"true\" /><output name=\"Success\" description" +
                     "=\"Whether or not the stored procedure was successful.\" /" +
                     "><output name=\"FileData\" description=\"File data tha" +
                     "t will be outputted encoded in BASE64 if the LocalPa" +
                     "th and FileStream inputs are empty.\" /></rsb:info><" +
                     "rsb:set attr=\"operationName\" value=\"DownloadAttachment" +
                     "\" /><rsb:call op=\"servicenowadoExecuteOperation\" ou" +
                     "t=\"out\"><rsb:push item=\"out\" /></rsb:call></rs" +
                     "b:script>");
      // All inputs are optional here. State defaults to "state", and Authmode is limited to APP or
      // WEB with APP as the default. The outputs are the access token, the refresh token and
      // ExpiresIn in seconds.
      providerScripts.D("GETOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsb" +
                     "script/2\"><rsb:info title=\"GetOAuthAccessToken\" desc" +
                     "ription=\"Gets the OAuth access token from ServiceNow. " +
                     "\"><input name=\"CallbackUrl\" description=\"The URL" +
                     " the user will be redirected to after authorizing y" +
                    "our application.\" /><input name=\"State\" description" +
                    "=\"An arbitrary string of your choosing that is return" +
                    "ed to your app; a successful roundtrip of this stri" +
                    "ng helps ensure that your app initiated the request.\" defa" +
                    "ult=\"state\" /><input name=\"Authmode\" description=" +
                    "\"The type of authentication mode to use. Select App for" +
                    " getting authentication tokens via a desktop app. S" +
                    "elect Web for getting authentication tokens via a We" +
                    "b app.\" values=\"APP,WEB\" default=\"APP\"" +
                    " /><input name=\"Verifier\" description=\"The verifier" +
                    " token returned by ServiceNow after using the URL obtained" +
                    " with GetOAuthAuthorizationUrl.\" /><output name=\"OAu" +
                    "thAccessToken\" desc=\"The OAuth token.\" /><output n" +
                    "ame=\"OAuthRefreshToken\" desc=\"The OAuth refresh toke" +
                    "n.\" /><output name=\"ExpiresIn\" desc=\"The remaining " +
                    "lifetime for the access token in seconds.\" /></rsb:info><rsb" +
                    ":set attr=\"operationName\" value=\"GetOAuthAccessToken\" />" +
                    "<rsb:call op=\"servicenowadoExecuteOperation\" out=\"out" +
                    "\"><rsb:push item=\"out\" /></rsb:call></rsb:script>");
      // Requires CallbackUrl, defaults State to "state", and declares a single URL output.
      providerScripts.D("GETOAUTHAUTHORIZATIONURL.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rs" +
                     "bscript/2\"><rsb:info title=\"GetOAuthAuthorizationURL\" desc" +
                     "ription=\"Gets the Service Now authorization URL. Access " +
                     "the URL returned in the output in a Web browser. Th" +
                     "is requests the access token that can be used as p" +
                     "art of the connection string to Service Now.\">" +
                     "<input name=\"CallbackUrl\" desc=\"The URL that Service " +
                     "Now will return to after the user has authorized you" +
                     "r app.\" required=\"true\" /><input name=\"State" +
                     "\" desc=\"An arbitrary string of your choosing that is r" +
                     "eturned to your app; a successful roundtrip of this " +
                     "string helps ensure that your app initiated the reque" +
                     "st.\" default=\"state\" /><output name=\"URL\" desc=" +
                     "\"The URL to be entered into a Web browser to obtain the v" +
                     "erifier token and authorize the data provider with.\" " +
                     "/></rsb:info><rsb:set attr=\"operationName\" value=" +
                     "\"GetOAuthAuthorizationURL\" /><rsb:call op=\"servicenowado" +
                     "ExecuteOperation\" out=\"out\"><rsb:push item=\"out" +
                     "\" /></rsb:call></rsb:script>");
      // Requires OAuthRefreshToken. Its call writes to an out item named toout, as Items does,
      // whereas the other operation scripts use out. Some attribute values here are single-quoted,
      // which XML allows.
      providerScripts.D("REFRESHOAUTHACCESSTOKEN.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"RefreshOAuthAccessToken" +
                     "\" description=\"Refreshes the OAuth access token used f" +
                     "or authentication with various ServiceNow services.\"" +
                     "><input name=\"OAuthRefreshToken\" desc=\"The refre" +
                     "sh token returned with the previous access token.\"" +
                     " required=\"true\" /><output name=\"OAuthAccessToken" +
                     "\" desc='The authentication token returned from Servic" +
                     "eNow. This can be used in subsequent calls to othe" +
                     "r operations for this particular service.' /><outp" +
                     "ut name=\"OAuthRefreshToken\" desc='A token that may be " +
                     "used to obtain a new access token.' /><output name" +
                     "=\"ExpiresIn\" desc='The remaining lifetime on the acce" +
                     "ss token.' /></rsb:info><rsb:set attr=\"operation" +
                     "Name\" value=\"RefreshOAuthAccessToken\" /><rsb:call op=\"" +
                     "servicenowadoExecuteOperation\" out=\"toout\"><rsb:push item=" +
                     "\"toout\" /></rsb:call></rsb:script>");
      // Takes no inputs and declares only a Success output. Like AddToCart, it sets constraintType
      // to insert before calling the generic operation.
      providerScripts.D("SUBMITORDER.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"SubmitOrder\" desc" +
                     "ription=\"Checks out the user cart, based on the current" +
                     " check-out type (one-step or two-step).\"><output" +
                     " name=\"Success\" description=\"Whether or not the sto" +
                     "red procedure was successful.\" /></rsb:info><rsb:se" +
                     "t attr=\"operationName\" value=\"SubmitOrder\" /><rsb" +
                     ":set attr=\"constraintType\" value=\"insert\" />" +
                     "<rsb:call op=\"servicenowadoExecuteOperation\" out=" +
                     "\"out\"><rsb:push item=\"out\" /></rsb:call></r" +
                     "sb:script>");
      // Requires TableName and TableSysId, and reads the file from LocalPath or from the Content
      // input stream. FileName may be omitted only when LocalPath is given. The script declares a
      // long list of attachment metadata outputs.
      providerScripts.D("UPLOADATTACHMENT.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns" +
                     "/rsbscript/2\"><rsb:info title=\"UploadAttachment\" d" +
                     "escription=\"Upload a file as an attachment to a speci" +
                     "fied record.\"><input name=\"TableName\" descript" +
                     "ion=\"Name of the table to attach the file to.\"" +
                     " required=\"true\" /><input name=\"TableSysId\" descr" +
                     "iption=\"Sys_id of the record in the table specified b" +
                     "y TableName that you want to attach the file to.\" r" +
                     "equired=\"true\" /><input name=\"FileName\" descript" +
                     "ion=\"Name to give the attachment including extension. " +
                     "FileName is optional only if LocalPath is specified.\"" +
                     " /><input name=\"LocalPath\" description=\"The local att" +
                     "achment path.\" /><input name=\"Content\" descripti" +
                     "on=\"Alternative to LocalPath. The InputStream to rea" +
                     "d the attachment bytes from.\" streaminput=\"true\" /><" +
                     "output name=\"SysId\" description=\"Sys_id of the atta" +
                     "chment file.\" /><output name=\"FileName\" description" +
                     "=\"File name of the attachment.\" /><output name=\"Table" +
                     "SysId\" description=\"Sys_id of the table associated with" +
                     " the attachment.\" /><output name=\"TableName\" descr" +
                     "iption=\"Name of the table to which the attachment is" +
                     " associated.\" /><output name=\"DownloadLink\" desc" +
                     "ription=\"Download URL of the attachment on the Service" +
                     "Now instance.\" /><output name=\"ContentType\" descriptio" +
                     "n=\"Content-type of the associated attachment file, suc" +
                     "h as image or jpeg or application/x-shockwave-flash.\" /><outpu" +
                     "t name=\"SizeBytes\" description=\"Size of the attachmen" +
                     "t in bytes.\" /><output name=\"ChunkSizeBytes\" descrip" +
                     "tion=\"The chunk size in bytes.\" /><output name=\"Comp" +
                     "ressed\" description=\"Flag that indicates whether the at" +
                     "tachment file has been compressed.\" /><output name=\"" +
                     "SizeCompressed\" description=\"Size of the compressed att" +
                     "achment file in bytes. If the file is not compressed, em" +
                     "pty.\" /><output name=\"SysTags\" description=\"Any syst" +
                     "em tags associated with the attachment file.\" /><out" +
                     "put name=\"ImageHeight\" description=\"If an image file, th" +
                     "e height of the image.\" /><output name=\"ImageWidth\" des" +
                     "cription=\"If an image file, the width of the image.\" /><outpu" +
                     "t name=\"AverageImageColor\" description=\"If the attachmen" +
                     "t is an image, the sum of all colors.\" /><output nam" +
                     "e=\"SysModCount\" description=\"Number of times the atta" +
                     "chment file has been modified (uploaded to the instan" +
                     "ce).\" /><output name=\"Hash\" description=\"The attac" +
                     "hment's hash.\" /><output name=\"State\" description=\"The" +
                     " attachment's current state.\" /><output name=\"SysUpdate" +
                     "dBy\" description=\"Entity that last updated the attac" +
                     "hment file.\" /><output name=\"SysUpdatedOn\" descripti" +
                     "on=\"Date and time that the attachment file was last up" +
                     "dated.\" /><output name=\"SysCreatedBy\" description=" +
                     "\"Entity that originally created the attachment file.\" />" +
                     "<output name=\"SysCreatedOn\" description=\"Date and time" +
                     " that the attachment file was initially saved to th" +
                     "e instance.\" /></rsb:info><rsb:set attr=\"operationNam" +
                     "e\" value=\"UploadAttachment\" /><rsb:call op=\"servicen" +
                     "owadoExecuteOperation\" out=\"out\"><rsb:push item=\"" +
                     "out\" /></rsb:call></rsb:script>");
      // Marked ishidden, and pushes the core install-license operation directly. It requires
      // ProductKey and FileLocation.
      providerScripts.D("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"SYS_ACTIVATELICENSE\" desc" +
                     "ription=\"\" other:ishidden=\"true\"><input name=" +
                     "\"ProductKey\" required=\"true\" desc=\"The product key" +
                     " to be activated.\" /><input name=\"FileLocation\" req" +
                     "uired=\"true\" desc=\"The location to store the licen" +
                     "se file.\" /></rsb:info><rsb:push op=\"coreInstall" +
                     "License\" /></rsb:script>");
      // Hidden cache-clearing script. CacheType is restricted to All, Tables, Views, TableColumns,
      // Procedures or ProcedureParameters, and Name selects a single table or procedure.
      providerScripts.D("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"SYS_CLEARMETADATACACHE" +
                     "\" description=\"\" other:ishidden=\"true\"><input" +
                     " name=\"CacheType\" desc=\"The cache type.\" values=\"" +
                     "All,Tables,Views,TableColumns,Procedures,ProcedureParameter" +
                     "s\" /><input name=\"Name\" desc=\"The table or proc" +
                     "edure name.\" /></rsb:info><rsb:push op=\"coreClea" +
                     "rMetadataCache\" /></rsb:script>");
      // Requires Name, Email and FileLocation, and pushes the same core install-license operation
      // as SYS_ACTIVATELICENSE. Only the declared inputs differ between the two.
      providerScripts.D("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"SYS_INSTALLTRIALLICENSE" +
                     "\" description=\"\" other:ishidden=\"true\"><input" +
                     " name=\"Name\" required=\"true\" desc=\"The user nam" +
                     "e.\" /><input name=\"Email\" required=\"true\" desc" +
                     "=\"The user email address.\" /><input name=\"FileLoca" +
                     "tion\" required=\"true\" desc=\"The location to store th" +
                     "e license file.\" /></rsb:info><rsb:push op=\"cor" +
                     "eInstallLicense\" /></rsb:script>");
      // Marked isinternal and has no script body. It only declares the NextPageToken column with
      // columnsize 255, tagged as an api_call extension.
      providerScripts.D("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/" +
                     "rsbscript/2\"><rsb:info title=\"sys_extensionColumns" +
                     "\" description=\"A list of extension columns\" oth" +
                     "er:isinternal=\"true\"><attr name=\"NextPageToken" +
                     "\" xs:type=\"string\" columnsize=\"255\" description=\"The token" +
                     " of the next page data.\" other:extension=\"api_call" +
                     "\" /></rsb:info></rsb:script>");
    }

    /// <summary>
    /// Creates the provider's row list and registers it before filling it, in the same order the
    /// static constructor uses for the script map.
    /// </summary>
    private static void InitializeRows()
    {
      // Declared as List but created as ItemList, matching the instance field's initializer.
      List<String[]> providerRows = new ItemList<String[]>();
      rowsByProvider.D("SERVICENOW".ToUpper(), providerRows);
      // The rows are appended after registration, into this same local list object.
      AddViewRows(providerRows);
    }

    /// <summary>
    /// Appends one array for the Items view. Each array is a kind tag followed by name/value pairs:
    /// here "VIEW", then title and Items, then description and its text, five strings in all.
    /// </summary>
    private static void AddViewRows(List<String[]> list)
    {
      list.Add(new String[] {"VIEW","title","Items","description","Lists all catalog items."});
    }

    /// <summary>
    /// Returns the script text for a name, or null when the name is null, empty or not registered.
    /// For example, "sys_tables.rsd" becomes "SYS_TABLES.RSD", which the static constructor stored,
    /// so that script is returned.
    /// </summary>
    public String GetSetting(String name)
    {
      String result = null;
      // Checked first, because calling ToUpperInvariant on a null name would throw.
      if (String.IsNullOrEmpty(name))
        return result;
      // Invariant uppercasing, so the result does not depend on the current culture. All stored
      // keys are uppercase ASCII.
      String key = name.ToUpperInvariant();
      // The ContainsKey check guards the read, so a missing key leaves result null without m ever
      // being called.
      if (scripts.ContainsKey(key))
        result = scripts.m(key);
      return result;
    }

    /// <summary>
    /// Returns the instance's list reference itself, not a copy, so any change a caller makes to it
    /// is visible through this registry.
    /// </summary>
    public List<String[]> GetRows()
    {
      return this.rows;
    }

    /// <summary>
    /// True only for a non-null, non-empty name whose uppercase form is registered with a non-null
    /// script, because it simply tests GetSetting's result.
    /// </summary>
    public bool HasSetting(String name)
    {
      return GetSetting(name) != null;
    }

    /// <summary>
    /// Builds an array sized by scripts.kC() and fills it from the enumerator returned by
    /// scripts.kt(), casting each element to String. The for loop has no body: it runs while
    /// keys.If() is true, and its iterator expression stores keys.Iq() at index, then increments
    /// index.
    /// </summary>
    public String[] GetValues()
    {
      KeyEnumerator keys = scripts.kt();
      String[] values = new String[scripts.kC()];
      int index = 0;
      for (; keys.If(); values[index++] = (String)keys.Iq()) ;
      return values;
    }

    /// <summary>
    /// Shortcut for Open with the only provider key the static constructor registers.
    /// </summary>
    public static RsdScriptRegistry GetDefault()
    {
      return Open("SERVICENOW");
    }

    /// <summary>
    /// Reports whether a provider key is registered, ignoring case through ToUpper. A null name
    /// throws NullReferenceException at the ToUpper call.
    /// </summary>
    public static bool Exists(String name)
    {
      String key = name.ToUpper();
      return scriptsByProvider.ContainsKey(key);
    }

    /// <summary>
    /// Always returns a new instance and never returns null. For a registered name, both fields are
    /// replaced with that provider's entries from the two static maps. For an unknown name, the
    /// instance keeps the collections from its field initializers. A null name throws at ToUpper.
    /// </summary>
    public static RsdScriptRegistry Open(String name)
    {
      String key = name.ToUpper();
      RsdScriptRegistry registry = new RsdScriptRegistry();
      // Only scriptsByProvider is checked here. rowsByProvider is then read with the same key,
      // which works because the static constructor fills both maps under that key.
      if (scriptsByProvider.ContainsKey(key))
      {
        registry.scripts = scriptsByProvider.m(key);
        registry.rows = rowsByProvider.m(key);
      }
      return registry;
    }
  }
}
