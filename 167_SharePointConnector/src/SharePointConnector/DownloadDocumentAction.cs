/*
 * Prepares a document download by validating the required inputs, resolving the library name and
 * building a REST GetFileByServerRelativePath URL. Prepare stores filePath and requestUrl on the
 * base class for the download to use. BuildDownloadUrl takes RemoteFile in one of two forms. A
 * full http(s) URL is checked against the site's base URL and the library name, and an error is
 * raised when either check fails. Any other value is treated as a path inside the library and
 * prefixed with the site path.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Security;

namespace SharePointConnector {
internal class DownloadDocumentAction : DownloadOperationBase {
public override void Prepare() {
string url, remoteFile, library;
string[] inputs = RequiredInputs;
// Every required input is checked before any of them is read; the first missing one raises a "500"
// error that names it.
for (int index = 0; index < inputs.Length; index++) {
string input = inputs[index];
bool present = !ODataHelper.hY(this.requestData.YY(input));
if (!present) {
string code = "500";
string message = "The input, '{0}' must be specified.";
object[] args = new object[1];
args[0] = input;
throw ErrorFactory.x(code, message, args);
}
}
filePath = this.requestData.YY("file");
url = this.requestData.YY("url");
remoteFile = this.requestData.YY("remotefile");
library = this.ResolveLibraryName(this.requestData.YY("library"));
requestUrl = BuildDownloadUrl(url, library, remoteFile);
}
public static string BuildDownloadUrl(string siteUrl, string library, string remoteFile) {
siteUrl = DownloadOperationBase.TrimTrailingSlash(siteUrl);
string path, baseUrl, sitePath;
int slashIndex;
string result;
bool flag = !ODataHelper.PP(remoteFile, "http://", true) && !ODataHelper.PP(remoteFile, "https://", true);
object[] args;
string[] parts;
if (!flag) {
remoteFile = ODataHelper.hc(ODataHelper.PJ(remoteFile, "+", "%2B"));
baseUrl = ODataHelper.LL(siteUrl, true);
flag = !ODataHelper.PP(remoteFile, baseUrl, true);
if (!flag) {
flag = !ODataHelper.Pu(remoteFile, library, true);
if (!flag) {
path = ODataHelper.PJ(remoteFile, ODataHelper.LL(remoteFile, true), "");
// In the full-URL branch, the site URL is re-cut from RemoteFile between the base URL's position
// and the character before the library name; both positions are found case-insensitively.
siteUrl = StringUtil.H(remoteFile, remoteFile.ToLower().IndexOf(baseUrl.ToLower()), remoteFile.ToLower().IndexOf(library.ToLower()) - 1);
} else {
string source = "DownloadDocument";
string message = "The input '{0}' must be consistent with the input '{1}'.";
args = new object[2];
args[0] = "Library";
args[1] = "RemoteFile";
throw ErrorFactory.x(source, message, args);
}
} else {
string source = "DownloadDocument";
string message = "The 'RemoteFile' input doesn't start with the value of 'URL' connection property '{0}'.";
args = new object[1];
args[0] = baseUrl;
throw ErrorFactory.x(source, message, args);
}
} else {
sitePath = "";
slashIndex = siteUrl.IndexOf("/", 8);
flag = slashIndex <= -1;
if (!flag) {
sitePath = "/" + StringUtil.G(siteUrl, slashIndex + 1);
}
// Site URLs ending in "-my.sharepoint.com" also get the library and the first segment of
// RemoteFile appended before the URL is formatted.
flag = !siteUrl.ToLower().EndsWith("-my.sharepoint.com");
if (!flag) {
parts = new string[5];
parts[0] = siteUrl;
parts[1] = "/";
parts[2] = library;
parts[3] = "/";
parts[4] = GetFirstSegment(remoteFile);
siteUrl = string.Concat(parts);
}
remoteFile = ODataHelper.PJ(remoteFile, "\\", "/");
flag = ODataHelper.PP(remoteFile, "/", false);
if (!flag) {
remoteFile = "/" + remoteFile;
}
// For sitePath "/sites/team", library "Docs" and RemoteFile "/a/b.docx", this gives
// "/sites/team/Docs/a/b.docx".
path = sitePath + "/" + library + remoteFile;
}
path = ODataHelper.PJ(path, "'", "''");
path = ODataHelper.hK(path);
string format = DownloadUrlFormat;
parts = new string[2];
parts[0] = siteUrl;
parts[1] = path;
result = ODataHelper.gg(format, parts);
return result;
}
/// <summary>
/// Returns the first folder name of a path. The slash search starts at index 1, and the start skips
/// a leading '/'. A path with no further slash, such as "report.docx", gives an empty segment.
/// </summary>
private static string GetFirstSegment(string path) {
int slashIndex = path.IndexOf('/', 1);
int start = path[0] == '/' ? 1 : 0;
string segment;
bool flag = slashIndex <= -1;
if (!flag) {
segment = StringUtil.H(path, start, slashIndex);
} else {
segment = "";
}
return segment;
}
/// <summary>
/// Opens a ClientSession from the connection and looks up the lower-cased library. When the session
/// has a usable "other:entitytypename" value for it, the name from EntityTypeResolver.f is
/// returned; otherwise the input name is returned unchanged. A failure to open the session is
/// raised as a DownloadDocument error.
/// </summary>
private string ResolveLibraryName(string library) {
string name = library;
ClientConnection connection = (ClientConnection)this.requestData.Yl("connection");
ClientSession session;
try {
session = new ClientSession(connection.TD(null, null, null));
} catch (System.Exception ex) {
throw ErrorFactory.x("DownloadDocument", ODataHelper.YQ(ex), new object[0]);
}
string entityTypeName, result;
bool flag = !session.C(library.ToLower());
if (!flag) {
entityTypeName = session.Oc(library.ToLower(), "other:entitytypename");
flag = ODataHelper.hY(entityTypeName);
if (!flag) {
name = EntityTypeResolver.f(entityTypeName);
}
}
result = name;
return result;
}
private static readonly string DownloadUrlFormat = "{0}/_api/web/GetFileByServerRelativePath(decodedurl=@p1)/$value?@p1='{1}'";
public static string[] RequiredInputs = new string[]{"library", "remotefile"};
}
}
