/*
 * Moves or renames a SharePoint file with the REST MoveToUsingPath call. Execute derives the site
 * path from the URL input and makes the source and destination server-relative by prefixing a
 * slash and the site path where needed. It then fills moveUrl and sends it through the base
 * class's Initialize and client.p(). For MoveAttachmentOrDocument, the destination is the
 * destination folder plus the source file name; for any other operation, the file name in the
 * source path is replaced by newFileName.
 */
using System.Data.Common;
using System.IO;

namespace SharePointConnector {
internal class MoveDocumentOperation : SharePointRequestBase, ICommand {
public void Execute(IRequestContext request) {
string siteUrl = request.YY("url");
siteUrl = ODataHelper.PS(siteUrl, "/", true) ? StringUtil.H(siteUrl, 0, siteUrl.Length - 1) : siteUrl;
// The site path is what remains of the site URL after the part returned by LL is removed; for a
// root site it can be empty, and the prefixing steps below are then skipped.
string sitePath = ODataHelper.PJ(siteUrl, ODataHelper.LL(siteUrl, true), "");
string sourceUrl = request.YY("sourceFileURL");
sourceUrl = (ODataHelper.PP(sourceUrl, "/", true) ? "" : "/") + sourceUrl;
string fileName, destinationUrl;
bool flag = ODataHelper.hY(sitePath) || ODataHelper.PP(sourceUrl, sitePath, true);
if (!flag) {
sourceUrl = sitePath + sourceUrl;
}
try {
// An IOException while extracting the file name becomes a "500" error asking for a file URL with a
// name and extension.
fileName = ODataHelper.Q(sourceUrl);
} catch (System.IO.IOException) {
throw new FeedState("500", "Please provide proper File Url with correct filename and extension.");
}
flag = !ODataHelper.Ko(request.YY("operationname"), "MoveAttachmentOrDocument");
if (!flag) {
// The file name is appended to the folder with exactly one slash between them, whether or not the
// folder input ends in "/".
destinationUrl = request.YY("DestinationFolderURL") + (ODataHelper.PS(request.YY("DestinationFolderURL"), "/", true) ? fileName : "/" + fileName);
} else {
destinationUrl = ODataHelper.PJ(sourceUrl, fileName, request.YY("newFileName"));
}
destinationUrl = (ODataHelper.PP(destinationUrl, "/", true) ? "" : "/") + destinationUrl;
flag = ODataHelper.hY(sitePath) || ODataHelper.PP(destinationUrl, sitePath, true);
if (!flag) {
destinationUrl = sitePath + destinationUrl;
}
sourceUrl = ODataHelper.ht(ODataHelper.PJ(sourceUrl, "'", "''"));
destinationUrl = ODataHelper.ht(ODataHelper.PJ(destinationUrl, "'", "''"));
MoveDocumentOperation operation = this;
string format = moveUrl;
string[] parts = new string[3];
parts[0] = siteUrl;
parts[1] = sourceUrl;
parts[2] = destinationUrl;
operation.moveUrl = ODataHelper.gg(format, parts);
this.Initialize(request, moveUrl);
client.p();
// Success is written only after client.p() returns; an exception from it propagates without any
// output row.
request.bA("Success", "true");
request.hs();
}
public string GetDefaultOutput() {
string output = null;
return output;
}
private string moveUrl = "{0}/_api/web/GetFileByServerRelativePath(decodedurl='{1}')/MoveToUsingPath(decodedurl='{2}')";
}
}
