/*
 * Handles the auth-URL authentication command. The URL comes from ODataHelper.LL applied to the
 * data context's "url" value, and execution is handed to the base U with a helper labelled
 * "AuthURL".
 */
using System.Data.Common;

namespace SharePointConnector {
internal class AuthUrlAuthentication : UrlAuthenticationBase, ICommand {
public string GetDefaultOutput() {
string output = "";
return output;
}
public override string BuildUrl(IDataContext dataContext, RequestBuilderBase builder) {
string url = ODataHelper.LL(dataContext.wR("url"), true);
return url;
}
public void Execute(IRequestContext request) {
U(request, new SharePointAuthHelper("AuthURL"));
}
}
}
