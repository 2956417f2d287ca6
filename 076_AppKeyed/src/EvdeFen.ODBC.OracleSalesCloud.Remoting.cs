/*
 * Registers a connector's command types and settings, runs paged HTTP requests, and looks up
 * localized error text. ConnectorRegistry's static constructor fills Settings and maps seven
 * upper-case command names to operation types, and CreatePipeline chains data stages.
 * PagedRestReader.ExecuteRequest sends the request chosen by the "requesttype" parameter, checks
 * the status, then passes the response body with paging paths and aggregate pairs to a RestClient
 * that has this reader registered as its page processor. ProcessPage then updates counters kept in
 * fields across calls. ErrorMessages serves a single shared instance for exception creation.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.ServiceProcess;
namespace App.Keyed {
using System; using System.IO; using System.Collections.Generic; using System.Text;
using System.Security.Cryptography; using System.Reflection; using System.Windows.Forms; using System.Xml;
using System.Net; using System.Security.Principal; using System.Data; using System.ServiceProcess;
using System.Diagnostics; using System.Globalization; using System.Collections; using System.Runtime.InteropServices;
using System.Runtime.CompilerServices; using System.Text.RegularExpressions; using System.Management;
internal class ConnectorRegistry {
/// <summary>
/// Command names map to operation classes; DefaultCommandType starts as null and nothing here
/// assigns it.
/// </summary>
public static KeyedStore<string , System.Type> CommandTypes = new KeyedStore<string , System.Type> (); public static KeyedStore<string , System.Type> DefaultCommandType = null; public static ConnectionSettings2 Settings = new ConnectionSettings2();
/// <summary>
/// Filtered mode builds source, transform, filter and result stages, each wrapping the one before;
/// any other mode leaves out the filter stage.
/// </summary>
public static IDataStream CreatePipeline (PipelineMode mode) { bool unfiltered = mode != PipelineMode.Filtered; if (!unfiltered) { var source = new BaseDataSource (null); var transform = new TransformStage (source); var filter = new FilterStage (transform); var result = new ResultStage (filter); return result; } else { var source = new BaseDataSource (null); var transform = new TransformStage (source); var result = new ResultStage (transform); return result; } }
/// <summary>
/// Runs once before first use of the class, so the settings and all seven command mappings exist
/// before any lookup.
/// </summary>
static ConnectorRegistry() { Settings.l( SettingKey.ProviderName, ConnectorDefaults.bmk); Settings.l( SettingKey.DateTimeFormats, new string [] {OperationBase.DateTimeFormat}); Settings.l( SettingKey.SupportsTransactions, false); Settings.l( SettingKey.SupportsPaging, true); Settings.l( SettingKey.SupportsMetadata, true); CommandTypes.A ("MELMETRO.ORACLESALESCLOUDADOOPS.SELECT", typeof( SelectOperation)); CommandTypes.A ("MELMETRO.ORACLESALESCLOUDADOOPS.INSERT", typeof( PostOperation)); CommandTypes.A ("MELMETRO.ORACLESALESCLOUDADOOPS.UPDATE", typeof( UpdateOperation)); CommandTypes.A ("MELMETRO.ORACLESALESCLOUDADOOPS.DELETE", typeof( DeleteOperation)); CommandTypes.A ("MELMETRO.ORACLESALESCLOUDADOOPS.TESTCONNECTION", typeof( TestConnectionOperation)); CommandTypes.A ("MELMETRO.ORACLESALESCLOUDADOOPS.LISTOBJECTS", typeof( ListTablesOperation)); CommandTypes.A ("MELMETRO.ORACLESALESCLOUDADOOPS.LISTFIELDS", typeof( DescribeTableOperation));}
}
/// <summary>
/// The total is read only on the first page, while totalCount is still -1. A next-page marker of
/// "next|count" is stored only when the page count equals that total, the "__hasmore__" value is
/// true, and the limit is unset or not yet reached. For example, with limit 100, resultsSoFar 90
/// and pageCount 5, 95 is below 100, so the marker can still be written.
/// </summary>
internal class PagedRestReader : IOperation , IPageProcessor { private RestClient client; public void ProcessPage (RequestContext context) { pageCount ++; FilterItem row = context.Kc(); if (totalCount == - 1) { totalCount = StringSplitter.l (row.KQ ("__count__"), 0); } if (pageCount == totalCount && !(pageCount + resultsSoFar >= limit && limit != - 1)) { if (StringSplitter.R(row.KQ ("__hasmore__"), false)) { int next = pageCount + StringSplitter.lJ (row.KQ ("__offset__")); context.cd ("rows@next", next + "|" + (pageCount + resultsSoFar)); } }context.KG();}
 /// <summary>
 /// The header value is "Basic " followed by the result of vk on "username:password".
 /// </summary>
 public void ExecuteRequest (RequestContext context) { HttpRequestBuilder request = new HttpRequestBuilder (context.KH() ); request.R (JsonContentType); request.n ("Basic " + StringSplitter.vk (context.SG ("username") + ":" + context.SG ("password" ))); string requestType = context.SG ( "requesttype" ); string postData = context.SG ( "postdata" ) ;
// GET, POST, DELETE and PATCH are the only request types handled; any other value sends nothing
// and leaves the response empty.
string response = ""; try { if (requestType.Equals ("GET")) { request.Y (JsonContentType); response = request.m(); } else {
if (requestType.Equals ("POST")) { request.Y (ResourceItemContentType); request.T (postData); response = request.D(); } else { if (requestType.Equals ("DELETE")) { request.Y (JsonContentType); response = request.E(); } else {
if (requestType.Equals ("PATCH")) { request.Y (ResourceItemContentType); request.T (postData); response = request.R(); }
}
}
} } catch (ConnectorException) {} if (!IsSuccessStatus (request.C()) && StringSplitter.lt ( context.SG ( "" ) ) ) { throw new ConnectorException (request.C() + "", request.C() == 401 ? "You are not authorized to access API." : request.b() ); }
// Limit stays -1, meaning no cap, unless a "limit" parameter is given; resultsSoFar carries the
// row count from earlier calls into ProcessPage's limit check.
client = new RestClient (context); client.W ( (IPageProcessor) this); if (!StringSplitter.lt ( context.SG ("limit" ) ) ) { limit = StringSplitter.lJ (context.SG ("limit") ); } if (!StringSplitter.lt ( context.SG ("resultssofar" ) ) ) { resultsSoFar = StringSplitter.lJ (context.SG ("resultssofar" ) ); }
// These paths are mapped to the internal names that ProcessPage reads back from each row.
ConnectionDictionary pagingPaths = new ConnectionDictionary(); pagingPaths.h ("/json/hasMore", "__hasmore__"); pagingPaths.h ("/json/count", "__count__"); pagingPaths.h ("/json/offset", "__offset__");
// The two lists are paired by index, so "aggregatenames" needs at least as many entries as
// "aggregatexpaths".
ConnectionDictionary aggregates = new ConnectionDictionary(); for (int index = 0; index < context.Sy("aggregatexpaths" ); index ++) { aggregates.h (context.ce ("aggregatexpaths", index ) , context.ce ("aggregatenames", index ) ); }
// Only 200, 201, 204 and 304 count as success, so 202 or 206 fail the check.
client.u (aggregates); client.R (true); string repeatElementXpath = context.SG ("repeatElementXpath" ); client.m (response, pagingPaths, repeatElementXpath, true); } private bool IsSuccessStatus (int status) { bool success = ( status == 200 ) || ( status == 201 ) || ( status == 204 ) || ( status == 304 );
if (success) { return true; } else { return false; } }
 public string GetCursor() { string cursor = ""; return cursor; }
 public void OnResponseReceived (ParameterList <FilterItem > items) {}
 /// <summary>
 /// Both -1 values mean "not known yet": totalCount until the first page, and limit when no cap is
 /// set.
 /// </summary>
 private int limit = - 1; private int pageCount = 0; private int resultsSoFar = 0; private int totalCount = - 1;
public readonly string JsonContentType = "application/json" ; public readonly string ResourceItemContentType = "application/vnd.oracle.adf.resourceitem+json" ;
}
internal class ErrorMessages : LocalizedMessageBase {
/// <summary>
/// The null initializer on the field runs before this body, so the table created here is the one
/// that is kept.
/// </summary>
protected internal ErrorMessages (){ messages = new KeyedStore<string , string>(); messages.A ("Column {0} is required", ""); }
/// <summary>
/// The input text is returned unchanged unless the language equals MessageFormatter.x and the
/// lookup gives a non-null entry.
/// </summary>
public string Localize (string language, string message) { string result = message; if (language.Equals (MessageFormatter.x ) ) { string translated = messages.s (message); if (translated != null) { result = translated; } } return result; }
 public static ConnectorException CreateException (string code, string message, params object[] args) { ConnectorException exception = MessageFormatter.X (Instance, code, message, args); return exception; }
public static ErrorMessages Instance = new ErrorMessages();
private KeyedStore<string , string> messages = null;
}
}
