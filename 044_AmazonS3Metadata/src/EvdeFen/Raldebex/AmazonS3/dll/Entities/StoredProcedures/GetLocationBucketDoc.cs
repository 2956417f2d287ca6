/*
 * Describes the REST request that reads a bucket's LocationConstraint during region lookup in
 * AuthHelper. It sends the date, payload hash, optional session token and authorization prepared
 * by the caller, and parses the XML reply. A 404 becomes a not-found error, and any other failure
 * becomes a 500.
 */
using System;

namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    internal class GetLocationBucketDoc : RestRequestDoc
    {
        public override ResponseParser CreateParser()
        {
            ResponseParser parser = new XmlResponseParser(this.Parameters);
            return parser;
        }

        public override void SetHeaders()
        {
            var payload = this.Parameters.GetAsString("Payload");
            if (string.IsNullOrEmpty(payload))
                payload = "";

            Headers.Set("x-amz-date", this.Parameters.GetAsString("x-amz-date"));
            Headers.Set("x-amz-content-sha256", Utilities.HexEncodedSha256(payload));
            // x-amz-security-token takes precedence over the securitytoken parameter. In both
            // cases the header name is masked, presumably in logs.
            if (!string.IsNullOrEmpty(this.Parameters.GetAsString("x-amz-security-token")))
            {
                Headers.Set("x-amz-security-token", this.Parameters.GetAsString("x-amz-security-token"));
            }
            else if (!string.IsNullOrEmpty(this.Parameters.GetAsString("securitytoken")))
            {
                Headers.Set("x-amz-security-token", this.Parameters.GetAsString("securitytoken"));
            }

            Headers.GetMaskedHeaders().Add("x-amz-security-token");
        }

        public override void HandleError(Exception ex)
        {
            // A 404 is checked before the exception, so it becomes a not-found error even when ex
            // is null.
            if (Response.StatusCode() == 404)
                throw new ResourceNotFoundException("The resource you tried to select was not found");

            if (ex != null)
                throw ErrorFactory.Create("500", ExceptionUtil.GetMessage(ex));
        }

        public override void SetAuthorization()
        {
            // The authtoken is set by AuthHelper.GenerateFullURLObject before this request runs;
            // without it, no Authorization header is sent.
            if (!string.IsNullOrEmpty(this.Parameters.GetAsString("authtoken")))
                Headers.SetAuthorization(this.Parameters.GetAsString("authtoken"));
        }
    }
}
