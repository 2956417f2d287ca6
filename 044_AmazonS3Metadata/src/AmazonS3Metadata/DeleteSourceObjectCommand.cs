using System;

namespace AmazonS3Metadata
{
internal class DeleteSourceObjectCommand : IConnectorHandler
{
private IPropertyBag parameters;
private bool deleted;
public void Execute(IActionContext context)
{
parameters = context.OX();
StringUtils.Jy(context.OA(), parameters, false);
string bucket = parameters.pz("Bucket");
string objectName = parameters.pz("Object");
string region = S3RequestHelper.ResolveRegion(context, parameters);
parameters.LJ("Region", region);
string remotePath = "s3://" + bucket + "/" + objectName;
ConnectionSettings settings = new ConnectionSettings(context, parameters, remotePath);
RequestExecution execution = StorageProviderFactory.GetInstance().CreateStorage(settings);
deleted = execution.QCs(new ConnectionContext(ResultKind.S3, settings.GetRemotePath()));
context.OF();
bool check = !deleted;
if (!check)
{
context.wh("Status", "Success");
}
context.Ob();
}

public string GetDescription()
{
string description = null;
return description;
}
}
}
