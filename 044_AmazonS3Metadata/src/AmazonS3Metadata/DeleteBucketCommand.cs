/*
 * Deletes the named bucket through client.j, after optionally switching the client to the platform
 * HTTP client, then reports the bucket name, a success flag of true and a deleted message.
 */
namespace AmazonS3Metadata
{
internal class DeleteBucketCommand : IConnectorHandler
{
public string GetDescription()
{
string description = "";
return description;
}

public void Execute(IActionContext context)
{
string bucket = context.pk("Bucket");
S3Client client = new S3Client();
bool check = !StringUtils.W();
if (!check)
{
StringUtils.Ne(context, null);
client.dk("UsePlatformHTTPClient=true");
}
client.u(bucket);
ResponseLogger.R(context, client);
client.j();
context.wh("Bucket", bucket);
context.wh("success", "true");
context.wr("Bucket Deleted", "Bucket " + bucket + " deleted.");
}
}
}
