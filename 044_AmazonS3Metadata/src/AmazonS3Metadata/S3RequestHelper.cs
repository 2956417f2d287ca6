/*
 * Builds S3 endpoints and URLs, signs GET requests and resolves bucket regions for the command
 * classes. BuildEndpoint and BuildUrl turn a region, a provider number and an optional custom URL
 * into a host and a full URL with an encoded bucket, object and query name. ComputeSignature
 * gathers credentials and headers from the parameter bag and calls SignatureHelper.t, and
 * SignRequestOrThrow turns any failure into a 500 error. ResolveBucketRegion may send a location
 * request through S3ApiRequestHandler. It and ApplyRequestHeaders store values such as Region,
 * url, authtoken and x-amz-date in the shared bag for the request that follows.
 */
using System;

namespace AmazonS3Metadata
{
internal class S3RequestHelper
{
private static string ComputeSignature(IPropertyBag parameters, string tableName, DateParser date)
{
int serviceProvider = StringUtils.ka(parameters.pz("ServiceProvider"), 0);
string region = parameters.pz("Region");
string bucket, objectName, customUrl, accessKey, secretKey, payload, securityToken, apiTableName;
HeaderCollection headers;
bool useVirtualHosting;
string url, signature;
// When JJ holds for Region, us-east-1 is used. Otherwise, when JJ holds for
// SignatureHelper.e(region), the region is replaced by SignatureHelper.a(region).
bool check = !StringUtils.JJ(parameters.pz("Region"));
if (!check)
{
region = "us-east-1";
}
else
{
check = !StringUtils.JJ(SignatureHelper.e(region));
if (!check)
{
region = SignatureHelper.a(region);
}
}
bucket = parameters.pz("bucket");
objectName = parameters.pz("object");
customUrl = parameters.pz("CustomURL");
accessKey = parameters.pz("AccessKey");
secretKey = parameters.pz("SecretKey");
payload = parameters.pz("Payload");
securityToken = parameters.pz("SecurityToken");
check = !StringUtils.JJ(payload);
if (!check)
{
payload = "";
}
// For the bucketslocation table, the query name is location and the object is dropped, so the URL
// targets the bucket and ends in ?location=. Other tables take apiTableName from the bag.
check = !StringUtils.ks(tableName, "bucketslocation");
if (!check)
{
apiTableName = "location";
objectName = null;
} else
{
apiTableName = parameters.pz("apiTableName");
}
headers = new HeaderCollection();
// The same date feeds the x-amz-date header and the signature, so the two agree.
headers.B("x-amz-date", date.Ln(""));
headers.B("x-amz-content-sha256", SignatureHelper.D(payload));
check = StringUtils.JJ(securityToken);
if (!check)
{
headers.B("x-amz-security-token", securityToken);
}
useVirtualHosting = StringUtils.kl(parameters.pz("usevirtualhosting"), true);
url = BuildUrl(region, customUrl, useVirtualHosting, objectName, bucket, apiTableName, serviceProvider);
// The URL is written back to the bag so the signed URL is the one sent; ResolveBucketRegion reads
// it from there after signing.
parameters.LJ("url", url);
// The method argument is the literal get, so only GET requests are signed here.
signature = SignatureHelper.t("s3", accessKey, secretKey, date, region, "get", url, payload, headers);
return signature;
}

internal static string BuildUrl(string region, string customUrl, bool useVirtualHosting, string objectName, string bucket, string query, int serviceProvider)
{
string host, joined, url;
bool check = !StringUtils.JJ(objectName);
if (!check)
{
objectName = "";
} else
{
objectName = UrlEncode(objectName);
}
bucket = UrlEncode(bucket);
check = !StringUtils.JJ(query);
if (!check)
{
query = "";
}
host = BuildEndpoint(region, customUrl, serviceProvider);
check = serviceProvider == 255;
if (!check)
{
check = !useVirtualHosting;
if (!check)
{
host = bucket + "." + host;
}
host = "https://" + host;
}
check = !useVirtualHosting;
string[] parts;
if (!check)
{
parts = new string[5];
parts[0] = host;
parts[1] = objectName;
parts[2] = "?";
parts[3] = query;
parts[4] = "=";
joined = string.Concat(parts);
} else
{
parts = new string[7];
parts[0] = host;
parts[1] = bucket;
parts[2] = "/";
parts[3] = objectName;
parts[4] = "?";
parts[5] = query;
parts[6] = "=";
joined = string.Concat(parts);
}
url = joined;
return url;
}

/// <summary>
/// Percent-encodes each UTF-8 byte outside the listed letters, digits and !-_.*'/~ as % plus
/// uppercase hex. For example, é becomes %C3%A9, while slashes stay unescaped so they remain path
/// separators.
/// </summary>
private static string UrlEncode(string value)
{
byte[] bytes = null;
bytes = System.Text.Encoding.UTF8.GetBytes(value);
JsonPath builder = new JsonPath();
char character;
string encoded;
bool check = bytes == null;
if (!check)
{
foreach (byte current in bytes)
{
character = (char)current;
check = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!-_.*'/~".IndexOf(character) < 0;
if (!check)
{
builder.Oh(character);
} else
{
builder.Oh("%" + System.Convert.ToString(current > 0 ? current : current + 256, 16).ToUpper());
}
}
}
encoded = builder.ToString();
return encoded;
}

/// <summary>
/// Provider 255 returns customUrl unchanged. Provider 0 gives s3. plus SignatureHelper.j(region)
/// and a slash, and provider 3 gives s3. plus the region and a fixed host suffix. Any other value
/// yields just s3. with nothing appended. No scheme is added here; callers prepend https except for
/// provider 255.
/// </summary>
public static string BuildEndpoint(string region, string customUrl, int serviceProvider)
{
JsonPath endpoint = new JsonPath("s3.");
string result;
bool check = !(serviceProvider == 255);
if (!check)
{
result = customUrl;
}
else
{
check = !(serviceProvider == 0);
if (!check)
{
endpoint.Oh(SignatureHelper.j(region)).Oh("/");
} else
{
check = !(serviceProvider == 3);
if (!check)
{
endpoint.Oh(region).Oh(".wasabisys.com/");
}
}
result = endpoint.ToString();
}
return result;
}

/// <summary>
/// Any exception from ComputeSignature is replaced by a 500 error with a fixed message, and the
/// original exception is not attached.
/// </summary>
internal static string SignRequestOrThrow(IPropertyBag parameters, string tableName, DateParser date)
{
string signature;
try
{
signature = ComputeSignature(parameters, tableName, date);
}
catch (System.Exception)
{
throw ErrorFactory.CreateError("500", "Unable to generate signature for authentication.", new object[0]);
}
string result = signature;
return result;
}

/// <summary>
/// Always allows the location lookup when the connection's region settings call for it.
/// </summary>
public static string ResolveRegion(IActionContext context, IPropertyBag parameters)
{
string region = ResolveBucketRegion(context, parameters, true);
return region;
}

/// <summary>
/// The starting region is SignatureHelper.a of StringUtils.ke(Region, AWSRegion) from the
/// connection settings.
/// </summary>
public static string ResolveBucketRegion(IActionContext context, IPropertyBag parameters, bool lookupLocation)
{
DateParser date = DateParser.q();
S3Connection connection = (S3Connection)context.pr("connection");
string region = connection.kA("Region");
string awsRegion = connection.kA("AWSRegion");
string resolved = SignatureHelper.a(StringUtils.ke(region, awsRegion));
bool isDefaultRegion = StringUtils.JJ(region) && StringUtils.ks(awsRegion, "NORTHERNVIRGINIA");
string token, url;
IPropertyBag[] results;
string result;
// A location request is signed and sent only when lookupLocation is true, JJ holds for Region and
// AWSRegion matches NORTHERNVIRGINIA under ks. The first result's _ value becomes the region, and
// us-east-1 is used when there are no results or JJ holds for that value.
bool check = !lookupLocation || !isDefaultRegion;
if (!check)
{
parameters.LJ("requesttype", "get");
parameters.LJ("repeatelementxpath", "/LocationConstraint");
// Signing comes before reading url because ComputeSignature writes the location URL into the bag.
token = SignRequestOrThrow(parameters, "bucketslocation", date);
parameters.LJ("authtoken", token);
url = parameters.pz("url");
parameters.LJ("x-amz-date", date.Ln(""));
parameters.LJ("url", url);
results = context.wU((IConnectorHandler)new S3ApiRequestHandler(), parameters);
resolved = results.Length > 0 ? results[0].pz("_") : "us-east-1";
check = !StringUtils.JJ(resolved);
if (!check)
{
resolved = "us-east-1";
}
}
check = !StringUtils.JJ(SignatureHelper.e(resolved));
if (!check)
{
resolved = SignatureHelper.a(resolved);
}
// On every path, the final region is stored and the request is signed again for bucketslocation,
// so the authtoken and url left in the bag match that region.
parameters.LJ("Region", resolved);
token = SignRequestOrThrow(parameters, "bucketslocation", date);
parameters.LJ("authtoken", token);
result = resolved;
return result;
}

public static void ApplyRequestHeaders(S3Connection connection, IPropertyBag parameters, string tableName)
{
DateParser date = DateParser.q();
string customUrl = parameters.pz("CustomURL");
int serviceProvider = StringUtils.ka(parameters.pz("ServiceProvider"), 0);
bool useVirtualHosting = StringUtils.kl(parameters.pz("usevirtualhosting"), true);
string objectName = parameters.pz("object");
string bucket = parameters.pz("bucket");
string apiTableName = parameters.pz("apitablename");
string region = parameters.pz("Region");
string token;
// The region is adjusted through SignatureHelper.a when JJ holds for SignatureHelper.e(region), as
// in ComputeSignature.
bool check = !StringUtils.JJ(SignatureHelper.e(region));
if (!check)
{
region = SignatureHelper.a(region);
}
parameters.LJ("Region", region);
// When JJ does not hold for SecurityToken and ConnectionHelper.e(connection) is false, the token
// is passed on as x-amz-security-token and the URL is built without signing. Otherwise the request
// is signed, and the result is stored under authtoken, the key S3ApiRequestHandler looks up.
check = StringUtils.JJ(parameters.pz("SecurityToken")) || ConnectionHelper.e(connection);
if (!check)
{
parameters.LJ("x-amz-security-token", parameters.pz("SecurityToken"));
parameters.LJ("url", BuildUrl(region, customUrl, useVirtualHosting, objectName, bucket, apiTableName, serviceProvider));
} else
{
token = SignRequestOrThrow(parameters, tableName, date);
parameters.LJ("authtoken", token);
}
// x-amz-date comes from the same date used for signing and is set in both branches.
parameters.LJ("x-amz-date", date.Ln(""));
}
}
}
