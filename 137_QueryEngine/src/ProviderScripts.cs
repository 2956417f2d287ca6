/*
 * Holds built-in XML script texts for data providers and serves them by name. A static constructor
 * fills a shared map from upper-cased provider name to a table of upper-cased script names and
 * script bodies, and only the DynamoDB provider is registered there. GetProvider or GetDefault
 * returns a new instance bound to that provider's table, and GetScript, HasScript and
 * GetScriptNames then read it without regard to letter case. Each script either sets an operation
 * name and pushes the provider operation caller, or hands off to a core operation.
 */
using System;
#pragma warning disable 1591
#pragma warning disable 0219
#pragma warning disable 0168

namespace QueryEngine
{
internal class ProviderScripts{
/// <summary>
/// Static map shared by all instances, from upper-cased provider name to a table of upper-cased
/// script file names and their text. The instance field starts as an empty table and is replaced
/// only when GetProvider finds the provider, so an unknown provider gives an instance with no
/// scripts rather than null.
/// </summary>
static private SyncHashtable<string,SyncHashtable<string,string>> providers;SyncHashtable<string,string> scripts = new SyncHashtable<string,string>( ) ;
/// <summary>
/// Private, so instances come only from GetProvider or GetDefault.
/// </summary>
ProviderScripts(){
}
#region " RSD_EXPORT "
/// <summary>
/// Runs once, before the class is first used, so the map is filled before any GetProvider lookup.
/// </summary>
static ProviderScripts(){
providers = new SyncHashtable<string,SyncHashtable<string,string>>();
{
SyncHashtable<string,string> table=new SyncHashtable<string,string>();providers.Put("AmazonDynamoDB".ToUpper(),table);
// Connection test: sets operationName to testconnection and pushes the result of the provider
// operation caller.
table.Put("SYS_CONNECT.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">  </rsb:info>    <rsb:set attr=\"operationName\" value=\"testconnection\"/>  <rsb:push op=\"dynamodbadoProviderOperationCaller\" /></rsb:script>");
// Data table: GET, POST, MERGE and DELETE each forward the request input (_input) to the provider
// operation caller, and the Table input is required.
table.Put("SYS_DATA.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Data\" description=\"This is a system table that provides data from the specified DynamoDB table.\">    <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=\"Table\" desc=\"The name of the table.\" required=\"true\" />  </rsb:info>    <rsb:script method=\"GET\">    <rsb:push op=\"dynamodbadoProviderOperationCaller\" input=\"_input\"/>  </rsb:script>  <rsb:script method=\"POST\">   <rsb:push op=\"dynamodbadoProviderOperationCaller\" input=\"_input\"/>  </rsb:script>  <rsb:script method=\"MERGE\">   <rsb:push op=\"dynamodbadoProviderOperationCaller\" input=\"_input\"/>  </rsb:script>    <rsb:script method=\"GETDELETED\">    <rsb:throw code=500 desc=\"GetDeleted has not been implemented yet!.\"/>  </rsb:script>  <rsb:script method=\"DELETE\">   <rsb:push op=\"dynamodbadoProviderOperationCaller\" input=\"_input\"/>  </rsb:script></rsb:script>");
// Index listing is handled by the core coreListIndexes operation instead of the provider caller.
table.Put("SYS_INDEXES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"Sys_Indexes\" description=\"This is a system table that lists the indexes of the table.\">    <attr name=\"IndexName\"                    desc=\"The name of the index.\" />    <attr name=\"ColumnName\"                   desc=\"The name of the column.\" />    <attr name=\"CatalogName\"                  desc=\"The name of the catalog.\" />    <attr name=\"SchemaName\"                   desc=\"The name of the schema.\" />    <attr name=\"TableName\"                    desc=\"The name of the table.\" />    <attr name=\"IsUnique\"   xs:type=\"boolean\" desc=\"Indicates whether the index value is unique.\"/>    <attr name=\"IsPrimary\"  xs:type=\"boolean\" desc=\"Indicates whether the column is primary key.\"  />    <attr name=\"Type\"                         desc=\"The type of the column.\" />    <attr name=\"SortOrder\"                    desc=\"The order used in the collation of the index.\" />        <input name=\"TableName\" desc=\"The name of the table to list indexes for.\" />  </rsb:info>  <rsb:push op=\"coreListIndexes\" /></rsb:script>");
// Column listing for TableName, routed to the provider caller with operationName listtablecolumns.
table.Put("SYS_TABLECOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">\t  <rsb:info title=\"Sys_TableColumns\" description=\"This scripts lists the table columns.\">\t    <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"ColumnSize\" desc=\"The size of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\" xs:type=\"boolean\" />    <attr name=\"SystemDataType\" desc=\"The data type of the column.\"/>    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" xs:type=\"boolean\" />    <attr name=\"Description\" desc=\"The description of the column.\" />        <input name=\"TableName\" desc=\"The name of the table to describe.\" />  </rsb:info>  <rsb:set attr=\"operationName\" value=\"listtablecolumns\"/>  <rsb:push op=\"dynamodbadoProviderOperationCaller\" />  </rsb:script>");
// Table listing, routed to the provider caller with operationName listtables.
table.Put("SYS_TABLES.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_tables\" description=\"Lists the available tables.\">    <attr name=\"Id\" />    <attr name=\"SchemaName\" />    <attr name=\"CatalogName\" />    <attr name=\"TableName\" desc=\"The name of the table.\" />    <attr name=\"TableType#\" desc=\"The type of of the table.\" />  </rsb:info>    <rsb:set attr=\"operationName\" value=\"listtables\"/>  <rsb:push op=\"dynamodbadoProviderOperationCaller\" /></rsb:script>");
// Schema generation: points the get, merge, post and delete operations of the input at the
// provider caller, then calls coreCreateSchema and pushes its results; output goes to FileName, or
// to FileStream or Base64 FileData when no file name is set.
table.Put("CREATESCHEMA.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table or view.\">    <input  name=\"TableName\"      desc=\"The name of the table or view.\" required=\"True\"/>    <input  name=\"FileName\"       desc=\"The full file path and name of the schema to generate. If not set, the FileData output is used instead. Ex : 'C:\\\\Users\\\\User\\\\Desktop\\\\table.rsd'\" />    <input   name=\"FileStream\"   desc=\"An instance of an output stream where file data is written to. Only used if FileName is not set.\"                streamoutput=\"true\"                       />    <output name=\"Result\"         desc=\"Returns Success or Failure.\"/>    <output name=\"FileData\"       desc=\"The generated schema encoded in Base64. Only returned if FileName is not set.\" />  </rsb:info>  <rsb:set attr=\"_input.getop\" value=\"dynamodbadoProviderOperationCaller\"/>  <rsb:set attr=\"_input.mergeop\" value=\"dynamodbadoProviderOperationCaller\"/>  <rsb:set attr=\"_input.postop\" value=\"dynamodbadoProviderOperationCaller\"/>  <rsb:set attr=\"_input.deleteop\" value=\"dynamodbadoProviderOperationCaller\"/>      <rsb:call op=\"coreCreateSchema\">    <rsb:push/>  </rsb:call></rsb:script>");
// Table creation: sets the input operation name to DynamoDBCreateTable, calls the provider caller
// and pushes its output item; BillingMode defaults to PROVISIONED and both capacity units default
// to 5.
table.Put("CREATETABLE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">    <rsb:info title=\"CreateTable\" description=\"Creates a table in DynamoDB.\">    <input name=\"TableName\"             required='true'                                                   desc='The name of the table to create. A minimum of 3 characters and maximum of 255 characters are allowed.' />    <input name=\"PartitionKeyName\"      required='true'                                                   desc='The name of the partition key for the table.' />    <input name=\"PartitionKeyType\"      required='true'           values='S,N,B'                          desc='The type of the partition key for the table.' />    <input name=\"SortKeyName\"                                                                             desc='The name of the sort key for the table.' />    <input name=\"SortKeyType\"                                     values='S,N,B'                          desc='The type of the sort key for the table.' />    <input name=\"BillingMode\"           default='PROVISIONED'     values='PROVISIONED,PAY_PER_REQUEST'    desc='Controls how you are charged for read and write throughput and how you manage capacity.' />    <input name=\"ReadCapacityUnits\"     default='5'                                                       desc='The maximum number of strongly consistent reads consumed per second before DynamoDB returns a ThrottlingException.' />    <input name=\"WriteCapacityUnits\"    default='5'                                                       desc='The maximum number of writes consumed per second before DynamoDB returns a ThrottlingException.' />       <output name=\"Success\"        desc=\"This value shows whether the operation was successful or not.\"  />          </rsb:info>    <rsb:set attr=\"_input.operationname\" value=\"DynamoDBCreateTable\"/>    <rsb:call op=\"dynamodbadoProviderOperationCaller\" out=\"toout\">    <rsb:push item=\"toout\" />  </rsb:call></rsb:script>");
// Hidden script that activates a product key through coreInstallLicense.
table.Put("SYS_ACTIVATELICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
// Hidden script that clears cached metadata through coreClearMetadataCache, optionally narrowed by
// CacheType and Name.
table.Put("SYS_CLEARMETADATACACHE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </rsb:info>  <rsb:push op=\"coreClearMetadataCache\"/></rsb:script>");
// Hidden script that installs a trial license through the same coreInstallLicense operation as
// activation, taking name, email and file location.
table.Put("SYS_INSTALLTRIALLICENSE.RSB", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </rsb:info>  <rsb:push op=\"coreInstallLicense\"/></rsb:script>");
// Metadata only, with no operation: declares NextPageToken as an extension column of up to 255
// characters.
table.Put("SYS_EXTENSIONCOLUMNS.RSD", "<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns/rsbscript/2\">  <rsb:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </rsb:info></rsb:script>");
}
#endregion
}
/// <summary>
/// Returns null for a null or empty name or for a name missing from this instance's table. The name
/// is upper-cased with the invariant culture, so sys_tables.rsd becomes SYS_TABLES.RSD and matches,
/// while SYS_TABLES without the extension does not.
/// </summary>
public string GetScript(string name){
string result=null;if(string.IsNullOrEmpty(name))return result;string key=name.ToUpperInvariant();if(scripts.ContainsKey(key)){result=scripts.Get(key);}
return result;}
/// <summary>
/// True exactly when GetScript finds a script, so null, empty and unknown names all give false.
/// </summary>
public bool HasScript(string name){
bool result=(this.GetScript(name)!=null);return result;}
/// <summary>
/// Copies the keys into an array sized by the table's count; names come back in their stored
/// upper-case form, and an instance from an unknown provider yields an empty array.
/// </summary>
public string[] GetScriptNames(){KeyEnumerator keys=scripts.GetKeySnapshot();string[] names=new string[scripts.GetCount()];int index=0;while(keys.HasNext()){names[index++]=(string)keys.Next();}
string[] result=names;return result;}
/// <summary>
/// Shortcut for the DynamoDB provider, the one entry the static constructor registers.
/// </summary>
static public ProviderScripts GetDefault(){
ProviderScripts result=ProviderScripts.GetProvider("AmazonDynamoDB");return result;}
/// <summary>
/// Each call makes a new instance. A null name throws, since ToUpper is called on it directly; a
/// name not in the map leaves the instance with its own empty table.
/// </summary>
static public ProviderScripts GetProvider(string name){
string key=name.ToUpper();ProviderScripts provider=new ProviderScripts();if(ProviderScripts.providers.ContainsKey(key)){provider.scripts=ProviderScripts.providers.Get(key);}
ProviderScripts result=provider;return result;}
}
}
