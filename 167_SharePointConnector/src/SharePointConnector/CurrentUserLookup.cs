/*
 * Fetches the signed-in user's record from the site's /_api/web/currentuser endpoint. It gives a
 * RestRequestExecutor settings that carry the request URL and the repeat-element XPath, with
 * itself as response handler. ParseUserResponse then writes Id, Title, Email and IsSiteAdmin into
 * one output row.
 */
using System.Data.Common;

namespace SharePointConnector {
internal class CurrentUserLookup : ICommand, IResponseHandler {
private IRequestContext context;
public void Execute(IRequestContext request) {
context = request;
PropertyBag settings = context.hP();
ODataHelper.Sc(context.hO(), settings, false);
string url = context.YY("url");
string requestUrl = ODataHelper.gT("{0}/_api/web/currentuser", url);
settings.bl("Url", requestUrl);
settings.bl("repeatElementXPath", "/entry/content/properties/");
context.Re((ICommand)new RestRequestExecutor(), settings, (IResponseHandler)this);
}
public string GetDefaultOutput() {
string output = null;
return output;
}
public void ParseUserResponse(PropertyBag response) {
string id = response.vR("Id");
string title = response.vR("Title");
string email = response.vR("Email");
string isSiteAdmin = response.vR("IsSiteAdmin");
// The current row's property bag and item list are replaced with fresh ones before the user fields
// are written into them.
context.hR().vD(new global::PropertyBag());
context.hR().vj(new ItemList());
context.bA("Id", id);
context.bA("Title", title);
context.bA("Email", email);
context.bA("IsSiteAdmin", isSiteAdmin);
context.hs();
}
}
}
