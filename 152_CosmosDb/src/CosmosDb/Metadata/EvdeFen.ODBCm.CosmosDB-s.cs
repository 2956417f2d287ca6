/*
 * Declares byte sinks and connector setup for a document-database query layer. StreamSink passes
 * writes straight to an underlying stream, and GuardedSink collects writes in an in-memory buffer
 * without letting connector errors escape. ConnectorSetup's static constructor fills shared
 * option, type and function tables once, before any of its static members are first used.
 * BuildChain then links the query stages for one request, and JoinRewriteRule adds a conditional
 * step in front of the base rewrite.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace CosmosDb.Metadata
{
/// <summary>
/// Write-only sink: every capability query except CanWrite answers false, and reads and Position
/// report -1 rather than touching the stream.
/// </summary>
internal class StreamSink:IByteSink,IWritableStream{
private System.IO.Stream stream=null;
public bool CanSeek(){
bool result=false;return result;
}
public bool CanRead(){
bool result=false;return result;
}
public bool CanWrite(){
bool result=true;return result;
}
public bool IsClosed(){
bool result=false;return result;
}
public bool CanTimeout(){
bool result=false;return result;
}
public void SetPosition(long position,SeekMode mode){}
public int Read(byte[] buffer){
int result=-1;return result;
}
public int ReadRange(byte[] data,int offset,int count){
int result=-1;return result;
}
/// <summary>
/// Delegates to WriteRange over the whole array, so both write paths reach the stream through the
/// same call.
/// </summary>
public void Write(byte[] data){
WriteRange(data,0,data.Length);
}
public void WriteRange(byte[] data,int offset,int count){
stream.Write(data,offset,count);
}
public void SetLength(long value){}
public void SetOffset(long value){}
public void SetTimeout(int timeout){}
public void Reset(){}
/// <summary>
/// Close and Flush go to the wrapped stream, while the seek, length, offset, timeout and reset
/// setters do nothing.
/// </summary>
public void Close(){
stream.Close();
}
public void Flush(){
stream.Flush();
}
public long Position(){
long result=-1;return result;
}
}
/// <summary>
/// Same read-side answers as StreamSink, but bytes go to a private BufferWriter instead of a
/// stream.
/// </summary>
internal class GuardedSink:IByteSink,IWritableStream{
public bool CanSeek(){
bool result=false;return result;
}
public bool CanRead(){
bool result=false;return result;
}
public bool CanWrite(){
bool result=true;return result;
}
public bool IsClosed(){
bool result=false;return result;
}
public bool CanTimeout(){
bool result=false;return result;
}
public void SetPosition(long position,SeekMode mode){}
public int Read(byte[] buffer){
int result=-1;return result;
}
public int ReadRange(byte[] data,int offset,int count){
int result=-1;return result;
}
/// <summary>
/// A ConnectorException from the buffer is caught and dropped, so a failed write does not reach the
/// caller and the data from that call may be missing from the buffer.
/// </summary>
public void Write(byte[] data){
try{
buffer.m(data);
}catch(ConnectorException){
}
}
public void WriteRange(byte[] data,int offset,int count){
try{
buffer.D(data,offset,count);
}catch(ConnectorException){
}
}
public void SetLength(long value){}
public void SetOffset(long value){}
public void SetTimeout(int timeout){}
/// <summary>
/// Reset is the only setter here with an effect; it goes to the buffer, while Close and Flush do
/// nothing.
/// </summary>
public void Reset(){
buffer.s();
}
public void Close(){
}
public void Flush(){
}
public long Position(){
long result=-1;return result;
}
/// <summary>
/// The text comes from the buffer, so ToString reflects whatever the writes above put into it.
/// </summary>
public override string ToString(){
string result=buffer.m();return result;
}
/// <summary>
/// Created with the sink and owned by it; nothing outside this class gets a reference to it.
/// </summary>
private BufferWriter buffer=new BufferWriter();

}
}
namespace CosmosDb.Metadata
{
internal class ConnectorSetup{
/// <summary>
/// Shared static tables; every caller in the process sees the entries added by the static
/// constructor below.
/// </summary>
public static Dictionary<string,Type> TypeMap=new Dictionary<string,Type>();
public static Dictionary<string,Type> ExtraTypes=null;
public static OptionStore Options=new OptionStore();
/// <summary>
/// Runs once per process before first use, so the options, parser and tables are filled before any
/// other member of this class can read them.
/// </summary>
static ConnectorSetup(){
Options.R((RAW)70,OptionParser.j("-ImplicitNaturalJoin, -RemoveDistinctIfColumnUnique"));
Options.R((RAW)162,(object)true);
Options.R((RAW)160,"*");
Options.R((RAW)121,(object)true);
Options.R((RAW)89,new JoinRewriteRule());
Options.R((RAW)130,(object)true);
Options.R((RAW)83,new string[]{"yyyy-MM-dd'T'HH:mm:ss.fff zzz"});
Options.R((RAW)108,(object)true);
Options.R((RAW)115,new string[]{"SUM","MIN","MAX","COUNT","DOCUMENT"});
Options.R((RAW)126,DefaultSettings.l);
Options.R((RAW)143,(object)true);
Options.R((RAW)54,(object)true);
Options.R((RAW)91,typeof(DocumentQueryPipeline));
Options.R((RAW)124,"WithPrecedence");
Options.R((RAW)55,typeof(UserDefinedFunctionProvider));
Options.R((RAW)62,(object)true);
Options.R((RAW)41,new string[]{"CreateSchema"});
// The parser is prepared with pC before being stored as an option and handed to QueryParser, so
// both see the same prepared instance.
SelectStatementParser parser=new SelectStatementParser();
parser.pC();
Options.R((RAW)46,parser);
QueryParser.V(parser);
// Keys are upper-case dotted names, and each maps to the Type that handles it.
TypeMap.s("MELMETRO.COREOPS.EXECOPERATION",typeof(ExecuteOperation));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.MULTITHREADCUD",typeof(SqlQueryExecutor));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.MULTITHREADSELECT",typeof(ContinuationReader));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.SYSTABLES",typeof(CollectionTableReader));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.SYSTABLECOLUMNS",typeof(DocumentColumnReader));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.SYSSCHEMAS",typeof(DatabaseListReader));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.SYSSPS",typeof(StoredProcedureReader));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.SYSSPPARAMS",typeof(StoredProcedureParameterReader));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.COSMOSDBEXECUTESP",typeof(StoredProcedureRequestBuilder));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.TESTCONNECTION",typeof(DatabasePingReader));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.COSMOSDBCREATESCHEMA",typeof(FileStreamHandler));
TypeMap.s("MELMETRO.COSMOSDBADOOPS.EXECUTEOPERATION",typeof(OperationRouter));
// Registers each supported scalar function by name, together with the numeric values its
// FunctionDefinition constructor takes.
FunctionRegistry.s(new FunctionDefinition("ABS",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("CEILING",11,1,1,false));
FunctionRegistry.s(new FunctionDefinition("FLOOR",11,1,1,false));
FunctionRegistry.s(new FunctionDefinition("EXP",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("LOG",8,1,2,false));
FunctionRegistry.s(new FunctionDefinition("LOG10",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("ROUND",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("TRUNC",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("SQRT",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("SQUARE",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("POWER",12,2,2,false));
FunctionRegistry.s(new FunctionDefinition("SIGN",11,1,1,false));
FunctionRegistry.s(new FunctionDefinition("ACOS",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("ASIN",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("ATAN",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("ATN2",8,2,2,false));
FunctionRegistry.s(new FunctionDefinition("COS",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("COT",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("DEGREES",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("PI",8,0,0,false));
FunctionRegistry.s(new FunctionDefinition("RADIANS",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("SIN",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("TAN",8,1,1,false));
FunctionRegistry.s(new FunctionDefinition("IS_ARRAY",3,1,1,false));
FunctionRegistry.s(new FunctionDefinition("IS_BOOL",3,1,1,false));
FunctionRegistry.s(new FunctionDefinition("IS_NULL",3,1,1,false));
FunctionRegistry.s(new FunctionDefinition("IS_NUMBER",3,1,1,false));
FunctionRegistry.s(new FunctionDefinition("IS_OBJECT",3,1,1,false));
FunctionRegistry.s(new FunctionDefinition("IS_STRING",3,1,1,false));
FunctionRegistry.s(new FunctionDefinition("IS_DEFINED",3,1,1,false));
FunctionRegistry.s(new FunctionDefinition("IS_PRIMITIVE",3,1,1,false));
FunctionRegistry.s(new FunctionDefinition("LENGTH",11,1,1,false));
FunctionRegistry.s(new FunctionDefinition("CONCAT",16,2,10,false));
FunctionRegistry.s(new FunctionDefinition("SUBSTRING",16,3,3,false));
FunctionRegistry.s(new FunctionDefinition("STARTSWITH",3,2,2,false));
FunctionRegistry.s(new FunctionDefinition("ENDSWITH",3,2,2,false));
FunctionRegistry.s(new FunctionDefinition("CONTAINS",3,2,2,false));
FunctionRegistry.s(new FunctionDefinition("INDEX_OF",11,2,2,false));
FunctionRegistry.s(new FunctionDefinition("LEFT",16,2,2,false));
FunctionRegistry.s(new FunctionDefinition("RIGHT",16,2,2,false));
FunctionRegistry.s(new FunctionDefinition("LTRIM",16,1,1,false));
FunctionRegistry.s(new FunctionDefinition("RTRIM",16,1,1,false));
FunctionRegistry.s(new FunctionDefinition("LOWER",16,1,1,false));
FunctionRegistry.s(new FunctionDefinition("UPPER",16,1,1,false));
FunctionRegistry.s(new FunctionDefinition("REPLACE",16,3,3,false));
FunctionRegistry.s(new FunctionDefinition("REPLICATE",16,2,2,false));
FunctionRegistry.s(new FunctionDefinition("REVERSE",16,1,1,false));
FunctionRegistry.s(new FunctionDefinition("ARRAY_LENGTH",11,1,1,false));
FunctionRegistry.s(new FunctionDefinition("ARRAY_CONTAINS",3,2,3,false));
FunctionRegistry.s(new FunctionDefinition("ARRAY_CONCAT",16,2,10,false));
FunctionRegistry.s(new FunctionDefinition("ARRAY_SLICE",16,2,3,false));
}
/// <summary>
/// Builds a chain in which each stage receives the previous one and the returned stage is the
/// outermost; FilterStage is innermost and gets null as its inner stage.
/// </summary>
public static IAuthHost BuildChain(ConnectionSettings settings,QueryMode mode){
// When mode is QueryMode.p, notGrouped is false and the grouped branch runs: Filter, Projection,
// Sort, Group, Limit from inner to outer. Any other mode gives Filter, Projection, Sort, Limit,
// with no GroupStage.
bool notGrouped=!(mode==QueryMode.p);
if(!notGrouped){
IAuthHost filter=new FilterStage(settings,null);
IAuthHost projection=new ProjectionStage(settings,filter);
IAuthHost sort=new SortStage(settings,projection);
IAuthHost group=new GroupStage(settings,sort);
IAuthHost limit=new LimitStage(settings,group);
return limit;
}
IAuthHost filterStage=new FilterStage(settings,null);
IAuthHost projectionStage=new ProjectionStage(settings,filterStage);
IAuthHost sortStage=new SortStage(settings,projectionStage);
IAuthHost limitStage=new LimitStage(settings,sortStage);
return limitStage;
}
}
/// <summary>
/// Passes RewriteRuleBase.bop to the base constructor and only adds a conditional step before the
/// base rewrite.
/// </summary>
internal sealed class JoinRewriteRule:RewriteRuleBase{
public JoinRewriteRule():base(RewriteRuleBase.bop){}
public override int Rewrite(ConnectionSettings settings,RewriteContext context){
bool hasColumns=false;
// The cast below is only reached once the type check has passed, so a source of another kind skips
// the step without an exception.
bool skip=!(context.s().f() is DocumentSource);
if(!skip){
DocumentSource source=(DocumentSource)context.s().f();
// Checks for null before calling A on the result of ar, so a null value counts as having no
// columns and does not throw.
skip=source.ar()==null||!(source.ar().A()>0);
if(!skip){
hasColumns=true;
}
}
// n runs only when the source is a DocumentSource and ar().A() is above zero; for example, a count
// of 0 skips it.
skip=!hasColumns;
if(!skip){
n();
}
// The base rewrite runs in every case, and its result is returned unchanged.
int result=base.Rewrite(settings,context);return result;
}
}
}
