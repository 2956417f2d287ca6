/*
 * Creates a document library through ClientObjectBase. It binds the library input, calls CO(true)
 * and then S with the name input. It always writes exactly one Success row: "true" on completion,
 * or "false" after the error is logged and reported.
 */
using System;
using System.Data.Common;

namespace SharePointConnector {
internal class CreateLibraryOperation : ICommand {
public void Execute(IRequestContext request) {
ClientObjectBase client = new ClientObjectBase((object)this);
OperationHelper.H(request, client);
string name;
bool flag = !ODataHelper.E();
if (!flag) {
ODataHelper.gW(request, null);
client.xe("UsePlatformHTTPClient=true");
}
try {
client.bn(request.YY("library"));
name = request.YY("name");
client.CO(true);
client.S(name);
WriteResult(request, true);
} catch (System.Exception ex) {
OperationHelper.f(request, (ServiceBase)client, ex);
OperationHelper.p(request, ex);
WriteResult(request, false);
}
}
/// <summary>
/// Both the success and the failure path end here, so the caller always gets one row.
/// </summary>
private void WriteResult(IRequestContext request, bool success) {
request.bA("Success", success ? "true" : "false");
request.hs();
}
public string GetDefaultOutput() {
string output = "";
return output;
}
}
}
