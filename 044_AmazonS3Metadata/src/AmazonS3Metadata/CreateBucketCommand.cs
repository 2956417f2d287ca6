/*
 * Creates the bucket named by the Bucket input through S3Client and writes the bucket name and a
 * created message to the action context. The class also implements the S3 listener callbacks.
 * Execute stores the context in a field, and the error, warning, request-status and trace
 * callbacks log through ResponseLogger using that field. The other callbacks are empty, except
 * OnDataReceived, which only sets the handled flag.
 */
namespace AmazonS3Metadata
{
internal class CreateBucketCommand : IConnectorHandler, IS3Listener
{
/// <summary>
/// Assigned at the start of Execute; the logging callbacks read it, so they depend on Execute
/// having run first.
/// </summary>
private IActionContext actionContext;
public string GetDescription()
{
string description = "";
return description;
}

public void Execute(IActionContext context)
{
actionContext = context;
string bucket = context.pk("Bucket");
S3Client client = new S3Client();
// When StringUtils.W yields true, the context goes to StringUtils.Ne and the setting string
// UsePlatformHTTPClient=true is passed to client.dk before any request.
bool check = !StringUtils.W();
if (!check)
{
StringUtils.Ne(context, null);
client.dk("UsePlatformHTTPClient=true");
}
ResponseLogger.a(context, client);
client.u(bucket);
ResponseLogger.R(context, client);
client.T();
context.wh("Bucket", bucket);
context.wr("Bucket Created", "Bucket " + bucket + " created.");
}

public void OnBucketListed(string bucket, string created, string ownerId, string ownerName)
{
}

public void OnStart(int direction)
{
}

public void OnError(int code, string description)
{
// Errors pass -1 and 1 to ResponseLogger.M, warnings pass -1 and 2, and trace data passes 3 to
// ResponseLogger.B.
ResponseLogger.M(actionContext, -1, 1, "Error: " + code, description);
}

public void OnProgress(int direction, int percentDone, bool[] cancel)
{
}

public void OnMessage(string name, string value)
{
}

public void OnWarning(int code, string message, string title)
{
ResponseLogger.M(actionContext, -1, 2, title, message);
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
// Writes true into the single-slot handled array, which is how the value is returned to the caller
// of this callback.
handled[0] = true;
}

public void OnLocation(string location)
{
}

public void OnRequestStatus(int direction)
{
// Direction 0 is labelled S3 Request; any other value is labelled S3 Response.
ResponseLogger.M(actionContext, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Creating bucket.");
}

public void OnTraceData(int direction, long length, int offset, byte[] data)
{
ResponseLogger.B(actionContext, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
}
}
}
