/*
 * Deletes one object from a bucket through S3Client and writes the bucket, object, a success flag
 * and a message. The class also acts as an S3 listener. OnError keeps the last error code and
 * description in fields and logs them. Execute checks those fields after the delete call and
 * throws TypeDetectionException when an error was recorded. The request-status, warning and trace
 * callbacks only log, and the rest are empty.
 */
using System;

namespace AmazonS3Metadata
{
internal class DeleteObjectCommand : IConnectorHandler, IS3Listener
{
/// <summary>
/// Assigned first in Execute; every logging callback reads it.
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
string objectName = context.pk("Object");
S3Client client = new S3Client();
bool check = !StringUtils.W();
if (!check)
{
StringUtils.Ne(context, null);
client.dk("UsePlatformHTTPClient=true");
}
client.u(bucket);
ResponseLogger.R(context, client);
client.Wt(objectName);
// The call counts as failed only when errorCode is not -1 and errorMessage is not null. The
// exception text is code, colon, description, for example 404: Not Found.
check = errorCode == -1 || this.errorMessage == null;
if (!check)
{
throw new TypeDetectionException(errorCode + ": " + this.errorMessage);
}
context.wh("Bucket", bucket);
context.wh("Object", objectName);
context.wh("success", "true");
context.wr("Object Deleted", "Object " + objectName + " in bucket " + bucket + " deleted.");
}

public void OnBucketListed(string bucket, string created, string ownerId, string ownerName)
{
}

public void OnStart(int direction)
{
}

public void OnError(int code, string description)
{
// Overwrites any earlier values, so only the last reported error reaches Execute's check.
errorCode = code;
this.errorMessage = description;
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
}

public void OnLocation(string location)
{
}

public void OnRequestStatus(int direction)
{
ResponseLogger.M(actionContext, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Deleting object.");
}

public void OnTraceData(int direction, long length, int offset, byte[] data)
{
ResponseLogger.B(actionContext, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", data);
}
/// <summary>
/// -1 and null are the no-error values that Execute tests after the delete call.
/// </summary>
private int errorCode = -1;
private string errorMessage = null;
}
}
