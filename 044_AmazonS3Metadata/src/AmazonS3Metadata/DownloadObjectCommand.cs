/*
 * Downloads one named object, or every object returned by a listing, to local files or to memory.
 * Execute merges the inputs into the parameters field and records optional start and end dates, a
 * byte range and the endpoint url. It then either passes the bag to ObjectListOperation with
 * itself as the list callback, or downloads the single object directly. ProcessListedObject runs
 * for each listed entry and reuses the parameters, date and localFolderPath fields that Execute
 * set, so Execute must run first. DownloadObject writes through a file sink or a memory buffer and
 * reports the result.
 */
using System;

namespace AmazonS3Metadata
{
internal class DownloadObjectCommand : IConnectorHandler, IListCallback
{
private IActionContext actionContext;
private IPropertyBag parameters;
private DateParser startDate;
private DateParser endDate;
/// <summary>
/// Each flag is true only if the matching DateParser field was assigned; otherwise that field stays
/// null.
/// </summary>
private bool hasStartDate;
private bool hasEndDate;
private string localFolderPath;
public void Execute(IActionContext context)
{
actionContext = context;
parameters = context.OX();
StringUtils.Jy(context.OA(), parameters, false);
S3Connection connection = (S3Connection)context.pr("CONNECTION");
string customUrl = parameters.pz("CustomURL");
string objectName = parameters.pz("object");
string updatedStart = parameters.pz("updatedstartdate");
string updatedEnd = parameters.pz("updatedenddate");
localFolderPath = parameters.pz("localfolderpath");
int serviceProvider;
long rangeStart, rangeEnd;
string url, region;
string[] pathParts;
string folder;
bool check = StringUtils.JJ(localFolderPath);
if (!check)
{
connection.u(ReportLevel.Y, "DownloadObjects");
}
check = StringUtils.JJ(updatedStart);
if (!check)
{
startDate = DateParser.j(updatedStart);
hasStartDate = true;
}
check = StringUtils.JJ(updatedEnd);
if (!check)
{
endDate = DateParser.j(updatedEnd);
hasEndDate = true;
}
serviceProvider = StringUtils.ka(parameters.pz("ServiceProvider"), 0);
rangeStart = StringUtils.kU(parameters.pz("byterangestart"), 0L);
rangeEnd = StringUtils.kU(parameters.pz("byterangeend"), 0L);
// A range is set only when the end is positive and greater than the start. Start 100 and end 500
// give range 100-500, while end 0, or end 100 with start 100, leaves it unset.
check = rangeEnd <= 0L || !(rangeEnd > rangeStart);
if (!check)
{
parameters.LJ("range", rangeStart + "-" + rangeEnd);
}
check = !(serviceProvider == 255);
if (!check)
{
url = S3RequestHelper.BuildEndpoint("", customUrl, serviceProvider);
}
else
{
region = S3RequestHelper.ResolveRegion(actionContext, parameters);
parameters.LJ("Region", region);
url = "https://" + S3RequestHelper.BuildEndpoint(region, customUrl, serviceProvider);
}
parameters.LJ("url", url);
// When JJ holds for the object name, all listed objects go through ProcessListedObject; otherwise
// only the named object is downloaded here.
check = !StringUtils.JJ(objectName);
if (!check)
{
context.Xr((IConnectorHandler)new ObjectListOperation(), parameters, this);
}
else
{
actionContext.wh("status", "success");
// When kl of EncodeFilename, with default argument true, yields true, the name is passed through
// StringUtils.Jt. Only in the other case is CreateFoldersOnDownload consulted, so the two never
// both apply.
check = !StringUtils.kl(connection.kA("EncodeFilename"), true);
if (!check)
{
objectName = StringUtils.Jt(objectName);
}
else
{
check = !StringUtils.kl(connection.kA("CreateFoldersOnDownload"), false);
if (!check)
{
// StringUtils.e receives every element of pathParts except the last. Any AppException from
// StringUtils.f is swallowed, and the download goes on.
pathParts = StringUtils.RV(localFolderPath + PathInfo.B() + objectName, PathInfo.B());
folder = StringUtils.e(PathInfo.B(), pathParts, 0, pathParts.Length - 1);
try
{
StringUtils.f(folder);
}
catch (AppException){
}
}
}
check = StringUtils.JJ(localFolderPath);
if (!check)
{
// LocalFile is set only when JJ does not hold for localFolderPath. Otherwise its incoming value
// decides, in DownloadObject, between memory and file output.
parameters.LJ("LocalFile", localFolderPath + PathInfo.B() + objectName);
}
DownloadObject(parameters);
}
}

public string GetDescription()
{
string description = "";
return description;
}

public void ProcessListedObject(IPropertyBag item)
{
DateParser lastModified;
// Entries whose size, read through StringUtils.ka with default 0, is 0 or less are skipped.
bool skip = StringUtils.ka(item.pz("size"), 0) <= 0;
if (!skip)
{
// The shared bag is reused for each entry. ConnectionHelper.D is applied and then LocalFile and
// object are overwritten, so each download sees the current entry's values.
ConnectionHelper.D(parameters, (S3Connection)actionContext.pr("connection"));
string localFile = localFolderPath + "/" + StringUtils.Jt(item.pz("object"));
// Rejects entries whose local path resolves outside localFolderPath, for example a name that
// climbs past it with ../.
if (!IsInsideFolder(localFolderPath, localFile))
{
throw new TypeDetectionException("The object '" + item.pz("object") + "' cannot be stored outside the local folder.");
}
parameters.LJ("LocalFile", localFile);
parameters.LJ("object", item.pz("object"));
lastModified = DateParser.j(item.pz("lastmod"));
// With both bounds, an entry is downloaded only when wj against startDate is not negative and wj
// against endDate is not positive. With one bound, only that bound is tested the same way. With
// neither, every entry is downloaded.
skip = !hasEndDate || !hasStartDate;
if (!skip)
{
skip = lastModified.wj(startDate) < 0 || lastModified.wj(endDate) > 0;
if (!skip)
{
DownloadObject(parameters);
}
}
else
{
skip = !hasEndDate || lastModified.wj(endDate) > 0;
if (!skip)
{
DownloadObject(parameters);
}
else
{
skip = !hasStartDate || lastModified.wj(startDate) < 0;
if (!skip)
{
DownloadObject(parameters);
}
else if (!hasStartDate && !hasEndDate)
{
DownloadObject(parameters);
}
}
}
}
}

/// <summary>
/// The folder is given a trailing slash before GetFullPath, so folder /data does not accept
/// /data2/x. The prefix match ignores case.
/// </summary>
private static bool IsInsideFolder(string folder, string file)
{
string root = System.IO.Path.GetFullPath(folder + "/");
string full = System.IO.Path.GetFullPath(file);
return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
}

private void DownloadObject(IPropertyBag request)
{
string bucket = request.pz("Bucket");
string objectName = request.pz("Object");
string localFile = request.pz("LocalFile");
// When the context holds a stream:FileStream object, an in-memory download is copied to it and
// Content is left empty.
IContentStream outputStream = (IContentStream)actionContext.pr("stream:FileStream");
bool toMemory = StringUtils.JJ(localFile);
FileSink sink = null;
RequestExecution execution = null;
MemoryBuffer buffer = null;
string remotePath;
ConnectionSettings settings;
bool check;
try
{
// When JJ holds for LocalFile, the object goes to a MemoryBuffer wrapped in BufferedOutput;
// otherwise it goes to the sink that FileStreamFactory.e creates for the file.
check = !toMemory;
if (!check)
{
buffer = new MemoryBuffer();
sink = new BufferedOutput((System.IO.Stream)(IContentStream)buffer);
}
else
{
sink = FileStreamFactory.e(localFile, true);
}
remotePath = "s3://" + bucket + "/" + objectName;
settings = new ConnectionSettings(actionContext, request, remotePath);
settings.SetOutput(sink);
execution = StorageProviderFactory.GetInstance().CreateStorage(settings);
execution.QCm(new ConnectionContext(ResultKind.S3, settings.GetRemotePath()));
// QCO runs on the sink before the buffer is read, so the copied or returned bytes are those
// written up to that point.
sink.QCO();
check = outputStream == null || buffer == null;
if (!check)
{
outputStream.pb(buffer.x());
}
actionContext.wh("Bucket", bucket);
actionContext.wh("Object", objectName);
actionContext.wh("LocalFile", localFile);
// Content holds the StringUtils.yV form of the buffer only for memory downloads with no output
// stream; every other case gets an empty string.
actionContext.wh("Content", toMemory && outputStream == null ? StringUtils.yV(buffer.x()) : "");
actionContext.wr("Object '" + objectName + "' was retrieved to the file " + localFile, null);
}
catch (System.Exception ex)
{
// Every failure in the block is rethrown wrapped in TypeDetectionException.
throw new TypeDetectionException(ex);
}
finally
{
// Errors while closing the sink or buffer are ignored, so execution.sd below still runs.
try
{
check = sink == null;
if (!check)
{
sink.sd();
}
check = buffer == null;
if (!check)
{
buffer.OC();
}
}
catch (System.Exception)
{
}
check = execution == null;
if (!check)
{
execution.sd();
}
}
}
}
}
