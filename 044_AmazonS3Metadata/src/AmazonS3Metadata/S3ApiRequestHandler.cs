/*
 * Sends the signed requests that S3RequestHelper.ResolveBucketRegion issues. It adds x-amz-date
 * and the SignatureHelper.D value of the payload as x-amz-content-sha256. It also adds a security
 * token from x-amz-security-token, falling back to securitytoken, and applies the authtoken value.
 * Errors are mapped to ResourceNotFoundException for status 404, and to a 500 error otherwise.
 */
using System;

namespace AmazonS3Metadata
{
internal class S3ApiRequestHandler : RequestHandlerBase
{
public S3ApiRequestHandler() : base() {}

public override IResponseHandler CreateResponseHandler()
{
IResponseHandler handler = new ResponseHandler(Q);
return handler;
}

public override void AddRequestHeaders()
{
string payload = Q.pk("Payload");
bool check = !StringUtils.JJ(payload);
if (!check)
{
payload = "";
}
Y.N("x-amz-date", Q.pk("x-amz-date"));
Y.N("x-amz-content-sha256", SignatureHelper.D(payload));
check = StringUtils.JJ(Q.pk("x-amz-security-token"));
if (!check)
{
Y.N("x-amz-security-token", Q.pk("x-amz-security-token"));
}
else
{
check = StringUtils.JJ(Q.pk("securitytoken"));
if (!check)
{
Y.N("x-amz-security-token", Q.pk("securitytoken"));
}
}
// x-amz-security-token is added to the Y.rZ collection on every call, whether or not the header
// was set above.
Y.rZ().Add("x-amz-security-token");
}

public override void HandleError(System.Exception error)
{
// The 404 test runs before the null test, so a 404 throws even when error is null.
bool check = !(q.Wv() == 404);
if (!check)
{
throw new ResourceNotFoundException("The resource you tried to select was not found");
}
check = error == null;
if (!check)
{
throw ErrorFactory.CreateError("500", ExceptionText.a(error), new object[0]);
}
}

public override void ApplyAuthToken()
{
bool check = StringUtils.JJ(Q.pk("authtoken"));
if (!check)
{
Y.IV(Q.pk("authtoken"));
}
}
}
}
