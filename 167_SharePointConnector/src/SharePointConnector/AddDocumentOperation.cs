/*
 * Uploads a local file into a SharePoint document library through ClientObjectBase. Execute stores
 * the request for later chunk callbacks, binds the client to the library input and requires the
 * local file input. When no name passes the check, it derives one from the local path through the
 * "file.service" object. It then calls U with the path and L with the name and comment. Upload
 * failures are logged and reported, not thrown. Of the file callbacks, only OnFileChunk has a
 * body: it forwards each chunk to FileUploader using the stored context and carries flags[0] from
 * one chunk to the next.
 */
using System;
using System.Data.Common;

namespace SharePointConnector {
internal class AddDocumentOperation : ICommand, IDocumentOperation {
/// <summary>
/// Assigned at the start of Execute, and read by OnFileChunk for every chunk.
/// </summary>
private IRequestContext context;
public void Execute(IRequestContext request) {
this.context = request;
ClientObjectBase client = new ClientObjectBase((object)this);
OperationHelper.H(request, client);
OperationHelper.t("library", request);
System.Exception error;
string localFile, name, comment;
FileService fileService;
bool flag = !ODataHelper.E();
if (!flag) {
ODataHelper.gW(request, null);
client.xe("UsePlatformHTTPClient=true");
}
try {
client.bn(request.YY("library"));
} catch (System.Exception ex) {
error = ex;
OperationHelper.f(request, (ServiceBase)client, error);
// A failure while binding the library is logged and rethrown wrapped in a ClientException, before
// any file input is read.
throw new ClientException(error);
}
localFile = request.YY("file");
name = request.YY("name");
comment = OperationHelper.y("comment", request, "");
flag = !ODataHelper.hY(localFile);
if (!flag) {
throw ErrorFactory.x("SharePoint Exception", "The local filename is invalid.", new object[0]);
}
flag = !ODataHelper.hY(name);
if (!flag) {
fileService = (FileService)request.Yc("file.service");
try {
// An IOException while deriving the name is rethrown wrapped in a ClientException.
name = fileService.ig(localFile);
} catch (System.IO.IOException ex) {
throw new ClientException((System.Exception)ex);
}
}
try {
client.U(localFile);
client.L(name, comment);
OperationHelper.C(request, client);
request.bA("result", "true");
request.bu("Successfully added the document to document library " + request.YY("library"), null);
} catch (System.Exception ex) {
error = ex;
OperationHelper.f(request, (ServiceBase)client, error);
OperationHelper.p(request, error);
}
}
public string GetDefaultOutput() {
string output = "";
return output;
}
public void OnFileStart(string name, string path, string type, string url, string owner, string created, string modified, bool isFolder) {}
public void OnFileInfo(string name, string path, string type, long size, string created, string modified) {}
public void OnFileMeta(int index, string name, string value) {}
public void OnFileChunk(byte[] data, string name, string type, string path, bool[] flags) {
// Exceptions from FileUploader.p are swallowed; flags[0] then keeps its previous value because the
// assignment never happens.
try {
flags[0] = FileUploader.p(this.context, data, flags[0]);
} catch (System.Exception) {
}
}
}
}
