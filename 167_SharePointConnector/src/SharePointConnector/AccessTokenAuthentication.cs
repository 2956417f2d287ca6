/*
 * Handles the access-token authentication command. The URL comes from ODataHelper.LL applied to
 * the data context's "url" value, and execution is handed to the base H with a helper labelled
 * "AccessToken".
 */
using System.Data.Common;

namespace SharePointConnector {
internal class AccessTokenAuthentication : AuthenticationBase, ICommand {
public string GetDefaultOutput() {
string output = "";
return output;
}
public override string BuildUrl(IDataContext dataContext, RequestBuilderBase builder) {
string url = ODataHelper.LL(dataContext.wR("url"), true);
return url;
}
public void Execute(IRequestContext request) {
H(request, new SharePointAuthHelper("AccessToken"));
}
}
}
