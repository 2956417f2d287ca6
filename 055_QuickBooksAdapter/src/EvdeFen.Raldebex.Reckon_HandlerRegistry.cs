/*
 * Defines request handlers that each run a fixed sequence on a RequestContext: Initialize,
 * sometimes ValidateRequest, then ProtocolHeader.WriteHeader on the inherited Connection and
 * Request, then an inherited operation. HandlerRegistry's static constructor maps uppercase
 * command keys to these handler types and fills a shared RequestOptions object with settings such
 * as date formats and special table names. BuildPipeline builds a QueryPlan chain in which each
 * stage wraps the one built before it.
 */
using System;
using System.Security.Cryptography;
using System.Reflection.Emit;
namespace QuickBooksAdapter {
internal class ProtocolHeader:QbRequestBase2
{
private static string Version="6.0";
private static string ProductTag="reckonadoops";
/// <summary>
/// Writes Version once to the connection, then writes Version and ProductTag to the request store
/// in that order; each handler calls this after Initialize and before its own operation.
/// </summary>
public static void WriteHeader(ConnectionInfo a,IStringStore d)
{
a.Xo("",Version);
d.QT("",Version);
d.QT("",ProductTag);
}
}
} namespace QuickBooksAdapter {
internal class AddHandler:QbWriteRequest,IRequestHandler
{
public void Execute(RequestContext a)
{
// The order is initialize, validate, write the header, then send.
Initialize(a);
ValidateRequest(a);
ProtocolHeader.WriteHeader(Connection,Request);
SendRequest (a);
}
public string GetTagName()
{
string v="";
return v;
}
}
} namespace QuickBooksAdapter {
internal class CloseConnectionHandler2:QbDisconnectRequest,IRequestHandler
{
public void Execute(RequestContext a)
{
// Closing skips initialization and the header and passes the context straight to CloseConnections.
CloseConnections(a);
}
public string GetTagName()
{
string v="";
return v;
}
}
} namespace QuickBooksAdapter {
internal class CreateReportSchemaHandler:ReportSchemaBuilder,IRequestHandler
{
public void CreateSchema(RequestContext a)
{
Initialize(a);
// This call on Connection comes after Initialize and before the header is written.
Connection.m(FUG.eit+","+FUG.c,"CreateReportSchema");
ProtocolHeader.WriteHeader(Connection,Request);
BuildReportSchema(a);
}
}
} namespace QuickBooksAdapter {
internal class DeleteHandler:SiF,IRequestHandler
{
public void Process(RequestContext a)
{
Initialize(a);
ValidateRequest(a);
ProtocolHeader.WriteHeader(Connection,Request);
u(a);
}
public string GetName()
{
string v="";
return v;
}
}
} namespace QuickBooksAdapter {
internal class ExecuteReportHandler:SiS,IRequestHandler
{
public void Process(RequestContext a)
{
// Unlike the add, delete, update, search and get-deleted handlers, this handler and the stored
// procedure handler skip ValidateRequest.
Initialize(a);
ProtocolHeader.WriteHeader(Connection,Request);
n(a);
}
public string GetName()
{
string v="";
return v;
}
}
} namespace QuickBooksAdapter {
internal class ExecuteStoredProcedureHandler:Sip,IRequestHandler
{
public void Process(RequestContext a)
{
Initialize(a);
ProtocolHeader.WriteHeader(Connection,Request);
s(a);
}
public string GetName()
{
string v="";
return v;
}
}
} namespace QuickBooksAdapter {
internal class GetDeletedHandler:Sil,IRequestHandler
{
public void Process(RequestContext a)
{
Initialize(a);
ValidateRequest(a);
ProtocolHeader.WriteHeader(Connection,Request);
i(a);
}
public string GetName()
{
string v="";
return v;
}
}
} namespace QuickBooksAdapter {
internal class SearchHandler:SiR,IRequestHandler
{
public void Process(RequestContext a)
{
Initialize(a);
ValidateRequest(a);
ProtocolHeader.WriteHeader(Connection,Request);
i(a);
}
public string GetName()
{
string v="";
return v;
}
}
} namespace QuickBooksAdapter {
internal class TestConnectionHandler:SiX,IRequestHandler
{
public void Process(RequestContext a)
{
((QbRequestBase2)this).Initialize(a);
// The header sits between the Initialize call made through the QbRequestBase2 view and the
// unqualified Initialize call that follows it.
ProtocolHeader.WriteHeader(Connection,Request);
Initialize(a);
}
public string GetName()
{
string v="";
return v;
}
}
} namespace QuickBooksAdapter {
internal class UpdateHandler:Sin,IRequestHandler
{
public void Process(RequestContext a)
{
Initialize(a);
ValidateRequest(a);
ProtocolHeader.WriteHeader(Connection,Request);
l(a);
}
public string GetName()
{
string v="";
return v;
}
}
}
namespace QuickBooksAdapter
{
internal class DefaultHandler:QueryRequestBuilder
{
}
internal class HandlerRegistry
{
/// <summary>
/// Filled only by the static constructor; keys are dotted uppercase command names, one per handler
/// type.
/// </summary>
public static KeyValueMap<string,Type> HandlerTypes=new KeyValueMap<string,Type>();
/// <summary>
/// Starts as null, and nothing here assigns it.
/// </summary>
public static KeyValueMap<string,Type>FallbackTypes=null;
/// <summary>
/// Each new stage takes the previous stage as its inner plan, and FiR is innermost with null; for
/// FzX.M the result is FpU(EqA(FiS(FiR))), and for any other value it is FpU(FiS(FiR)), with EqA
/// left out.
/// </summary>
public static QueryPlan BuildPipeline(ColumnFormatContext a,FzX b)
{
if(b==FzX.M){
QueryPlan f=new FiR(a,null);
QueryPlan g=new FiS(a,f);
QueryPlan h=new EqA(a,g);
QueryPlan i=new FpU(a,h);
return i;
}
else {
QueryPlan f=new FiR(a,null);
QueryPlan g=new FiS(a,f);
QueryPlan i=new FpU(a,g);
return i;
}
}
public static Fzy RequestOptions=new Fzy();
/// <summary>
/// The field initializer for RequestOptions runs before this body, so the W calls below act on an
/// existing object.
/// </summary>
static HandlerRegistry()
{
RequestOptions.W(Fzj.ReportSchemaScripts,"CreateSimpleReportSchema.RSB");
RequestOptions.W(Fzj.DefaultSettings,FBG.S);
// Two accepted formats: a full timestamp with a UTC offset, and a date-only form.
RequestOptions.W(Fzj.DateTimeFormats,"yyyy-MM-dd'T'HH:mm:sszzz","yyyy-MM-dd");
RequestOptions.W(Fzj.SpecialTables,"DeletedEntities","DeletedTransactions","CompanyInfo","Preferences","CustomColumns");
RequestOptions.W(Fzj.ModifiedColumns,"TimeModified");
RequestOptions.W(Fzj.SupportedAggregates,"COUNT");
RequestOptions.W(Fzj.ConnectionProperties,"ApplicationName","CompanyFile","URL","User");
RequestOptions.W(Fzj.DesktopMode,true);
// The ten registrations are all the mappings this class adds; the keys differ only in their final
// segment.
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPADD",typeof(AddHandler));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPCLOSECONNECTION",typeof(CloseConnectionHandler2));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPCREATEREPORTSCHEMA",typeof(CreateReportSchemaHandler));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPDELETE",typeof(DeleteHandler));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPEXECUTEREPORT",typeof(ExecuteReportHandler));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPEXECUTESTOREDPROCEDURE",typeof(ExecuteStoredProcedureHandler));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPGETDELETED",typeof(GetDeletedHandler));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPSEARCH",typeof(SearchHandler));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPTESTCONNECTION",typeof(TestConnectionHandler));
HandlerTypes.x("MELMETRO.RECKONADOOPS.DESKTOPUPDATE",typeof(UpdateHandler));
}
}
}
