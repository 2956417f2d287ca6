using System; using QueryRewriting;
namespace QueryRewriting {
internal sealed class CredentialStoreFactory
{
public IStringReader CreateStore(IConnectionHost host, string name, string location)
{
bool nonInteractive = OAuthManager.IsNonInteractive(host) && !StringUtil2.uD(host.rx("ForceStoreOAuthTokens"), false);
location = StringUtil2.uX(location, "");
bool useStore = nonInteractive || !location.Equals("");
IStringReader result;
if (!useStore)
{
result = null;
}
else if (location.StartsWith("memory://"))
{
result = QKa.D(location);
}
else if (nonInteractive)
{
object[] parts = new object[4];
parts[0] = "memory://";
parts[1] = name;
parts[2] = "/";
parts[3] = host.rx("OAuthSettingsLocation").GetHashCode();
string text = string.Concat(parts);
result = QKa.D(text);
}
else if (location.StartsWith("registry://"))
{
result = RegistryDsnStore.Create(host, location);
}
else if (AwsCredentialStore.IsStorageUri(location))
{
result = AwsCredentialStore.Create(host, location);
}
else if (location.StartsWith("externalToken://"))
{
throw SqlExceptionFactory.CreateExceptionForInstance(ErrorCode.InvalidArgument, "externalToken:// indicates external token store, but none was configured");
}
else
{
result = new QKS(StringUtil2.NE(location));
}
return result;
}
}}
