/*
 * Builds a presigned URL for one object in a bucket. The expiry comes from the Expires input
 * converted by ExpiryHelper.B. Before the URL is built, response-header overrides are handed to
 * the client as Name=value setting strings. The URL is returned both as the url field and as the
 * message text.
 */
using System;

namespace AmazonS3Metadata
{
internal class CreatePresignedUrlCommand : IConnectorHandler
{
public string GetDescription()
{
string description = "";
return description;
}

public void Execute(IActionContext context)
{
string bucket = context.pk("Bucket");
string objectName = context.pk("Object");
string expires = context.pk("Expires");
S3Client client = new S3Client();
string[] names;
string value, disposition, url;
bool check = !StringUtils.W();
if (!check)
{
StringUtils.Ne(context, null);
client.dk("UsePlatformHTTPClient=true");
}
client.u(bucket);
ResponseLogger.R(context, client);
string[] parameterNames = new string[6];
parameterNames[0] = "ResponseContentType";
parameterNames[1] = "ResponseContentLanguage";
parameterNames[2] = "ResponseExpires";
parameterNames[3] = "ResponseCacheControl";
parameterNames[4] = "ResponseContentDisposition";
parameterNames[5] = "ResponseContentEncoding";
names = parameterNames;
// Each name is read in lowercase, so ResponseContentType comes from the responsecontenttype input.
// Names for which StringUtils.JJ holds are skipped, and the rest become settings such as
// ResponseContentType=text/plain.
foreach (string name in names)
{
value = context.pk(name.ToLower());
check = StringUtils.JJ(value);
if (!check)
{
client.dk(name + "=" + value);
}
}
disposition = context.pk("responsecontentdisposition");
check = StringUtils.JJ(disposition);
if (!check)
{
client.dk("ResponseContentDisposition=" + disposition);
}
url = client.FL(objectName, ExpiryHelper.B(expires));
context.wh("url", url);
context.wr(url, null);
}
}
}
