/*
 * Uploads file content into a SharePoint folder with the REST AddUsingPath call. The content comes
 * from the stream:content input or, when InputFilePath is given, from a file reader that replaces
 * it; at least one of them is required. The whole content is read into a byte array and written
 * into a buffer, which becomes the POST body. On status 200, the /json/d node of the response is
 * handed to ProcessResult, which writes an Id and Success row.
 */
using System.Data.Common;

namespace SharePointConnector {
internal class UploadDocumentOperation : SharePointRequestBase, ICommand, IResultHandler {
public void Execute(IRequestContext request) {
string siteUrl = request.YY("Url");
// The file name and folder path go inside quoted decodedurl arguments, so each is passed through
// PJ with quote doubling, then hj, then PJ mapping "+" to "%20".
string fileName = ODataHelper.PJ(ODataHelper.hj(ODataHelper.PJ(request.YY("FileName"), "'", "''")), "+", "%20");
string relativeUrl = ODataHelper.PJ(ODataHelper.hj(ODataHelper.PJ(request.YY("RelativeUrl"), "'", "''")), "+", "%20");
string inputFilePath = request.YY("InputFilePath");
// Overwrite falls back to "true" when the input fails the hY check.
string overwrite = !ODataHelper.hY(request.YY("Overwrite")) ? request.YY("Overwrite") : "true";
ResultHandler content = (ResultHandler)request.Yl("stream:content");
ClientConnection connection;
BufferWriter writer;
byte[] data;
string response;
ActionResponder responder;
bool flag = !ODataHelper.hY(inputFilePath) || content != null;
if (!flag) {
throw new FeedState("500", "Either InputFilePath or Content is required.");
}
flag = ODataHelper.hY(inputFilePath);
if (!flag) {
connection = (ClientConnection)request.Yl("connection");
connection.W(ActionTypes.bnz, "UploadDocument");
// A file path takes precedence: the stream read from the file replaces any stream:content input.
content = (ResultHandler)FileReaderHelper.y(request, inputFilePath, 2);
}
UploadDocumentOperation operation = this;
string format = uploadUrl;
string[] parts = new string[4];
parts[0] = siteUrl;
parts[1] = relativeUrl;
parts[2] = fileName;
parts[3] = overwrite;
operation.uploadUrl = ODataHelper.gg(format, parts);
writer = new BufferWriter();
data = ODataHelper.B(content);
writer.G(data, 0, data.Length);
this.Initialize(request, uploadUrl);
client.p(writer.I());
response = new HttpRequestSender().J(client, "POST");
// A status other than 200 produces neither an output row nor an exception here.
flag = !(client.V() == 200);
if (!flag) {
responder = new ActionResponder(request);
responder.W((IResultHandler)this);
responder.S(response, "/json/d");
}
}
public string GetDefaultOutput() {
string output = null;
return output;
}
public void ProcessResult(IRequestContext request) {
// The UniqueId from the response row becomes the Id output.
string uniqueId = request.hR().vR("UniqueId");
request.bA("Id", uniqueId);
request.bA("Success", "true");
request.hs();
}
private string uploadUrl = "{0}/_api/web/GetFolderByServerRelativePath(decodedurl='{1}')/Files/AddUsingPath(decodedurl='{2}',overwrite={3})";
}
}
