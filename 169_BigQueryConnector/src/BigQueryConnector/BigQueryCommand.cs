/*
 * Turns the request's Operation argument into an activity object, runs it through the connection
 * context, and gathers response details for the caller. Initialize builds the arguments, picks the
 * activity, fills in project and dataset defaults, then runs it. ProcessResponse is called back
 * with each response record and stores error and job details in instance fields. FlushRows reads
 * those fields to write one status row when ContinueOnError is set. Static helpers resolve
 * project, billing and dataset values, page through project, dataset, table and procedure lists,
 * filter table types, and name temporary datasets.
 */
using System;
using System.Security.Cryptography;


namespace BigQueryConnector {
/// <summary>
/// TableTypes holds the five table kinds that ParseAllowedTableTypes accepts; any other name is
/// rejected.
/// </summary>
internal class BigQueryCommand : IBigQueryActivity,ICommandHost{public static string[] TableTypes;

public IBigQueryActivity Operation;public string Action;public ConnectionContext Context;

protected internal ConfigRecord Arguments;protected internal ResultSource ResultReader;protected internal PageBuffer ValueFormatter;protected internal SchemaReader ConnectionWrapper;protected internal SqlParser Query;protected internal ParameterSet QueryParameters;protected internal int Behavior;

/// <summary>
/// ProcessResponse fills InsertedJobId, JobLocation and AffectedRows from a successful job
/// response, and FlushRows writes them out. PendingAction, Region and RequestJobId come from the
/// first error response only.
/// </summary>
protected internal string AffectedRows;protected internal string InsertedJobId;protected internal string JobLocation;protected internal string PendingAction;protected internal string Region;protected internal string RequestJobId;

protected internal QueryTranslator ConnectionRegistry=new QueryTranslator();protected internal ConnectionCore Connection=null;

/// <summary>
/// ContinueOnError makes Initialize record a failure and write a status row instead of throwing.
/// UsesJobInsert turns on the capture of job reference and affected-row values in ProcessResponse.
/// </summary>
protected internal bool Handled=false;protected internal bool UsesJobInsert=false;protected internal bool ContinueOnError=false;    



private static string[] ErrorMessagePaths;


/// <summary>
/// Fills TableTypes and the two path lists that CreateArguments passes to StringUtils.DR on every
/// argument build.
/// </summary>
private static string[] ErrorCodePaths;static BigQueryCommand() {TableTypes=new string[]{"TABLE","EXTERNAL","SNAPSHOT","VIEW","MATERIALIZED_VIEW"};ErrorMessagePaths=new string[]{"/json/error/message","/json/error_description"};ErrorCodePaths=new string[]{"/json/error/code","/json/error"};}
public string GetEmptyText()
{string text="";

return text;}

/// <summary>
/// Stores a JobAuditor in the context under "bigqueryaudit". It uses "QUERY UNKNOWN" as the query
/// text when the context holds no query parser. CreateArguments calls this, so each argument build
/// replaces the audit entry.
/// </summary>
public static void WriteAudit(ConnectionCore connection,ConnectionContext context,ConfigRecord arguments,SqlParser query)
{int auditLimit=StringUtils.Bs(arguments.qV("AuditLimit"),1000);

JobAuditor auditor=new JobAuditor(connection.Kw(),arguments.qV("AuditMode"),auditLimit);

bool noQuery=query==null;

if(noQuery){auditor.SetQuery("QUERY UNKNOWN");}

else{auditor.SetQuery(query.h());}

context.da("bigqueryaudit",auditor);}

/// <summary>
/// Reads the connection from the context again rather than the Connection field, then passes it the
/// verb and the operation label before the activity runs.
/// </summary>
private void SetRequestMethod(string operationName,string method)
{
ConnectionCore connection=(ConnectionCore)Context.qM("connection");
connection.X(method,operationName);
}
/// <summary>
/// The order is needed: Context, Connection, the schema adapter, query, parameters and Behavior
/// must all be set before CreateArguments runs. CreateArguments reads the same context keys and
/// writes the audit entry.
/// </summary>
public 
void Initialize(ConnectionContext context)
{
Context=context;

Connection=(ConnectionCore)context.qM("connection");
ConnectionWrapper = new ConnectionAdapter(Connection);
ConnectionRegistry.SetSchemaProvider(ConnectionWrapper);

Query=(SqlParser)context.qM("query");
QueryParameters=(ParameterSet)context.qM("parameters");

Behavior=(int)context.qM("behavior");
Arguments=CreateArguments(context,true);

// In bulk mode the dataset, project and partition operations are not matched. Any other non-empty
// name then reaches the bulk branch, where it is cleared and sent to BigQueryInsertCommand.
// Outside bulk mode an unmatched name throws "has not been mapped".
bool bulkMode=DbTypeMapper.c(Context);
string operationName=StringUtils.BP(Arguments.qV("Operation"),"");

if(StringHelper.I(operationName,"googleauthGetOAuthAccessToken"))
{
ApplyDefaults(Arguments,null,null);

Operation=new OAuthTokenOperation();

Handled=true;
}

else if(StringHelper.I(operationName,"googleauthGetUserAuthorizationURL"))
{
ApplyDefaults(Arguments,null,null);

Operation=new AuthorizationUrlBuilder();

Handled=true;
}

else if(!bulkMode && StringHelper.I(operationName,"googlebigqueryDatasetsList"))
{
ApplyDefaults(Arguments,null,null);

Operation=new DatasetListOperation();
// When the DataProjectId check passes, the dataset listing runs once per project, with that
// project's id and All="true". It then returns and skips the shared execution path. Otherwise it
// falls through and runs once below.
if(StringUtils.bJ(Arguments.qV("DataProjectId")))
{
SetCursor<NamedItem> projects = ListProjects(Context,Arguments).N();
try
{
while(projects.MoveNext())
{
NamedItem project=projects.Current;

{Arguments.dV("DataProjectId",project.Id);
Arguments.dV("All","true");

Context.ax(Operation,Arguments,this);}
}
}
finally
{
if (projects != null)
{
projects.Dispose();
}
}
return;
}
}

else if(!bulkMode && StringHelper.I(operationName,"googlebigqueryProjectsList"))
{
ApplyDefaults(Arguments,null,null);

Operation=new ListProjectsJob();
}

else if(StringHelper.I(operationName,"googlebigqueryTablesList"))
{
ApplyDefaults(Arguments,null,null);

Operation=new ListTablesOperation();
}

else if(!bulkMode && StringHelper.I(operationName,"googlebigqueryPartitionsList"))
{


Operation=new BigQuerySchemaLoader();
}

else if(!bulkMode && StringHelper.I(operationName,"googlebigqueryPartitionsValues"))
{


Operation=new SchemaImporter();}

else if(StringHelper.I(operationName,"googlebigqueryTablesDelete"))
{
ApplyDefaults(Arguments,null,null);

// The HTTP verb must be registered on the connection before the activity is created and run.
SetRequestMethod("DeleteTable",HttpVerbs.w);

Operation=new DeleteTableOperation();

Handled=true;
}

else if(StringHelper.I(operationName,"googlebigqueryJobsInsert"))
{
ApplyDefaults(Arguments,null,null);

SetRequestMethod("InsertJob",HttpVerbs.E);

Operation=new BigQueryInsertJob();
Handled=true;
}

else if(StringHelper.I(operationName,"googlebigqueryJobsInsertLoad"))
{
ApplyDefaults(Arguments,null,null);

SetRequestMethod("InsertLoadJob",HttpVerbs.E);

Operation=new BigQueryLoadJob();

Handled=true;
}

else if(StringHelper.I(operationName,"googlebigqueryJobsCancel"))
{
ApplyDefaults(Arguments,null,null);

SetRequestMethod("CancelJob",HttpVerbs.h);

Operation=new JobCancelCommand();

Handled=true;
}

else if(StringHelper.I(operationName,"googlebigqueryJobsGet"))
{
ApplyDefaults(Arguments,null,null);

Operation=new BigQueryGetJob();

Handled=true;
}

else if(bulkMode && !operationName.Equals(""))
{Arguments.dV("Operation","");

Context.dj(new BigQueryInsertCommand(),Arguments);
}

else if(!operationName.Equals(""))
{throw BigQueryMessages.CreateException("GoogleBigQueryAdoCore","The operation {0} has not been mapped.",new object[]{operationName});
}
// Dataset create and delete statements skip the Operation path. The project id comes from the
// connection when the argument check and the connection check allow it. The early return also
// skips Action, the DatasetId default, OnBeforeExecute and the error handling.
if(Query!=null&&(Query.k() is CreateDatasetRequest||Query.k() is DeleteDatasetRequest))
{if(StringUtils.bJ(Arguments.qV("ProjectId")) && !StringUtils.bJ(Connection.Sj()))
{Arguments.dV("ProjectId",Connection.Sj());}Context.dj(new DatasetJob(),Arguments);return;
}
Action=StringUtils.BP(Arguments.qV("Action"),"");
// Fills DatasetId from the connection's value, depending on the checks on both values.
if(StringUtils.bJ(Arguments.qV("DatasetId")) && !StringUtils.bJ(Connection.SR()))
{Arguments.dV("DatasetId",Connection.SR());}OnBeforeExecute();if(Operation==null)
{return;
}
bool failed=false;
string failure = null;
try
{
Context.ax(Operation,Arguments,this);
}
catch(Exception ex)
{
// An error is swallowed only when the PendingAction check passes and ShouldSwallowError agrees;
// the base class returns false. ContinueOnError records the message for FlushRows. Otherwise a
// BigQueryException is rethrown with its stack, and any other exception is wrapped.
if(!StringUtils.bJ(PendingAction) && ShouldSwallowError())
{
return;
}
if(ContinueOnError)
{
failed=true;
failure=StringUtils.sA(ex);
}
else
{
if(ex is BigQueryException)
{
throw;
}
else
{
throw new BigQueryException("GoogleBigQuery","Could not execute query: " + StringUtils.sA(ex),ex);
}
}
}
// Runs after success or a recorded failure, but not when an exception escapes or is swallowed.
RetrySettings.RemoveFrom(Context);
if(ContinueOnError)
{
FlushRows(failed,failure);
}}
/// <summary>
/// Starts from context.YM, adds context.Yi when includeParameters is true, applies the error paths
/// and parameter normalising, then writes the audit entry.
/// </summary>
public static ConfigRecord CreateArguments(ConnectionContext context,bool includeParameters)
{ConfigRecord arguments=context.YM();if(includeParameters)
{arguments.Yw(context.Yi());
}
StringUtils.DR(arguments,ErrorMessagePaths,ErrorCodePaths);

ParameterNormalizer.t(context,arguments);

WriteAudit((ConnectionCore)context.qM("connection"),context,arguments,(SqlParser)context.qM("query"));

return arguments;}

/// <summary>
/// Returns null when there is no restriction; IsBaseTableType and IsViewType treat null as allowing
/// all types. Example: "table,view" becomes {TABLE, VIEW}, while "table,foo" throws on FOO.
/// </summary>
public static NameMap<string,string> ParseAllowedTableTypes(ConfigRecord arguments)
{string allowed=arguments.qV("AllowedTableTypes");if(!StringUtils.bJ(allowed))
{NameMap<string,string> types=new NameMap<string,string>();
string[] parts=StringUtils.lv(allowed,",");
foreach (string part in parts)
{
string type=part.ToUpper();
if(StringUtils.Bw(TableTypes,type)==-1)
{
throw new BigQueryException("GoogleBigQuery","Table type " + type + " is invalid or not supported.");
}
types.X(type,type);
}
return types;
}
return null;}

public static void ApplyDefaults(ConfigRecord arguments,string projectId,string datasetId)
{ResolveProjectAndDataset(arguments,projectId,datasetId,false);
}
/// <summary>
/// Without override, an empty data project takes billingProject, or projectId if billing is also
/// empty. An empty billing project then takes the original data project, or projectId. Example:
/// data empty, billing "b", projectId "p" gives data "b" and billing "b". Data "d", billing empty
/// gives billing "d". The emptiness flags are read before any change.
/// </summary>
public static void ResolveProjectAndDataset(ConfigRecord arguments,string projectId,string datasetId,bool overrideValues)
{string dataProject=arguments.qV("DataProjectId");
string billingProject=arguments.qV("BillingProjectId");
string dataset=arguments.qV("DatasetId");

bool noBilling=StringUtils.bJ(billingProject);
bool noDataProject=StringUtils.bJ(dataProject);

if(overrideValues)
{
dataProject=StringUtils.BP(projectId,dataProject);
dataset=StringUtils.BP(datasetId,dataset);
}
else{

if(noDataProject)
{
dataProject=(noBilling ? projectId : billingProject);
}

if(StringUtils.bJ(dataset) && !StringUtils.bJ(datasetId))
{dataset=datasetId;
}
}
if(noBilling)
{
billingProject=(noDataProject ? projectId : dataProject);
}

arguments.dV("DataProjectId",dataProject);
arguments.dV("BillingProjectId",billingProject);
arguments.dV("DatasetId",dataset);}

public void ProcessResponse(ConfigRecord response)
{



// Only the first error response is recorded; later errors fall through to the normal branches
// below.
if(PendingAction==null && StringUtils.Bv(response.qV("@iserror"),false))
{
PendingAction=response.qV("Action");
Region=response.qV("Region");
RequestJobId=response.qV("JobId");
}

else if(!ShouldProcessResponse(response))
{
response.qZ(null);
}

else
{






if(UsesJobInsert)
{
string jobId=response.qV("jobReference_jobId");
string location=response.qV("jobReference_location");

if(!StringUtils.bJ(jobId))
{
InsertedJobId=jobId;
JobLocation=location;
}

string affected=response.qV("AffectedRows");

// An empty AffectedRows returns early and skips Context.YF. Job id and location are still kept.
if(StringUtils.bJ(affected))
{
return;
}

AffectedRows=affected;

Context.BZ("@affectedrows",affected);
}
Context.YF();
}
}
protected internal 
virtual bool ShouldProcessResponse(ConfigRecord response)
{
bool result=true;
return result;
}
protected internal 
virtual void OnBeforeExecute()
{}

/// <summary>
/// Spins until Clock.v passes start plus delay, calling StringUtils.Q with the wait object and 50
/// on each pass. The delay is in Clock.v units.
/// </summary>
public static void Pause(object waitObject,int delay)
{
long until=Clock.v()+delay;
while(Clock.v()<until)
{
StringUtils.Q(waitObject,50,true);
}
}

public void FlushRows(bool failed,string error)
{

BigQueryService service=Connection.Kw();
try
{
service.W();
}
catch(Exception e)
{throw new BigQueryException("BulkRowsManager",StringUtils.sA(e),e);
}


// Status columns come first: a success or failure flag, a code, a message and two detail values. A
// streaming InsertStrategy then adds one empty value, and any other strategy adds job id and
// location. So rows have six or seven values.
RowValues row=(failed) ? CreateErrorRow("Batch DML insert failed",error) : CreateSuccessRow("CREATED",AffectedRows);

if("streaming".Equals(Arguments.qV("InsertStrategy")))
{row.Add("");
}
else
{
row.Add(InsertedJobId);
row.Add(JobLocation);
}
try
{
service.E(BigQueryService.d,row);
}
catch(Exception e)
{throw new BigQueryException("BulkRowsManager",StringUtils.sA(e),e);
}

}
protected internal 
virtual bool ShouldSwallowError()
{
bool result=false;
return result;
}

/// <summary>
/// Gives "True", "0", "Success", the status and the affected count. CreateErrorRow puts "False",
/// "400", message, details and "0" in the same five positions.
/// </summary>
public static RowValues CreateSuccessRow(string status,string affectedRows)
{
RowValues row=new RowValues();
row.Add("True");
row.Add("0");
row.Add("Success");
row.Add(status);
row.Add(affectedRows);

RowValues result=row;

return result;}

public static RowValues CreateErrorRow(string message,string details)
{
RowValues row=new RowValues();
row.Add("False");
row.Add("400");
row.Add(message);
row.Add(details);
row.Add("0");

RowValues result=row;

return result;}

/// <summary>
/// Requests pages with PageToken, starting from null, and all="false". The next token is read from
/// the first row only when the PerformConnectionTest check passes; otherwise one page is fetched.
/// The caller's arguments are changed in place.
/// </summary>
internal static ConditionBatch<NamedItem> ListProjects(ConnectionContext context,ConfigRecord arguments)
{string pageToken=null;
ConditionBatch<NamedItem> projects=new ConditionBatch<NamedItem>();
string connectionTest=arguments.qV("PerformConnectionTest");
while(true)
{
arguments.dV("PageToken",pageToken);
arguments.dV("all","false");
ConfigRecord[] rows = context.dP(new ListProjectsJob(),arguments);
if(rows.Length > 0 && StringUtils.bJ(connectionTest))
{pageToken=rows[0].qV("List_NextPageToken");
}
else
{
pageToken=null;
}
foreach (ConfigRecord row in rows)
{
projects.Add(new NamedItem(row.qV("ProjectReference_ProjectId"),row));
}
if(StringUtils.bJ(pageToken))
{
return projects;
}}}

internal static ConditionBatch<NamedItem> ListDatasets(ConnectionContext context,ConfigRecord arguments,string projectId)
{string pageToken=null;
ConditionBatch<NamedItem> datasets=new ConditionBatch<NamedItem>();
string connectionTest=arguments.qV("PerformConnectionTest");
while(true)
{
arguments.dV("PageToken",pageToken);
arguments.dV("all","false");
// DataProjectId is overwritten on the caller's record for each page.
arguments.dV("DataProjectId",projectId);
ConfigRecord[] rows = context.dP(new DatasetListOperation(),arguments);
if(rows.Length > 0 && StringUtils.bJ(connectionTest))
{pageToken=rows[0].qV("List_NextPageToken");
}
else
{
pageToken=null;
}
foreach (ConfigRecord row in rows)
{
datasets.Add(new NamedItem(row.qV("datasetReference_datasetId"),row));
}
if(StringUtils.bJ(pageToken))
{
return datasets;
}}}

internal static ConditionBatch<NamedItem> ListTables(ConnectionContext context,ConfigRecord arguments,string projectId,string datasetId,bool includeTables,bool includeViews)
{NameMap<string,string> allowed=ParseAllowedTableTypes(arguments);
string pageToken=null;
ConditionBatch<NamedItem> tables=new ConditionBatch<NamedItem>();
bool useLegacySql=StringUtils.Bv(arguments.qV("UseLegacySQL"),false);
string connectionTest=arguments.qV("PerformConnectionTest");
while(true)
{
// The key is spelled "DataProjectID" here, unlike "DataProjectId" elsewhere.
arguments.dV("DataProjectID",projectId);
arguments.dV("DatasetId",datasetId);
arguments.dV("PageToken",pageToken);
ConfigRecord[] rows = context.dP(new ListTablesOperation(),arguments);
if(rows.Length > 0 && StringUtils.bJ(connectionTest))
{pageToken=rows[0].qV("List_NextPageToken");
}
else
{
pageToken=null;
}
foreach (ConfigRecord row in rows)
{string type=row.qV("type");

bool isView=IsViewType(type,allowed);
// A row is kept if it is an allowed base table while tables are wanted, or an allowed view while
// views are wanted.
bool include=(includeTables ? IsBaseTableType(type,allowed) : false) || (includeViews ? isView : false);

// A VIEW is kept only when its view_useLegacySql value agrees with UseLegacySQL. A
// MATERIALIZED_VIEW is kept only when UseLegacySQL is false.
if(include && isView)
{
if("VIEW".Equals(type))
{
include=(useLegacySql == StringUtils.Bv(row.qV("view_useLegacySql"),true));
}
else
{include=!useLegacySql;
}
}

if(include)
{
tables.Add(new NamedItem(row.qV("tableReference_tableId"),row));
}
}

if(StringUtils.bJ(pageToken))
{
return tables;
}
}
}

internal static ConditionBatch<NamedItem> ListProcedures(ConnectionContext context,ConfigRecord arguments,string projectId,string datasetId)
{string pageToken=null;
ConditionBatch<NamedItem> procedures=new ConditionBatch<NamedItem>();
while(true)
{
arguments.dV("DataProjectID",projectId);
arguments.dV("DatasetId",datasetId);
arguments.dV("PageToken",pageToken);
arguments.dV("Filter","routineType:PROCEDURE");
ConfigRecord[] rows = context.dP(new ListRoutinesJob(),arguments);
// Unlike the other listings, the page token is always followed, with no PerformConnectionTest
// gate; only routines of PROCEDURE type are requested.
if(rows.Length > 0)
{pageToken=rows[0].qV("List_NextPageToken");
}
else
{
pageToken=null;
}
foreach (ConfigRecord row in rows)
{
procedures.Add(new NamedItem(row.qV("routineReference_routineId"),row));
}
if(StringUtils.bJ(pageToken))
{
return procedures;
}}}

/// <summary>
/// Returns the dataset id, not a table name. Example: TempTableDataset "tmp" with region "us-east1"
/// gives "tmp_us_east1". Arguments are copied into a fresh record, so the caller's record is left
/// unchanged.
/// </summary>
public static string CreateTempTable(ConnectionContext context,ConfigRecord arguments,string projectId,string region,bool setExpiration)
{string datasetId=arguments.qV("TempTableDataset") + "_" + region.Replace("-","_");

ConfigRecord tempArguments=context.YM();

StringUtils.Wk(arguments,tempArguments,false);

tempArguments.dV("DataProjectId",projectId);
tempArguments.dV("DatasetId",datasetId);
tempArguments.dV("Region",region);
if(setExpiration)
{tempArguments.dV("SetExpiration","true");
}
context.dP(new TempDatasetQueryHandler(),tempArguments);return datasetId;}

/// <summary>
/// FixedTempTableName, when set, takes priority over a generated prefix plus "_" plus
/// StringUtils.D().
/// </summary>
public static string GetTempTableName(ConfigRecord arguments,string prefix)
{string fixedName=arguments.qV("FixedTempTableName");

if(!StringUtils.bJ(fixedName))
{
return fixedName;
}
return StringUtils.BP(prefix,"") + "_" + StringUtils.D();
}

/// <summary>
/// Keys the reader by data project and dataset and passes it the PrimaryKeyIdentifiers argument.
/// </summary>
public static PartitionReader BuildTableKey(ConfigRecord arguments)
{PartitionReader key=new PartitionReader(arguments.qV("DataProjectId"),arguments.qV("DatasetId"));

key.f(arguments.qV("PrimaryKeyIdentifiers"));

return key;
}

public static bool IsBaseTableType(string type,NameMap<string,string> allowed)
{bool result=((type.Equals("TABLE") || type.Equals("EXTERNAL") || type.Equals("SNAPSHOT")) && (allowed == null || allowed.ContainsKey(type)));

return result;}

public static bool IsViewType(string type,NameMap<string,string> allowed)
{bool result=((type.Equals("VIEW") || type.Equals("MATERIALIZED_VIEW")) && (allowed == null || allowed.ContainsKey(type)));

return result;
}

/// <summary>
/// Anything but VIEW, MATERIALIZED_VIEW and EXTERNAL counts as native, including TABLE, SNAPSHOT
/// and unknown names.
/// </summary>
public static bool IsNativeTable(string type)
{bool result=(!type.Equals("VIEW") && !type.Equals("MATERIALIZED_VIEW") && !type.Equals("EXTERNAL"));return result;}
}

/// <summary>
/// Pairs a listed item's id with its full response row, so callers keep every field the listing
/// returned.
/// </summary>
internal sealed class NamedItem
{public readonly string Id;public readonly ConfigRecord Data;

public NamedItem(string id,ConfigRecord data)
{this.Id=id;

Data=data;}

}
}
