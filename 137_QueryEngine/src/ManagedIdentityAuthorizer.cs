/*
 * Requests an OAuth access token from a managed-identity token endpoint and publishes it as
 * output. WriteReport picks the endpoint from two environment variables, builds the GET query,
 * sends it and parses the JSON reply. It then stores the token and its lifetime in seconds on the
 * connection as persisted options and pushes them as outputs of a new item. GetReport returns
 * null.
 */
using System;
namespace QueryEngine
{ 
/// <summary>
/// AzureMSI FetchScheme.
/// </summary>
internal class ManagedIdentityAuthorizer : IReportWriter
{
#region Methods
/// <summary>
/// Get new OAuth Access Token via Managed Identity.
/// </summary>
public void WriteReport(IDocumentEditor editor) {
IDocumentNode input = editor.NewItem(); 
StringUtil.CopyAttributes(editor.GetInputItem(), input, false); 
// A pool key already on the input item is kept, and the default is set only when it is missing or
// empty.
bool skip = input.GetAttributeLength("connectionpoolkey") > 0; 
if (!skip) input.SetAttribute("connectionpoolkey", "OAuthOputils"); 
DataConnection connection = (DataConnection)editor.GetObject("connection"); 
string clientId = connection.GetOptionString("oauthclientid"); 
HttpRequest request = new HttpRequest(input); 
string msiEndpoint = System.Environment.GetEnvironmentVariable("MSI_ENDPOINT"); 
string msiSecret = System.Environment.GetEnvironmentVariable("MSI_SECRET"); 
// App Service mode needs both variables to be non-empty; if either is missing, the fixed metadata
// endpoint and its header are used instead.
bool useAppService = !StringUtil.IsNullOrEmpty(msiEndpoint) && !StringUtil.IsNullOrEmpty(msiSecret); 
string endpoint = useAppService ? msiEndpoint : "http://169.254.169.254/metadata/identity/oauth2/token"; 
ItemList<NameValuePair> query = new ItemList<NameValuePair>(); 
query.Add(new NameValuePair("api-version", useAppService ? "2017-09-01" : "2018-02-01")); 
skip = StringUtil.IsNullOrEmpty(clientId); 
// The client id parameter is named differently in the two modes, and it is left out when no
// oauthclientid is configured.
if (!skip) query.Add(new NameValuePair(useAppService ? "clientid" : "client_id", clientId)); 
string resource = input.GetAttribute("Resource"); 
skip = StringUtil.IsNullOrEmpty(resource); 
if (!skip) query.Add(new NameValuePair("resource", resource)); 
request.SetUrl(endpoint + DbUtilities.BuildQueryString(query)); 
request.SetContentType("application/json"); 
request.SetAccept("application/json"); 
// skip stays true in metadata mode and is reused below to choose how the expiry is read.
skip = !useAppService; 
if (!skip) request.AddHeader("Secret", msiSecret); 
else request.AddHeader("Metadata", "true");
request.SetIsOAuthRequest(true); 
request.SetMaskedFields("access_token,refresh_token");
ScriptRequest body = new ScriptRequest(request); 
HttpClient client = new HttpClient(); 
string response = client.Send(body, "GET"); 
ProviderSession session = new ProviderSession(); 
session.SetJsonMode(true);
// A failed script run, or a reply without access_token, is reported as one CdcException with code
// "500".
try { session.ExecuteScript(response); session.SelectPath("/json/access_token"); } catch (System.Exception) { throw new CdcException("500", "Failed to get Managed Identities OAuth Access Token"); } 
string accessToken = StringUtil.DecodeValue(session.GetValue(), true); 
connection.SetOption("_persist_oauthaccesstoken", accessToken);
string expiresIn;
if (!skip) { 
session.SelectPath("/json/expires_on"); 
// App Service replies give an absolute expires_on, which is parsed with this format and turned
// into seconds from now.
System.DateTime expiresOn = TimeValueBox.Parse(StringUtil.DecodeValue(session.GetValue(), true), "MM/dd/yy HH:mm:ss zzzz").ToDateTime(); 
// Ticks are turned into milliseconds and then into seconds with integer division; for example, an
// expiry 3600 s ahead differs by 36,000,000,000 ticks, which gives 3,600,000 ms and then 3600.
long seconds = (expiresOn.Ticks / 10000 - System.DateTime.Now.Ticks / 10000) / 1000; 
expiresIn = "" + seconds; 
} else { 
// The metadata endpoint already returns a relative lifetime in seconds, which is passed on as it
// is.
session.SelectPath("/json/expires_in"); 
expiresIn = StringUtil.DecodeValue(session.GetValue(), true); 
} 
connection.SetOption("_persist_oauthexpiresin", expiresIn);
editor.SetOutput("OAuthAccessToken", accessToken); 
editor.SetOutput("ExpiresIn", expiresIn); 
editor.PushItem(); 
}

public string GetReport() {
string report = null; 
return report; 
}
#endregion
}
}
