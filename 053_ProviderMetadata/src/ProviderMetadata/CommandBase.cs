/*
 * Prepares a provider command from an execution context. Initialize reads the connection, query
 * and properties, works out the table name, and lets subclasses create handlers and register
 * types. It then configures the connection handler. When the query passes the gating checks, it
 * either builds the translator request or throws for an unsupported statement kind.
 * BuildQueryRequest loads the table's column schema and gives the statement, columns, table name
 * and query kind to the optional translator. The static result and error paths are read during
 * Initialize, so a subclass that changes them must do so before calling base.Initialize, as
 * CoreCommand does.
 */
using System.Data;
using System.Data.Common;

namespace ProviderMetadata
{
internal abstract class CommandBase : gni
{
public ColumnSchema Fields = new ColumnSchema();
public string Delimiter="";
public virtual void Initialize(ExecutionContext context)
{
Request = context;
Connection = (IConnectionFacade) context.aT("connection");
Query = (SqlQuery) context.aT("query");
Properties = context.Jv();
StringHelper.rr(context.LJ(), Properties, false);
// The table name comes from the query's table when a query with a table exists, and from the
// "tablename" property otherwise.
TableName = Query == null || Query.t() == null ? Properties.ar("tablename") : Query.t().n();
// CreateHandlers runs before ConnectionHandler is tested below, so an override such as
// CoreCommand's can supply the handler that gets configured.
CreateHandlers();
this.RegisterTypes();
// A Settings value already present is kept; a new OperationSettings is created only when it is
// still null.
if (Settings == null)
{
Settings = new OperationSettings();
}
if (ConnectionHandler != null)
{
ConnectionHandler.Configure(Request, Connection, Properties);
}
// The statement kind is checked only when a query exists and neither Query.P() nor
// ConnectorUtil.aH(Request) holds; otherwise the translator is never prepared here.
if (Query != null && !Query.P() && !ConnectorUtil.aH(Request))
{
if (IsSupportedStatement(Query.O()))
{
BuildQueryRequest();
}
else
{
string[] args = new string[1];
args[0] = ConnectorUtil.aJ(Query.O());
throw ErrorFactory.P("Generic Core", 
"The SQL statement '{0}' is not supported.", args);
}
}
// Copies the "_op" value from Request.Lx() into the command's own properties.
Properties.Gv ("_op", Request.Lx().ar("_op"));
// These static path arrays are shared by every command, so the values in force at this moment are
// the ones applied.
StringHelper.S(Properties, CommandBase.ErrorMessagePaths, CommandBase.ErrorCodePaths, CommandBase.ResultPaths, CommandBase.ItemPaths, CommandBase.CursorPath, CommandBase.CountPaths, CommandBase.ContinuePaths, CommandBase.DefaultPath);
ResultCursor = Connection.Gc();
}
/// <summary>
/// Replaces Fields with the schema loaded for TableName. Without a translator, only the schema is
/// loaded.
/// </summary>
public virtual void BuildQueryRequest()
{
Fields = ConnectorUtil.U((ConnectionSettings) Connection, this.TableName);
if (this.Translator != null)
{
this.Translator.SetCommand(this.Query.t());
this.Translator.SetColumns(this.Fields);
this.Translator.SetTableName(this.Query.t().n());
this.Translator.SetQueryType(this.Query.O());
}
}
/// <summary>
/// The aggregates argument must be a KeyedList of FieldMapping, or the cast throws. Any format that
/// StringHelper.hJ matches with "xml" selects the XML builder; every other format selects JSON.
/// </summary>
public virtual string SerializeAggregates(object aggregates,string format)
{
ipC xmlBuilder = new ipC();
ipE jsonBuilder = new ipE();
bool isXml = StringHelper.hJ("xml", format);
KeyedList<string, FieldMapping> mappings = (KeyedList<string, FieldMapping>) aggregates;
EntryEnumerator keys = mappings.V();
while (keys.Ja())
{
FieldMapping mapping = mappings.h((string) keys.JD());
if (isXml)
{
xmlBuilder.t(mapping.GetPath(), mapping.GetValue());
}
else
{
// In JSON mode, a field whose "other:aggregate" entry StringHelper.Tm accepts is written with
// igR<igL>.E. Any other field gets the type ConnectorUtil.ig derives from the column's m() code.
if (!StringHelper.Tm(mapping.GetField().uL("other:aggregate")))
{
jsonBuilder.i(mapping.GetPath(), mapping.GetValue(), igR<igL>.E);
}
else
{
jsonBuilder.i(mapping.GetPath(), mapping.GetValue(), ConnectorUtil.ig(mapping.GetField().m(), igR<igL>.H));
}
}
}
string result = isXml ? xmlBuilder.ToString() : jsonBuilder.ToString();

return result;
}
/// <summary>
/// Returns true for SELECT, INSERT, UPDATE and DELETE, and false for every other kind.
/// </summary>
public virtual bool IsSupportedStatement(QueryKind kind)
{

bool supported;

switch (kind)
{
case QueryKind.SELECT:
case QueryKind.INSERT:
case QueryKind.UPDATE:
supported = true;
break;
default:
supported = kind == QueryKind.DELETE;
break;
}

bool result = supported;
return result;
}
/// <summary>
/// The settings are stored under "OpSettings" before the operation runs. A null sink takes the FH
/// path; otherwise Hc receives the sink.
/// </summary>
public void ApplyOperation(IRecordOperation operation,OperationContext row,IOperationSink sink,OperationSettings settings)
{
Request.Fk("OpSettings", settings);
if (sink == null)
{
Request.FH(operation, row);
}
else
{
Request.Hc(operation, row, sink);
}
}
/// <summary>
/// Stores the settings the same way as ApplyOperation, then returns the rows produced by FT.
/// </summary>
public OperationContext[] ExecuteOperation(IRecordOperation operation,OperationContext row,OperationSettings settings)
{
Request.Fk("OpSettings", settings);


OperationContext[] result = Request.FT(operation, row);
return result;
}
/// <summary>
/// DeleteCommand reads this list to report the count and rows of completed deletes.
/// </summary>
protected internal ItemList<OperationContext> PendingOperations = new ItemList<OperationContext>();
/// <summary>
/// Does nothing when no Registry is set.
/// </summary>
protected internal virtual void RegisterTypes()
{
if (Registry != null)
{
Registry.q(typeof(TableLoadStep), ResolverOptions.gx.XML);
Registry.q(typeof(gHH), ResolverOptions.gx.XML);
}
}
public virtual void CreateHandlers()
{
}
public ExecutionContext Request;
public IConnectionFacade Connection;
public SqlQuery Query;
public OperationContext Properties;
public OperationSettings Settings;
public string TableName;
public string ObjectId;
public string HttpMethod;
public string Path;
public FilterTranslator Translator;
public ConnectionBase ConnectionHandler;
public TypeRegistry Registry;
public ijg ResultCursor;
/// <summary>
/// Static, so when CoreCommand reassigns these, the change affects every command created
/// afterwards.
/// </summary>
protected internal static string[] ErrorMessagePaths = new string[]{"/json/error/message"};
protected internal static string[] ErrorCodePaths = new string[]{"/json/error/code"};
protected internal static string[] ResultPaths = null;
protected internal static string[] ItemPaths = null;
protected internal static string CursorPath = null;
protected internal static string[] CountPaths = null;
protected internal static string[] ContinuePaths = null;
protected internal static string DefaultPath = null;
}
}
