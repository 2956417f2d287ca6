/*
 * Adapts query planning and REST calls to SharePoint. SharePointListAdapter decides, per table and
 * column, which filtering, counting, row limits and column lists are kept by the base query engine
 * and which parts are marked for client-side handling. SharePointRequestBase builds one
 * authenticated JSON request per operation: ConfigureRequest creates `this.client`, so it must run
 * before any derived operation sets a body or sends. The operation classes read their parameters
 * from the RequestContext, fill `{n}` slots of an `_api` URL format, send the request, and write
 * Success (and sometimes ids or data) back to the context. DownloadOperationBase runs its abstract
 * Prepare inside Run, so subclasses only supply the request URL and the local file path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
namespace SharePointConnector {
/// <summary>
/// Query adapter whose overrides consult the current table name (`this.j.x()`) and connection
/// metadata to choose between the base behaviour and a client-side or partial plan.
/// </summary>
class SharePointListAdapter : ListQueryBase {
/// <summary>
/// Keyed by lowercased table name; each value lists the columns that ResolveLookupValue answers
/// with a fixed Required result instead of the base lookup.
/// </summary>
private readonly StringMap<string, string[]> parentKeyColumns = new StringMap<string, string[]>();
public SharePointListAdapter()
{
// Every table name is lowercased before it is stored, because ResolveLookupValue lowercases the
// name it looks up; a mixed-case key added here would never match.
StringMap<string, string[]> map = this.parentKeyColumns;
string table = "RoleAssignmentMember".ToLower();
string[] keys = new string[]{"PrincipalId"};
map.S(table, keys);
table = "RoleDefinitionBindings".ToLower();
keys = new string[]{"PrincipalId"};
map.S(table, keys);
table = "Users".ToLower();
keys = new string[]{"GroupId"};
map.S(table, keys);
table = "Attachments".ToLower();
keys = new string[]{"ItemId"};
map.S(table, keys);
table = "Comments".ToLower();
keys = new string[]{"ItemId"};
map.S(table, keys);
table = "ListItems".ToLower();
keys = new string[]{"List"};
map.S(table, keys);
this.P = true;
}
/// <summary>
/// A table matched against "Files" gets its own Partial plan whose Where (and, when present,
/// OrderBy) entries are handed over as client-side work; every other table goes through the base
/// planner, after an optional select-length cut.
/// </summary>
protected internal override pjp BuildFileQuery(QueryDescriptor query)
{
string tableName = query.M();
pjj filePlan;
StringMap<ResultCode, ColumnList<object>> clientSide;
ColumnList<object> items;
pjp plan;
bool notFiles = !StringHelper.Ko(tableName, "Files");
if (!notFiles) {
filePlan = new pjj(jxh.Partial);
clientSide = new StringMap<ResultCode, ColumnList<object>>();
items = new ColumnList<object>();
items.Add(QueryConstants.c);
clientSide.S(ResultCode.Where, items);
if (query.Xz() != null) {
ColumnEnumerator<pZY> orderItems = query.Xz().p();
// The enumerator is disposed in finally, so it is released even when MoveNext throws.
try
{
while (orderItems.MoveNext()) {
items = new ColumnList<object>();
items.Add(orderItems.Current);
}
}
finally {
if (orderItems != null) {
((IDisposable)orderItems).Dispose();
}
}
clientSide.S(ResultCode.OrderBy, items);
}
filePlan.E(clientSide);
plan = filePlan;
} else {
// Navigation-property tables skip LimitSelectLength, so their selected column list is never cut.
if (!SharePointAuthHelper.IsNavigationProperty(tableName)) {
this.LimitSelectLength(query);
}
plan = base.BuildFileQuery(query);
}
return plan;
}
/// <summary>
/// Before base validation, an UPDATE on a table whose metadata has "other:islist" set, with
/// `statement.L()` null, is rejected if any of its columns matches "id". For any other statement
/// the base validation runs unchanged.
/// </summary>
public override pjp ValidateUpdate(CommandParameters parameters)
{
bool isUpdate = parameters.J().r() == StatementKind.Update;
if (isUpdate) {
UpdateStatement statement = parameters.J().pp();
BatchRequest tableInfo = Capabilities.OA(this.v, statement.M(), false);
bool checkKeys = StringHelper.Kq(tableInfo.jm("other:islist"), false) && statement.L() == null;
if (checkKeys) {
ColumnEnumerator<ColumnInfo> columns = statement.Xb().p();
try
{
while (columns.MoveNext()) {
if (StringHelper.Ko(columns.Current.H(), "id")) {
throw new ConnectorException("", "Unable to update the key column, the data source does not allow it to be updated.");
}
}
}
finally {
if (columns != null) {
((IDisposable)columns).Dispose();
}
}
}
}
// Base validation runs after the key check, so a rejected update never reaches it.
pjp result = base.ValidateUpdate(parameters);
return result;
}
/// <summary>
/// Returns false for a pEt column that matches "count", and for any column while the current table
/// is a navigation property; all other cases defer to the base rule.
/// </summary>
protected internal override bool CanSelectCount(ColumnInfo column)
{
bool result;
bool allowed = (!(column is pEt) || !StringHelper.Ko("count", column.H())) && !SharePointAuthHelper.IsNavigationProperty(this.j.x());
if (!allowed) {
result = false;
} else {
result = base.CanSelectCount(column);
}
return result;
}
/// <summary>
/// The filter argument is not read: the answer depends only on whether the current table is a
/// navigation property.
/// </summary>
protected internal override bool IsNotRestrictedUser(ExpressionNode filter)
{
bool result = !SharePointAuthHelper.IsNavigationProperty(this.j.x());
return result;
}
/// <summary>
/// Also ignores the filter; true when the current table name matches "Groups", "Lists" or "Roles"
/// through StringHelper.Ko.
/// </summary>
protected internal override bool IsGroupsListsOrRoles(ExpressionNode filter)
{
bool result = StringHelper.Ko(this.j.x(), "Groups") || StringHelper.Ko(this.j.x(), "Lists") || StringHelper.Ko(this.j.x(), "Roles");
return result;
}
/// <summary>
/// Navigation-property tables are refused outright; only other tables reach the base check for the
/// item.
/// </summary>
protected internal override bool CanAccessRestrictedItems(pZY item)
{
bool result;
bool allowed = !SharePointAuthHelper.IsNavigationProperty(this.j.x());
if (!allowed) {
result = false;
} else {
result = base.CanAccessRestrictedItems(item);
}
return result;
}
/// <summary>
/// Large lists skip the server-side row limit. Example: "other:itemcount" of 5000 with
/// DisableFilterLimit not set marks the whole filter tree client-side and returns false; 4949 falls
/// through to the base method. A ConnectorException while reading metadata also returns false, but
/// without marking the filter.
/// </summary>
protected internal override bool TryApplyRowLimit(ExpressionNode filter)
{
BatchRequest tableInfo;
bool limitDisabled, result;
try {
tableInfo = null;
limitDisabled = false;
// Metadata is read only when the table descriptor, a table name accepted by hY, and the connection
// `this.v` are all present; otherwise tableInfo stays null and the threshold test below is false.
bool ready = this.j != null && !StringHelper.hY(this.j.x()) && this.v != null;
if (ready) {
tableInfo = Capabilities.OA(this.v, this.j.x(), true);
// The DisableFilterLimit connection setting turns the item-count threshold off.
limitDisabled = StringHelper.Kq(this.v.wR("DisableFilterLimit"), false);
}
bool overThreshold = tableInfo != null && !limitDisabled && StringHelper.KY(tableInfo.jm("other:itemcount"), 0)  >=  4950;
if (overThreshold) {
this.MarkClientSide(filter);
return false;
}
}
catch (ConnectorException)
{
return false;
}
result = base.TryApplyRowLimit(filter);
return result;
}
/// <summary>
/// The SharePoint query builder is assigned before base.ResetServices runs, so the base reset
/// already finds it in A.
/// </summary>
protected internal override void ResetServices()
{
this.A = new SharePointQueryBuilder();
base.ResetServices();
}
/// <summary>
/// A parent-key column of a registered table gets `new jtU(jtU.yj.Required, -1)`. Example: table
/// "Attachments" with column "ItemId" is lowercased to "attachments", found in parentKeyColumns and
/// tested against {"ItemId"}. Other tables or columns use the base resolution.
/// </summary>
protected internal override object ResolveLookupValue(ComparisonNode comparison, QueryDefinition definition, string column)
{
string tableName = definition.x().ToLower();
object result;
bool notParentKey = !this.parentKeyColumns.ContainsKey((object)tableName) || !StringHelper.Kd(this.parentKeyColumns.S(tableName), column);
if (!notParentKey) {
result = new jtU(jtU.yj.Required, -1);
} else {
result = base.ResolveLookupValue(comparison, definition, column);
}
return result;
}
/// <summary>
/// Maps each selected column to its "other:internalcolumnname" and appends "name," per column. Once
/// the text measured by select.y() exceeds maxLength, it records a Limited jtU for the query with
/// the index of the last column that still fitted and marks the plan Partial. Example: with
/// maxLength 1500 and each name plus comma at 100, index 14 reaches 1500 and fits; index 15 reaches
/// 1600, so lastIndex is 14.
/// </summary>
private void LimitSelectLength(QueryDescriptor query)
{
ClientConnection connection = (ClientConnection)(object)this.v;
// The limit comes from the connection's MaxSelectLength setting, read with 1500 as the second
// argument.
int maxLength = connection.Ou("MaxSelectLength", 1500);
ColumnList<string> columnNames = new ColumnList<string>();
string tableName;
RowArray rows;
ColumnSet<ColumnInfo> columns;
ColumnDefinition definition;
TextBuilder select;
ColumnEnumerator<ColumnInfo> enumerator;
try {
tableName = query.M();
rows = Capabilities.a((IDataContext)connection, tableName);
columns = query.Xb();
enumerator = columns.p();
try
{
while (enumerator.MoveNext()) {
definition = Capabilities.Ou(tableName, enumerator.Current.H(), rows);
columnNames.Add(definition.jm("other:internalcolumnname"));
}
}
finally {
if (enumerator != null) {
((IDisposable)enumerator).Dispose();
}
}
} catch (System.Exception) {
}
select = new TextBuilder();
for (int index = 0; index  <  columnNames.Ds(); index++) {
select.vc(columnNames.bh(index)).vc(",");
bool withinLimit = select.y()  <=  maxLength;
if (!withinLimit) {
int lastIndex = index - 1;
this.H((object)query.XF(), (object)new jtU(jtU.yj.Limited, lastIndex));
this.r(jxh.Partial);
break;
}
}
}
/// <summary>
/// Marks the node for the Where clause and recurses into both sides of every BinaryFilterNode, so
/// an entire AND/OR tree is marked, not just its root.
/// </summary>
private void MarkClientSide(ExpressionNode filter)
{
this.M((object)filter, ResultCode.Where);
if (filter is BinaryFilterNode) {
BinaryFilterNode binary = (BinaryFilterNode)filter;
this.MarkClientSide(binary.B());
this.MarkClientSide(binary.S());
}
}
}
/// <summary>
/// Connectivity check: configures the connection, points "url" at the REST root and runs the
/// request. On-premise servers that answer with "Unrecognized response from the server" still count
/// as reachable.
/// </summary>
class ServerPingOperation : ServerOperationBase, IOperation {
public void Run(RequestContext context)
{
this.y(context);
SharePointAuthHelper.ConfigureConnection((IDataContext)this.N, context, this.dlg);
bool onPremise = StringHelper.Ko(this.dlg.vR("edition"), "sharepointonpremise");
this.dlg.bl("url", this.dlh + "_api/" + (onPremise ? "web/" : ""));
try {
this.H(context);
}
catch (ConnectorException ex)
{
// The exception is swallowed only for the on-premise edition with that exact message text; every
// other ConnectorException is rethrown.
bool ignore = onPremise && StringHelper.YQ(ex).Contains("Unrecognized response from the server");
if (!ignore) {
throw;
}
}
}
/// <summary>
/// Returns an empty string, unlike the other operations in this file, whose GetSuffix returns null.
/// </summary>
public string GetSuffix()
{
string suffix = "";
return suffix;
}
}
/// <summary>
/// Shared by the REST operations: ConfigureRequest prepares headers, authentication and the target
/// URL, and Send runs the request and reports the outcome through the stored context.
/// </summary>
class SharePointRequestBase {
protected internal HttpExecutor client;
private RequestContext context;
public void Initialize(RequestContext context, string url)
{
this.ConfigureRequest(context, url, false);
}
/// <summary>
/// Authentication depends on the edition. Online sites without federated SSO send the
/// OAuthAccessToken as a Bearer header, while on-premise or federated connections get a form digest
/// instead. With matchAny set, an `If-Match: *` header is added; the delete-list and delete-column
/// operations use it.
/// </summary>
public void ConfigureRequest(RequestContext context, string url, bool matchAny)
{
this.context = context;
ClientConnection connection = (ClientConnection)context.Yl("connection");
HttpRequest request = Capabilities.sj(connection);
request.xr(SharePointAuthHelper.CreateErrorPaths());
request.xl("application/json");
bool useBearer = !StringHelper.Ko(context.YY("Edition"), "SharePointOnPremise") && !SharePointConnectionBuilder.UsesFederatedSso(connection);
if (!useBearer) {
// AddFormDigest temporarily points the same request at "contextinfo". It must run before the
// BI(url) call below, which then restores the real target while keeping any X-RequestDigest header
// already set.
this.AddFormDigest(request, url);
} else {
request.I("Bearer " + context.YY("OAuthAccessToken"));
}
request.xj("application/json;odata=verbose");
request.r("application/json;odata=verbose");
if (matchAny) {
request.f("If-Match", "*");
}
request.BI(url);
this.client = new HttpExecutor(request);
}
/// <summary>
/// Does nothing for a URL without "/_api/"; the request then goes out with no digest header.
/// </summary>
private void AddFormDigest(HttpRequest request, string url)
{
bool hasApi = url.Contains("/_api/");
if (hasApi) {
// The offset `IndexOf("/_api/") + 6` lands just past the six characters of "/_api/". Example: with
// "/_api/" at index 20 the offset is 26, and "contextinfo" is appended to that prefix.
url = StringUtil.H(url, 0,  url.IndexOf("/_api/") + 6);
request.BI(url + "contextinfo");
HttpExecutor executor = new HttpExecutor(request);
string response = new HttpRequestSender().x(executor);
FormDigestCache digest = new FormDigestCache();
digest.fD(response);
// When the FormDigestValue path is not found in the contextinfo reply, no X-RequestDigest header
// is set and no error is raised.
bool found = digest.ft("/GetContextWebInformation/FormDigestValue");
if (found) {
digest.M("/GetContextWebInformation/FormDigestValue");
request.f("X-RequestDigest", digest.k());
}
}
}
/// <summary>
/// Sends with the given HTTP method. Failures other than status 401 or 500 are recorded as
/// ErrorCode and ErrorMessage with Success "false", and the method returns normally. A 401 whose
/// message contains "The token is expired." becomes an hG with code "401", and any other 401 or 500
/// is rethrown. `client.f()` runs in finally on every path.
/// </summary>
protected internal void Send(string method)
{
bool success = true;
try {
this.client.H(method);
}
catch (ConnectorException ex)
{
// The status code is read from the client after the failure, so it reflects the response that
// raised the exception.
int status = this.client.V();
string message = StringHelper.YQ(ex);
bool rethrow = status  ==  401 || status  ==  500;
if (!rethrow) {
success = false;
this.context.bA("ErrorCode", status + "");
this.context.bA("ErrorMessage", message);
} else {
bool tokenExpired = status  ==  401 && StringHelper.Pu(message, "The token is expired.", true);
if (tokenExpired) {
throw new hG("401", message);
}
throw;
}
}
finally {
this.client.f();
}
// Only reached when nothing was rethrown; Success is "True" or "False", taken from the bool's
// ToString.
this.context.bA("Success", success + "");
this.context.hs();
}
}
/// <summary>
/// Uploads a list item attachment from InputFilePath or from the "stream:content" stream. Only on
/// HTTP 200 is the "/json/d" part of the reply passed to an ActionResponder with this object
/// registered as its IResultHandler.
/// </summary>
class AddAttachmentOperation2 : SharePointRequestBase, IOperation, IResultHandler {
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
// PJ is called with "'" and "''" before ht, and the result fills a quoted `'{1}'` slot of
// urlFormat; FileName below goes through the same pair of calls.
string listTitle = StringHelper.ht(StringHelper.PJ(context.YY("ListTitle"), "'", "''"));
string itemId = context.YY("ItemId");
string fileName = StringHelper.ht(StringHelper.PJ(context.YY("FileName"), "'", "''"));
string inputPath = context.YY("InputFilePath");
InputStream content = (InputStream)context.Yl("stream:content");
// At least one source is required. When both are given, the file at InputFilePath wins, because
// content is reassigned below.
bool hasInput = !StringHelper.hY(inputPath) || content != null;
if (!hasInput) {
throw new ConnectorException("500", "Either InputFilePath or Content is required.");
}
if (!StringHelper.hY(inputPath)) {
content = (InputStream)FileReaderHelper.y(context, inputPath, 2);
ClientConnection connection = (ClientConnection)context.Yl("connection");
connection.W(ActionTypes.bnz, "AddAttachment");
}
// Arguments line up with `{0}` through `{3}`: site URL, list title, item id, file name.
this.urlFormat = StringHelper.gg(this.urlFormat, siteUrl, listTitle, itemId, fileName);
BufferWriter buffer = new BufferWriter();
byte[] data = StringHelper.B(content);
buffer.G(data, 0, data.Length);
// Initialize must come before `client.p`, because it is what creates `this.client`.
this.Initialize(context, this.urlFormat);
this.client.p(buffer.I());
string response = new HttpRequestSender().J(this.client, "POST");
// For any status other than 200 this method writes no Success value and raises no error of its
// own.
if (this.client.V() == 200) {
ActionResponder responder = new ActionResponder(context);
responder.W((IResultHandler)this);
responder.S(response, "/json/d");
}
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
/// <summary>
/// Copies ServerRelativeUrl from the context's `hR()` into the RelativeUrl output and marks
/// Success.
/// </summary>
public void ReadServerRelativeUrl(RequestContext context)
{
string relativeUrl = context.hR().vR("ServerRelativeUrl");
context.bA("RelativeUrl", relativeUrl);
context.bA("Success", "true");
context.hs();
}
private string urlFormat = "{0}/_api/web/lists/GetByTitle('{1}')/items({2})/AttachmentFiles/add(FileName='{3}')";
}
/// <summary>
/// Uploads an image into a list item's thumbnail column through AddThumbnailFieldData, after
/// checking the file extension; the result is reported by Send.
/// </summary>
class AddImageOperation : SharePointRequestBase, IOperation {
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
// One trailing slash is cut from the site URL, because urlFormat puts "/_api" right after `{0}`.
bool trailingSlash = StringHelper.PS(siteUrl, "/", false);
if (trailingSlash) {
siteUrl = StringUtil.H(siteUrl, 0, siteUrl.Length - 1);
}
string listName = StringHelper.ht(StringHelper.PJ(context.YY("ListName"), "'", "''"));
string itemId = context.YY("ItemId");
string fileName = StringHelper.ht(StringHelper.PJ(context.YY("FileName"), "'", "''"));
string inputPath = context.YY("InputFilePath");
string columnName = StringHelper.ht(StringHelper.PJ(context.YY("ColumnInternalName"), "'", "''"));
// The extension is checked on InputFilePath, or on FileName when no path is given. Example: no
// path and FileName "photo.png" passes, while "photo.txt" throws "Invalid file format".
string imagePath = StringHelper.hY(inputPath) ? context.YY("FileName") : inputPath;
bool validFormat = StringHelper.PS(imagePath, ".gif", true) || StringHelper.PS(imagePath, ".heic", true) || StringHelper.PS(imagePath, ".heif", true) || StringHelper.PS(imagePath, ".jpeg", true) || StringHelper.PS(imagePath, ".jpg", true) || StringHelper.PS(imagePath, ".jpe", true) || StringHelper.PS(imagePath, ".mef", true) || StringHelper.PS(imagePath, ".mrw", true) || StringHelper.PS(imagePath, ".nef", true) || StringHelper.PS(imagePath, ".nrw", true) || StringHelper.PS(imagePath, ".orf", true) || StringHelper.PS(imagePath, ".pano", true) || StringHelper.PS(imagePath, ".pef", true) || StringHelper.PS(imagePath, ".png", true) || StringHelper.PS(imagePath, ".rw2", true) || StringHelper.PS(imagePath, ".spm", true) || StringHelper.PS(imagePath, ".tif", true) || StringHelper.PS(imagePath, ".tiff", true) || StringHelper.PS(imagePath, ".xbm", true) || StringHelper.PS(imagePath, ".xcf", true) || StringHelper.PS(imagePath, ".svg", true) || StringHelper.PS(imagePath, ".ico", true) || StringHelper.PS(imagePath, ".bmp", true) || StringHelper.PS(imagePath, ".webp", true);
if (!validFormat) {
throw new ConnectorException("500", "Invalid file format");
}
InputStream content = (InputStream)context.Yl("stream:content");
bool hasInput = !StringHelper.hY(inputPath) || content != null;
if (!hasInput) {
throw new ConnectorException("500", "Either InputFilePath or Content is required.");
}
if (!StringHelper.hY(inputPath)) {
content = (InputStream)FileReaderHelper.y(context, inputPath, 2);
ClientConnection connection = (ClientConnection)context.Yl("connection");
connection.W(ActionTypes.bnz, "AddImage");
}
this.urlFormat = StringHelper.gg(this.urlFormat, siteUrl, listName, itemId, fileName, columnName);
BufferWriter buffer = new BufferWriter();
byte[] data = StringHelper.B(content);
buffer.G(data, 0, data.Length);
this.Initialize(context, this.urlFormat);
this.client.p(buffer.I());
this.Send("POST");
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
private string urlFormat = "{0}/_api/web/lists/getbytitle('{1}')/Items({2})/AddThumbnailFieldData(imageName='{3}',fieldInternalName='{4}')";
}
/// <summary>
/// Holds only the lists endpoint format, whose single slot is the site URL.
/// </summary>
class GetListsOperation : SharePointRequestBase, IOperation {
public string GetSuffix()
{
string suffix = null;
return suffix;
}
private string urlFormat = "{0}/_api/web/lists";
}
class AddFieldOperation : SharePointRequestBase, IOperation {
/// <summary>
/// Targets the view titled "All Items"; the field name goes through the same PJ and ht calls as the
/// other quoted slots, and `p()` is called with no body.
/// </summary>
public void AddViewField(RequestContext context, string siteUrl, string listTitle, string fieldName)
{
this.viewFieldUrlFormat = StringHelper.gg(this.viewFieldUrlFormat, siteUrl, listTitle, StringHelper.ht("All Items"), StringHelper.ht(StringHelper.PJ(fieldName, "'", "''")));
this.Initialize(context, this.viewFieldUrlFormat);
this.client.p();
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
private string fieldsUrlFormat = "{0}/_api/web/lists/getbytitle('{1}')/Fields";
private string addFieldUrlFormat = "{0}/_api/web/lists/getbytitle('{1}')/Fields/addfield";
private string viewFieldUrlFormat = "{0}/_api/web/lists/getbytitle('{1}')/views/getbytitle('{2}')/viewfields/addviewfield('{3}')";
private string lookupAttributesMessage = "LookupListId and LookupFieldName attributes are required for creating a Lookup column.";
}
/// <summary>
/// Checks in a file addressed as `/{1}/{2}` under the site. Success goes into the context's `hR()`
/// and is "true" only for HTTP 200.
/// </summary>
class CheckInFileOperation : SharePointRequestBase, IOperation {
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
bool trailingSlash = StringHelper.PS(siteUrl, "/", false);
if (trailingSlash) {
// One trailing slash is cut so that "/_api" can follow the site URL directly.
siteUrl = StringUtil.H(siteUrl, 0, siteUrl.Length - 1);
}
string relativeUrl = StringHelper.ht(StringHelper.PJ(context.YY("RelativeUrl"), "'", "''"));
string documentName = StringHelper.ht(StringHelper.PJ(context.YY("DocumentName"), "'", "''"));
string comment = StringHelper.ht(StringHelper.PJ(context.YY("Comment"), "'", "''"));
this.Initialize(context, StringHelper.gg(urlFormat, siteUrl, relativeUrl, documentName, comment));
this.client.p();
bool succeeded = this.client.V() == 200;
if (succeeded) {
context.hR().bl("Success", "true");
} else {
context.hR().bl("Success", "false");
}
context.hs();
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
/// <summary>
/// Static and never reassigned; Run formats into a new string each time instead of overwriting the
/// template.
/// </summary>
private static readonly string urlFormat = "{0}/_api/web/GetFileByServerRelativePath(decodedurl='/{1}/{2}')/CheckIn(comment='{3}',checkintype=0)";
}
class CheckOutFileOperation : SharePointRequestBase, IOperation {
/// <summary>
/// Checks out the file at RelativeUrl/DocumentName; status 200 alone decides the Success value.
/// </summary>
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
string relativeUrl = StringHelper.ht(StringHelper.PJ(context.YY("RelativeUrl"), "'", "''"));
string documentName = StringHelper.ht(StringHelper.PJ(context.YY("DocumentName"), "'", "''"));
this.urlFormat = StringHelper.gg(this.urlFormat, siteUrl, relativeUrl, documentName);
this.Initialize(context, this.urlFormat);
this.client.p();
bool succeeded = this.client.V() == 200;
if (succeeded) {
context.hR().bl("Success", "true");
} else {
context.hR().bl("Success", "false");
}
context.hs();
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
private string urlFormat = "{0}/_api/web/GetFileByServerRelativePath(decodedurl='/{1}/{2}')/CheckOut()";
}
class CopyFileOperation : SharePointRequestBase, IOperation {
/// <summary>
/// Copies from SourceFileRelativeUrl to DestFileRelativeUrl; both go in as decoded server-relative
/// paths, and Success reflects an HTTP 200.
/// </summary>
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
string sourceUrl = StringHelper.ht(StringHelper.PJ(context.YY("SourceFileRelativeUrl"), "'", "''"));
string destinationUrl = StringHelper.ht(StringHelper.PJ(context.YY("DestFileRelativeUrl"), "'", "''"));
this.urlFormat = StringHelper.gg(this.urlFormat, siteUrl, sourceUrl, destinationUrl);
this.Initialize(context, this.urlFormat);
this.client.p();
bool succeeded = this.client.V() == 200;
if (succeeded) {
context.hR().bl("Success", "true");
} else {
context.hR().bl("Success", "false");
}
context.hs();
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
private string urlFormat = "{0}/_api/web/GetFileByServerRelativePath(decodedurl='{1}')/CopyToUsingPath(decodedurl='{2}')";
}
class CreateFolderOperation : SharePointRequestBase, IOperation, IResultHandler {
public void Run(RequestContext context)
{
string siteUrl = ResolveSiteUrl(context);
string sitePath = GetSitePath(siteUrl);
string relativeUrl = context.YY("RelativeUrl");
string folderName = context.YY("FolderName");
string folderPath = "";
bool noSitePath = StringHelper.hY(sitePath);
if (!noSitePath) {
folderPath = folderPath + "/" + sitePath;
}
// Example: sitePath "sites/team", RelativeUrl trimmed to "Shared Documents" and FolderName "Q1"
// give "/sites/team/Shared Documents/Q1".
folderPath = folderPath + "/" + SharePointAuthHelper.TrimSlashes(relativeUrl);
folderPath = folderPath + "/" + folderName;
folderPath = StringHelper.PJ(folderPath, "'", "''");
folderPath = StringHelper.ht(folderPath);
string url = "{0}/_api/web/folders/AddUsingPath(DecodedUrl=@a1,overwrite=@a2)?@a1='{1}'&@a2='{2}'";
url = StringHelper.gg(url, siteUrl, folderPath, "false");
this.Initialize(context, url);
string response = new HttpRequestSender().J(this.client, "POST");
if (this.client.V() == 200) {
ActionResponder responder = new ActionResponder(context);
responder.W((IResultHandler)this);
responder.S(response, "/json/d");
}
}
/// <summary>
/// SiteURL replaces the URL connection property only when the LL values of the two URLs match
/// through Ko; otherwise ErrorFactory.x builds the error with both values. Either result is passed
/// through TrimSlashes.
/// </summary>
private static string ResolveSiteUrl(RequestContext context)
{
string connectionUrl = context.YY("URL");
string siteUrl = context.YY("SiteURL");
bool hasSiteUrl = !StringHelper.hY(siteUrl);
string result;
if (hasSiteUrl) {
string siteDomain = StringHelper.LL(siteUrl, false);
string connectionDomain = StringHelper.LL(connectionUrl, false);
bool sameDomain = StringHelper.Ko(siteDomain, connectionDomain);
if (!sameDomain) {
string code = "";
string message = "The domain of the URL specified in the \'SiteURL\' procedure parameter: \'{0}\', does not match with the domain of the URL specified in the \'URL\' connection property: \'{1}\'.";
object[] args = new object[]{siteDomain, connectionDomain};
throw ErrorFactory.x(code, message, args);
}
result = siteUrl;
} else {
result = connectionUrl;
}
result = SharePointAuthHelper.TrimSlashes(result);
return result;
}
/// <summary>
/// The length of `LL(siteUrl, true)` is the offset handed to StringUtil.G, and the remainder is
/// passed through TrimSlashes; the result is empty when nothing follows that prefix.
/// </summary>
private static string GetSitePath(string siteUrl)
{
string host = StringHelper.LL(siteUrl, true);
string path = StringUtil.G(siteUrl, host.Length);
string result = SharePointAuthHelper.TrimSlashes(path);
return result;
}
/// <summary>
/// Copies UniqueId from the context's `hR()` into the Id output and marks Success.
/// </summary>
public void ReturnFolderId(RequestContext context)
{
string id = context.hR().vR("UniqueId");
context.bA("Id", id);
context.bA("Success", "true");
context.hs();
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
}
class DeleteAttachmentOperation : SharePointRequestBase, IOperation {
/// <summary>
/// Deletes one attachment of a list item, addressed by list title, item id and file name; Success
/// in `hR()` is "true" only for HTTP 200.
/// </summary>
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
string listTitle = StringHelper.ht(StringHelper.PJ(context.YY("ListTitle"), "'", "''"));
string itemId = context.YY("ItemId");
string fileName = StringHelper.ht(StringHelper.PJ(context.YY("FileName"), "'", "''"));
this.urlFormat = StringHelper.gg(this.urlFormat, siteUrl, listTitle, itemId, fileName);
this.Initialize(context, this.urlFormat);
this.client.E();
bool succeeded = this.client.V() == 200;
if (succeeded) {
context.hR().bl("Success", "true");
} else {
context.hR().bl("Success", "false");
}
context.hs();
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
private string urlFormat = "{0}/_api/web/lists/GetByTitle('{1}')/items({2})/AttachmentFiles('{3}')";
}
/// <summary>
/// Deletes a file by server-relative path. Permanently selects the plain endpoint; any other value
/// uses recycle(). Send reports the outcome.
/// </summary>
class DeleteFileOperation : SharePointRequestBase, IOperation {
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
siteUrl = StringHelper.PS(siteUrl, "/", false) ? StringUtil.H(siteUrl, 0, siteUrl.Length - 1) : siteUrl;
string relativePath = context.YY("RelativePath");
relativePath = StringHelper.PP(relativePath, "", true) ? relativePath : "/" + relativePath;
relativePath = StringHelper.PJ(relativePath, "'", "''");
// sitePath is the site URL after the `LL(siteUrl, true)` part is passed to PJ with an empty
// replacement; it is prefixed to relativePath unless it is empty or Pu already finds it there.
string sitePath = StringHelper.PJ(siteUrl, StringHelper.LL(siteUrl, true), "");
bool keepPath = StringHelper.hY(sitePath) || StringHelper.Pu(relativePath, sitePath, true);
if (!keepPath) {
relativePath = sitePath + relativePath;
}
relativePath = StringHelper.ht(relativePath);
bool permanently = StringHelper.Kj(context.YY("Permanently"), false);
string url;
if (permanently) {
url = "{0}/_api/web/GetFileByServerRelativePath(decodedUrl=@p1)/?@p1=\'{1}\'";
} else {
url = "{0}/_api/web/GetFileByServerRelativePath(decodedUrl=@p1)/recycle()?@p1=\'{1}\'";
}
url = StringHelper.gg(url, siteUrl, relativePath);
this.Initialize(context, url);
this.Send("DELETE");
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
}
class DeleteListOperation : SharePointRequestBase, IOperation {
public string GetSuffix()
{
string suffix = null;
return suffix;
}
/// <summary>
/// Deletes a list by title. ConfigureRequest is called with matchAny true, which adds `If-Match:
/// *`.
/// </summary>
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
bool noTrailingSlash = !StringHelper.PS(siteUrl, "/", false);
if (!noTrailingSlash) {
siteUrl = StringUtil.H(siteUrl, 0, siteUrl.Length - 1);
}
string listName = StringHelper.ht(StringHelper.PJ(context.YY("Name"), "'", "''"));
this.urlFormat = StringHelper.gg(this.urlFormat, siteUrl, listName);
this.ConfigureRequest(context, this.urlFormat, true);
this.Send("DELETE");
}
private string urlFormat = "{0}/_api/web/lists/getbytitle(\'{1}\')";
}
class DeleteColumnOperation : SharePointRequestBase, IOperation {
public string GetSuffix()
{
string suffix = null;
return suffix;
}
/// <summary>
/// Deletes a list column by title, also with `If-Match: *`, and reports the outcome through Send.
/// </summary>
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
bool noTrailingSlash = !StringHelper.PS(siteUrl, "/", false);
if (!noTrailingSlash) {
siteUrl = StringUtil.H(siteUrl, 0, siteUrl.Length - 1);
}
string listName = StringHelper.ht(StringHelper.PJ(context.YY("ListName"), "'", "''"));
string columnName = StringHelper.ht(StringHelper.PJ(context.YY("ColumnName"), "'", "''"));
this.urlFormat = StringHelper.gg(this.urlFormat, siteUrl, listName, columnName);
this.ConfigureRequest(context, this.urlFormat, true);
this.Send("DELETE");
}
private string urlFormat = "{0}/_api/web/lists/getByTitle(\'{1}\')/fields/getByTitle(\'{2}\')";
}
class UndoCheckOutOperation : SharePointRequestBase, IOperation {
/// <summary>
/// Undoes a checkout on the file at RelativeUrl/DocumentName, with Success set from an HTTP 200.
/// </summary>
public void Run(RequestContext context)
{
string siteUrl = context.YY("Url");
string relativeUrl = StringHelper.ht(StringHelper.PJ(context.YY("RelativeUrl"), "'", "''"));
string documentName = StringHelper.ht(StringHelper.PJ(context.YY("DocumentName"), "'", "''"));
this.urlFormat = StringHelper.gg(this.urlFormat, siteUrl, relativeUrl, documentName);
this.Initialize(context, this.urlFormat);
this.client.p();
bool succeeded = this.client.V() == 200;
if (succeeded) {
context.hR().bl("Success", "true");
} else {
context.hR().bl("Success", "false");
}
context.hs();
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
private string urlFormat = "{0}/_api/web/GetFileByServerRelativePath(decodedurl='/{1}/{2}')/UndoCheckOut()";
}
/// <summary>
/// Download template: Run stores the context, calls Prepare (which must set requestUrl and may set
/// filePath), downloads the bytes, and writes FileData and Success.
/// </summary>
abstract class DownloadOperationBase : IOperation {
protected internal RequestContext requestData;
protected internal string requestUrl;
protected internal string filePath;
public abstract void Prepare();
public void Run(RequestContext context)
{
this.requestData = context;
// Prepare runs after requestData is set, because subclasses read their parameters from it.
this.Prepare();
bool noFile = StringHelper.hY(this.filePath);
if (!noFile) {
ClientConnection connection = (ClientConnection)context.Yl("connection");
connection.W(ActionTypes.bnz, context.YY("operationname"));
}
RestRequestExecutor executor = new RestRequestExecutor();
// A caller-supplied "stream:FileStream" takes precedence over filePath; with neither, the executor
// is given no response stream.
bool hasStream = context.Yl("stream:FileStream") != null;
if (hasStream) {
executor.SetResponseStream((InputStream)context.Yl("stream:FileStream"));
} else {
noFile = StringHelper.hY(this.filePath);
if (!noFile) {
executor.SetResponseStream((InputStream)FileReaderHelper.W(context, this.filePath, 2));
}
}
byte[] data;
try {
data = executor.DownloadBytes(context, this.requestUrl, "GET");
}
catch (ConnectorException)
{
// On a download failure, filePath is passed to PA and, when that holds, to Pj, before the
// exception is rethrown so the caller still sees it.
bool exists = StringHelper.PA(this.filePath);
if (exists) {
StringHelper.Pj(this.filePath);
}
throw;
}
finally {
if (executor.GetResponseStream() != null) {
try {
executor.GetResponseStream().hu();
}
catch (System.Exception) {
}
}
}
// FileData is written only for a non-empty result: Encoding "NONE" selects YA and any other value
// Qt. Success "true" is written in either case.
bool hasData = data != null && data.Length > 0;
if (hasData) {
bool raw = StringHelper.Ko(context.YY("Encoding"), "NONE");
if (raw) {
context.bA("FileData", StringHelper.YA(data));
} else {
context.bA("FileData", StringHelper.Qt(data));
}
}
context.bA("Success", "true");
context.hs();
}
protected internal static string TrimTrailingSlash(string url)
{
string result;
bool noTrailingSlash = !StringHelper.PS(url, "/", false);
if (!noTrailingSlash) {
result = StringUtil.H(url, 0, url.Length - 1);
} else {
result = url;
}
return result;
}
public string GetSuffix()
{
string suffix = null;
return suffix;
}
}
class DownloadFileOperation : DownloadOperationBase {
private string siteUrl;
/// <summary>
/// ResolveRelativePath may rewrite `this.siteUrl`, so requestUrl is formatted afterwards and uses
/// the updated site.
/// </summary>
public override void Prepare()
{
this.filePath = this.requestData.YY("file");
this.siteUrl = DownloadOperationBase.TrimTrailingSlash(this.requestData.YY("url"));
string remoteFile = StringHelper.PJ(this.requestData.YY("remotefile"), "\'", "\'\'");
string encodedPath = StringHelper.ht(this.ResolveRelativePath(remoteFile, this.siteUrl));
this.requestUrl = StringHelper.gg(urlFormat, this.siteUrl, encodedPath);
}
/// <summary>
/// Turns the remotefile value into a server-relative path and can move `this.siteUrl` to the site
/// named in that path. In the first branch, a "/sites/&lt;name&gt;" segment in the path replaces
/// the current site path or is appended to it. The other branch prefixes sitePath after normalising
/// slashes.
/// </summary>
private string ResolveRelativePath(string path, string baseUrl)
{
string sitePath = StringHelper.PJ(this.siteUrl, StringHelper.LL(this.siteUrl, true), "");
bool relative = !StringHelper.PP(path, "", true) && !StringHelper.PP(path, "", true);
if (!relative) {
try {
path = StringHelper.hc(StringHelper.PJ(path, "+", "%2B"));
}
catch (System.Exception) {
}
bool noSites = !StringHelper.Pu(path, "/sites/", true);
if (!noSites) {
int start = path.ToLower().IndexOf("/sites/");
// Both searches run on lowercased copies, so matching ignores case. Example:
// "/sites/team/Docs/a.txt" gives start 0 and end 11, the slash after "team".
int end = path.ToLower().IndexOf("/", start + "/sites/".Length);
bool notFound = start  ==  -1 || end  ==  -1;
if (!notFound) {
string sitePart = StringUtil.H(path, start, end);
if (!StringHelper.hY(sitePath)) {
this.siteUrl = StringHelper.Px(this.siteUrl, sitePath, sitePart);
} else {
this.siteUrl += sitePart;
}
// After the site part is moved into siteUrl, the path is cut to begin at "/sites/".
path = StringUtil.G(path, start);
}
} else {
// With no site path, a path that PP matches against baseUrl has that prefix removed by Px.
bool skip = !StringHelper.hY(sitePath) || !StringHelper.PP(path, baseUrl, true);
if (!skip) {
path = StringHelper.Px(path, baseUrl, "");
}
skip = StringHelper.hY(sitePath) || StringHelper.Pu(path, "/sites/", true);
if (!skip) {
baseUrl = StringUtil.H(baseUrl, 0, baseUrl.ToLower().IndexOf("/sites"));
if (StringHelper.PP(path, baseUrl, true)) {
path = StringHelper.Px(path, baseUrl, "");
this.siteUrl = baseUrl;
}
}
}
} else {
// Backslashes are turned into forward slashes before the "/" and sitePath prefixes are added.
path = StringHelper.PJ(path, "\\", "/");
if (!StringHelper.PP(path, "", false)) {
path = "/" + path;
}
if (!StringHelper.PP(path, sitePath, true)) {
path = sitePath + path;
}
}
string result = path;
return result;
}
private static readonly string urlFormat = "{0}/_api/web/GetFileByServerRelativePath(decodedurl=@v)/$value?@v=\'{1}\'";
}
}
