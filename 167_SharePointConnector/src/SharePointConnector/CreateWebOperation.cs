/*
 * Builds one or more group entries on a DirectoryService from the indexed inputs name,
 * description, ownerlogin, defaultlogin and ownertype, then submits them all with a single
 * AddGroup call. Each loop pass adds one entry and fills only those fields whose input has a value
 * at that index. The output is @affectedrows 1 on success, or 0 after a reported service error.
 */
using System;
using System.Data.Common;

namespace SharePointConnector {
internal class CreateWebOperation : ICommand {
private DirectoryService service;
public void Execute(IRequestContext request) {
service = new DirectoryService();
OperationHelper.H(request, service);
bool flag = !ODataHelper.E();
if (!flag) {
ODataHelper.gW(request, null);
service.xe("UsePlatformHTTPClient=true");
}
OperationHelper.J("name", request);
try {
// One entry is added per name value; the other inputs may be shorter, and their missing positions
// are simply skipped.
for (int index = 0; index < request.Yi("name"); index++) {
service.AddGroupEntry();
flag = request.Yi("name") <= index;
if (!flag) {
service.SetGroupName(index, request.Fz("name", index));
}
flag = request.Yi("description") <= index;
if (!flag) {
service.SetGroupDescription(index, request.Fz("description", index));
}
flag = request.Yi("ownerlogin") <= index;
if (!flag) {
service.SetOwnerIdentifier(index, request.Fz("ownerlogin", index));
}
flag = request.Yi("defaultlogin") <= index;
if (!flag) {
service.SetDefaultUserLoginName(index, request.Fz("defaultlogin", index));
}
flag = request.Yi("ownertype") <= index;
if (!flag) {
// An ownertype of "user", in any letter case, maps to 0; every other value maps to 1.
flag = !request.Fz("ownertype", index).ToLower().Equals("user");
if (!flag) {
service.SetOwnerType(index, 0);
} else {
service.SetOwnerType(index, 1);
}
}
}
service.AddGroup();
request.bA("@affectedrows", "1");
} catch (ServiceException ex) {
OperationHelper.f(request, (ServiceBase)service, (System.Exception)ex);
// Depending on ODataHelper.Pu applied to ex.t() and an empty string, the service error is either
// rethrown as a FeedState blaming the owner inputs or reported with 0 affected rows.
flag = !ODataHelper.Pu(ex.t(), "", true);
if (!flag) {
throw new FeedState("SharePointException", ODataHelper.YQ(ex) + "Owner related inputs are not valid.");
}
OperationHelper.p(request, ex);
request.bA("@affectedrows", "0");
} catch (FeedState ex) {
OperationHelper.f(request, (ServiceBase)service, (System.Exception)ex);
throw;
}
OperationHelper.C(request, service);
request.hs();
}
public string GetDefaultOutput() {
string output = "";
return output;
}
}
}
