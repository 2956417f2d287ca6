using System;

namespace AmazonS3Metadata
{
internal class UploadObjectCommand : IConnectorHandler
{
private IActionContext actionContext;
private IPropertyBag parameters;

public void Execute(IActionContext context)
{
actionContext = context;
parameters = actionContext.OX();
StringUtils.Jy(actionContext.OA(), parameters, false);
S3Connection connection = (S3Connection)actionContext.pr("connection");
string aggregateName = "objectinformationaggregate";
string aggregate = actionContext.pk(aggregateName);
string localPath = parameters.pz("localfilepath");
int serviceProvider;
QueryResult rows;
int accessColumn, pathColumn;
string access;
bool check = StringUtils.JJ(localPath);
if (!check)
{
connection.u(ReportLevel.Y, "UploadObject");
}
serviceProvider = StringUtils.ka(parameters.pz("ServiceProvider"), 0);
check = serviceProvider == 255;
if (!check)
{
// The region field keeps this value so UploadFiles can restore Region before each file. For
// provider 255 the field stays null and Region is left as given.
region = S3RequestHelper.ResolveRegion(actionContext, parameters);
parameters.LJ("Region", region);
}
check = StringUtils.JJ(localPath);
if (!check)
{
// When JJ holds for the aggregate name, the localfilepath and access inputs drive one UploadFiles
// call; otherwise that query is run.
check = !StringUtils.JJ(aggregate);
if (!check)
{
UploadFiles(localPath, parameters.pz("access"));
}
else
{
try
{
rows = connection.kA().j(new ListQuery(aggregate));
}
catch (System.Exception ex)
{
throw new TypeDetectionException(ex);
}
// Rows are read only when sk is positive. A row where sO of the localfilepath column is false
// throws a 500 error, and rows uploaded before it stay uploaded.
check = rows.sk() <= 0;
if (!check)
{
accessColumn = rows.sp("access");
pathColumn = rows.sp("localfilepath");
while (rows.sw())
{
check = rows.sO(rows.sp("localfilepath"));
if (!check)
{
throw ErrorFactory.CreateError("500", "Local file path is required.", new object[0]);
}
access = rows.sz(accessColumn);
localPath = rows.sz(pathColumn);
UploadFiles(localPath, access);
}
}
}
}
else
{
UploadObject(parameters);
}
}

public string GetDescription()
{
string description = "";
return description;
}

private void UploadFiles(string path, string access)
{
// The access value becomes AccessPolicy through StringUtils.ke with PRIVATE as the second
// argument.
parameters.LJ("AccessPolicy", StringUtils.ke(access, "PRIVATE"));
try
{
// When StringUtils.f returns entries for the path and *.*, each is uploaded in turn, with Region
// restored before and ConnectionHelper.D applied after. With no entries, the path itself is
// uploaded as one file.
string[] files = StringUtils.f(path, "*.*");
bool check = files.Length <= 0;
if (!check)
{
foreach (string file in files)
{
check = region == null;
if (!check)
{
parameters.LJ("Region", region);
}
parameters.LJ("localfile", file);
UploadObject(parameters);
ConnectionHelper.D(parameters, (S3Connection)actionContext.pr("connection"));
}
}
else
{
parameters.LJ("localfile", path);
UploadObject(parameters);
}
}
catch (System.IO.IOException ex)
{
throw new TypeDetectionException(ex);
}
}

private void UploadObject(IPropertyBag request)
{
IContentStream content = null;
RequestExecution execution = null;
string folderPath, bucket, localFile, objectName;
S3Connection connection;
System.Exception error;
string remotePath;
ConnectionSettings settings;
bool check;
try
{
folderPath = request.pz("FolderPath");
bucket = request.pz("Bucket");
localFile = request.pz("LocalFile");
check = StringUtils.JJ(localFile);
if (!check)
{
connection = (S3Connection)actionContext.pr("connection");
connection.u(ReportLevel.Y, "UploadObject");
}
check = StringUtils.JJ(localFile);
if (!check)
{
// With a local file, the name is StringUtils.ke of the Object parameter and StringUtils.N(context,
// localFile).
objectName = StringUtils.ke(request.pz("Object"), StringUtils.N(actionContext, localFile));
}
else
{
// For stream content, a filename parameter is required. Its absence throws TypeDetectionException,
// which the catch wraps once more.
try
{
check = StringUtils.JJ(request.pz("filename"));
if (!check)
{
objectName = request.pz("filename");
}
else
{
throw new TypeDetectionException("FileName must be specified when inserting an object through the Content column.");
}
}
catch (System.Exception ex)
{
error = ex;
throw new TypeDetectionException(error);
}
}
check = StringUtils.JJ(folderPath);
if (!check)
{
folderPath = StringUtils.VD(folderPath, "\\", "/");
check = !folderPath.StartsWith("/");
if (!check)
{
folderPath = PathMatch.f(folderPath, 1);
}
check = folderPath.EndsWith("/");
if (!check)
{
folderPath += "/";
}
objectName = folderPath + objectName;
}
remotePath = "s3://" + bucket + "/" + objectName;
settings = new ConnectionSettings(actionContext, request, remotePath);
execution = StorageProviderFactory.GetInstance().CreateStorage(settings);
// Without a local file, the content is the stream:content object from the context; otherwise it is
// a FileContentStream on the file. Either is closed in finally.
content = StringUtils.JJ(localFile) ? (IContentStream)actionContext.pr("stream:content") : new FileContentStream(localFile);
execution.md(new ConnectionContext(settings.GetStorageKind(), settings.GetRemotePath(), StringUtils.G(settings.GetRemotePath()), true), content);
actionContext.wh("Object", objectName);
actionContext.wh("Bucket", bucket);
actionContext.wh("Status", "success");
actionContext.wr("Object '" + objectName + "' was created in the bucket: " + bucket, null);
}
catch (System.Exception ex)
{
error = ex;
throw new TypeDetectionException(error);
}
finally
{
// Close errors are ignored, so execution.sd below still runs.
try
{
check = content == null;
if (!check)
{
content.OC();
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
/// <summary>
/// Shared by Execute and UploadFiles; it stays null when no region was resolved.
/// </summary>
private string region = null;
}
}
