/*
 * Adds a file as an attachment to a SharePoint list item through ListItemService, then reports the
 * resulting URL. Execute reads the list, item id and file inputs and requires a site URL. It
 * registers itself as the service's result handler and then calls AddAttachment. When stream
 * content is supplied, the filename input names the attachment and the stream supplies its bytes.
 * ProcessResult builds the output URL from the stored siteUrl, so Execute must set siteUrl before
 * the service returns results.
 */
using System;
using System.Data.Common;
using System.Linq.Expressions;
using System.Security;
using System.Web;

namespace SharePointConnector {
internal class AddAttachmentOperation : ICommand, IResultHandler {
/// <summary>
/// Site URL with a guaranteed trailing slash, written in Execute and read again in ProcessResult.
/// </summary>
private string siteUrl;
public void Execute(IRequestContext request) {
ListItemService service = new ListItemService((object)this);
OperationHelper.H(request, service);
string cookies, listName, itemId, file;
ClientConnection connection;
bool flag = !ODataHelper.E();
if (!flag) {
ODataHelper.gW(request, null);
service.GetSetting("UsePlatformHTTPClient=true");
}
cookies = service.GetSetting("HttpCookies");
flag = ODataHelper.hY(cookies);
if (!flag) {
service.GetSetting("HttpCookies=" + cookies);
}
listName = request.YY("list") == null ? "" : request.YY("list");
itemId = request.YY("itemid") == null ? "" : request.YY("itemid");
// Backslashes become forward slashes, so "docs\a.txt" is sent as "docs/a.txt".
file = request.YY("file") == null ? "" : request.YY("file").Replace("\\", "/");
flag = ODataHelper.hY(file);
if (!flag) {
connection = (ClientConnection)request.Yl("connection");
connection.W(ActionTypes.bnz, "AddAttachment");
}
try {
this.siteUrl = request.YY("siteurl");
flag = !ODataHelper.hY(this.siteUrl);
if (!flag) {
throw ErrorFactory.x("SharePoint Exception", "URL is null or empty.", new object[0]);
}
// Forces a trailing slash so that appending the service result, e.g. "Lists/a/1.txt", yields a
// well-formed URL.
this.siteUrl = this.siteUrl.EndsWith("/") ? this.siteUrl : this.siteUrl + "/";
service.Ci(this);
service.SetListName(listName);
service.CQ("/soap:Envelope/soap:Body/AddAttachmentResponse/");
flag = request.Yl("stream:content") == null;
if (!flag) {
flag = !ODataHelper.hY(request.YY("filename"));
if (!flag) {
throw new ServiceException(908, "FileName is required when content is not null");
}
file = request.YY("filename");
service.SetHandler((ResultHandler)request.Yl("stream:content"));
}
service.AddAttachment(itemId, file);
} catch (ServiceException ex) {
OperationHelper.f(request, (ServiceBase)service, (System.Exception)ex);
OperationHelper.p(request, ex);
request.bA("Success", "false");
request.bA("URL", null);
request.hs();
} catch (FeedState ex) {
OperationHelper.f(request, (ServiceBase)service, (System.Exception)ex);
throw;
}
OperationHelper.C(request, service);
}
public string GetDefaultOutput() {
string output = null;
return output;
}
public void ProcessResult(IRequestContext request) {
PropertyBag row = request.hR();
string result = row.vR("addattachmentresult");
row.vb(false);
bool flag = !ODataHelper.hY(result);
if (!flag) {
row.bl("Success", "false");
} else {
// The attachment URL is the slash-terminated site URL followed by the returned addattachmentresult
// value.
row.bl("url", this.siteUrl + result);
row.bl("Success", "true");
}
request.hs();
}
}
}
