/*
 * Lists buckets through an S3Client that is constructed with this command, which also implements
 * the S3 listener callbacks. Execute writes no output itself; all output comes from
 * OnBucketListed. For each bucket, that callback writes ownerid, ownername, bucket and created,
 * then makes a wr call. Errors, warnings, request status and trace data are logged through
 * ResponseLogger, and the remaining callbacks are empty.
 */
namespace AmazonS3Metadata
{
internal class ListBucketsCommand : IConnectorHandler, IS3Listener
{
/// <summary>
/// Assigned in Execute before the client is created, so any callback raised during client.pG can
/// use it.
/// </summary>
private IActionContext actionContext;
public ListBucketsCommand() : base(){}
public string GetDescription()
{
string description = "";
return description;
}

public void Execute(IActionContext context)
{
this.actionContext = context;
S3Client client = new S3Client(this);
bool check = !StringUtils.W();
if (!check)
{
StringUtils.Ne(context, null);
client.dk("UsePlatformHTTPClient=true");
}
ResponseLogger.R(context, client);
client.pG();
}

public void OnBucketListed(string bucket, string created, string ownerId, string ownerName)
{
// An AppException while writing a bucket's values is swallowed, so it does not propagate out of
// the callback.
try
{
this.actionContext.wh("ownerid", ownerId);
this.actionContext.wh("ownername", ownerName);
this.actionContext.wh("bucket", bucket);
this.actionContext.wh("created", created);
this.actionContext.wr("Bucket " + bucket, null);
}
catch (AppException)
{
}
}

public void OnStart(int direction)
{
}

public void OnError(int code, string description)
{
// Errors pass -1 and 1 to ResponseLogger.M, and warnings pass -1 and 2.
ResponseLogger.M(this.actionContext, -1, 1, "Error: " + code, description);
}

public void OnProgress(int direction, int percentDone, bool[] cancel)
{
}

public void OnMessage(string name, string value)
{
}

public void OnWarning(int code, string message, string title)
{
ResponseLogger.M(this.actionContext, -1, 2, title, message);
}

public void OnHeader(string field, string value)
{
}

public void OnObjectEntry(string bucket, string objectName, string lastModified, long size, string eTag, string ownerId, string ownerName, string storageClass, string versionId, bool isLatest, bool isDeleted)
{
}

public void OnCommonPrefix(int index, string name, string eTag, long size, string lastModified, string first, string second)
{
}

public void OnOwnerInfo(string ownerId, string ownerName)
{
}

public void OnPartProgress(int direction, long bytesTransferred, long totalBytes, int percentDone)
{
}

public void OnDataReceived(byte[] data, string objectName, string contentType, string encoding, bool[] handled)
{
}

public void OnLocation(string location)
{
}

public void OnRequestStatus(int direction)
{
// Direction 0 is labelled S3 Request; any other value is labelled S3 Response.
ResponseLogger.M(this.actionContext, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing buckets.");
}

public void OnTraceData(int direction, long length, int offset, byte[] data)
{
ResponseLogger.B(this.actionContext, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
}
}
}
