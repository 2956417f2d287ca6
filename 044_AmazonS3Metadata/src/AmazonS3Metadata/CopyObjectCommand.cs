/*
 * Copies an object from a source bucket to a destination bucket and object name through S3Client,
 * after merging the action's inputs into the parameter bag and storing the destination bucket and
 * endpoint url there. When StringUtils.JJ holds for the destination object name, the source name
 * is reused, so the copy keeps the same key. After the copy a lowercase status of success is
 * written and context.Ob is called.
 */
namespace AmazonS3Metadata
{
internal class CopyObjectCommand : IConnectorHandler
{
public void Execute(IActionContext context)
{
IPropertyBag parameters = context.OX();
StringUtils.Jy(context.OA(), parameters, false);
string customUrl = parameters.pz("CustomURL");
string sourceBucket = context.pk("bucketsource");
string sourceObject = context.pk("objectsource");
string destinationBucket = context.pk("bucketdestination");
string destinationObject = context.pk("objectdestination");
int serviceProvider = StringUtils.ka(parameters.pz("ServiceProvider"), 0);
S3Client client = new S3Client();
client.WE(StringUtils.kl(parameters.pz("usevirtualhosting"), true));
client.u(sourceBucket);
parameters.LJ("bucket", destinationBucket);
string url, region;
// Provider 255 takes the endpoint straight from the custom URL with no region lookup and no https
// prefix; every other provider resolves the region first, stores it as Region and gets https
// prepended.
bool check = !(serviceProvider == 255);
if (!check)
{
url = S3RequestHelper.BuildEndpoint("", customUrl, serviceProvider);
}
else
{
region = S3RequestHelper.ResolveRegion(context, parameters);
parameters.LJ("Region", region);
url = "https://" + S3RequestHelper.BuildEndpoint(region, customUrl, serviceProvider);
}
parameters.LJ("url", url);
ResponseLogger.N(parameters, client);
check = !StringUtils.JJ(destinationObject);
if (!check)
{
destinationObject = sourceObject;
}
client.T(sourceObject, destinationBucket, destinationObject);
context.wh("status", "success");
context.Ob();
}

public string GetDescription()
{
string description = "";
return description;
}
}
}
