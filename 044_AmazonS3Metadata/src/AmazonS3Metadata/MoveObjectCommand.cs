/*
 * Moves an object by running CopyObjectCommand through context.wU. Only when the first result's
 * Status matches Success under StringUtils.ks does it set Bucket and Object from BucketSource and
 * ObjectSource and run DeleteSourceObjectCommand. A failed copy, and any exception in the delete
 * step, each become an AppException with its own message.
 */
using System;

namespace AmazonS3Metadata
{
internal class MoveObjectCommand : IConnectorHandler
{
internal IPropertyBag requestData;
public void Execute(IActionContext context)
{
requestData = context.OX();
StringUtils.Jy(context.OA(), requestData, false);
IPropertyBag[] copyResults = context.wU(new CopyObjectCommand(), requestData);
IPropertyBag[] deleteResults;
bool failed = copyResults == null || copyResults.Length <= 0 || !StringUtils.ks(copyResults[0].pz("Status"), "Success");
if (!failed)
{
requestData.LJ("Bucket", requestData.pz("BucketSource"));
requestData.LJ("Object", requestData.pz("ObjectSource"));
try
{
deleteResults = context.wU(new DeleteSourceObjectCommand(), requestData);
failed = copyResults == null || copyResults.Length <= 0 || !StringUtils.ks(deleteResults[0].pz("Status"), "Success");
if (!failed)
{
context.wh("Status", "Success");
}
context.Ob();
}
catch (System.Exception)
{
throw new AppException("MoveObject", "The object could not be deleted from the source bucket!");
}
}
else
{
throw new AppException("MoveObject", "The object could not be copied from the source bucket to the specified destination!");
}
}

public string GetDescription()
{
string description = null;
return description;
}
}
}
