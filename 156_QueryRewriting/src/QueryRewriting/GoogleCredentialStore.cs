using System; using System.Text;
namespace QueryRewriting {
internal sealed class GoogleCredentialStore : AwsCredentialStore
{
internal sealed class MetadataTokenFetcher
{
private readonly IConnectionHost host;

private string tokenType;

private int expiresIn;

private string accessToken;

private string projectId;

private string serviceAccount;

public MetadataTokenFetcher(IConnectionHost host)
{
this.host = host;
}

/// <summary>
/// Meaningful only after Fetch; before it, the null fields join into a single space.
/// </summary>
public string GetAuthorization()
{
string text = this.tokenType + " " + this.accessToken;
string result = text;
return result;
}

public string GetProjectId()
{
string text = this.projectId;
string result = text;
return result;
}

public void Fetch()
{
TestContext request = ColumnMapRewriter.Bp((Connection)this.host);
request.W("Metadata-Flavor", "Google");
RawHttpWriter writer = new RawHttpWriter(request);
request.TF("http://metadata.google.internal/computeMetadata/v1/project/project-id");
Fc projectCall = new Fc();
this.projectId = projectCall.R(writer, "GET");
request.TF("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/");
Fc accountsCall = new Fc();
// The last line of the account list is used, or "default/" when the list is empty.
string[] accounts = StringUtil2.kX(accountsCall.R(writer, "GET"), '\n');
if (accounts.Length != 0)
{
this.serviceAccount = accounts[accounts.Length - 1];
}
else
{
this.serviceAccount = "default/";
}
request.A("application/json");
request.b("application/json");
// The account sits directly before "token", so it must carry its own trailing '/', as the
// "default/" fallback does.
string format = "http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/{0}token";
string[] arguments = new string[1];
arguments[0] = this.serviceAccount;
request.TF(StringUtil2.gB(format, arguments));
JsonNavigator json = new JsonNavigator();
json.bT("StringProcessingOptions=1");
Fc tokenCall = new Fc();
json.E(tokenCall.R(writer, "GET"));
json.Si();
// Reads token_type, expires_in and access_token from the JSON reply; GetAuthorization later joins
// the first and third with a space.
json.bW("/json/token_type");
this.tokenType = json.B();
json.bW("/json/expires_in");
this.expiresIn = StringUtil2.uB(json.B(), 0);
json.bW("/json/access_token");
this.accessToken = json.B();
}
}

public GoogleCredentialStore(IConnectionHost host, string location) : base(host, location, AwsCredentialStore.StoragePath.gsPrefixes)
{
}

protected internal override void ConfigureClient()
{
this.client.zo("GOOGLE_STORAGE");
GoogleCredentialStore.MetadataTokenFetcher fetcher = new GoogleCredentialStore.MetadataTokenFetcher(this.settings);
fetcher.Fetch();
this.client.gH("OAuthAuthorization=" + fetcher.GetAuthorization());
this.client.gH("GoogleProjectId=" + fetcher.GetProjectId());
}
}}
