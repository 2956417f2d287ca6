/*
 * Creates the S3 bucket named by the setup's Bucket value and reports the result back to the
 * setup. BQ builds an ObsoleteAuthProvider, runs the inherited ConfigureSsl, passes this object to
 * X, and applies Acl(6), the bucket and the connection-wide settings. It then calls Refresh; the
 * final lN and lQ calls run only after Refresh returns. The handler members log errors, info,
 * status changes and payloads through ConnectionSettingsBuilder and ignore every other event.
 * oConnSetup is the state those members share with BQ.
 */
using System;

namespace Archiving
{
    /// <summary>
    /// IResponseHandler is listed again here, so calls made through that interface reach this
    /// class's public members rather than the empty ones in S3RequestListener.
    /// </summary>
    internal class BucketCreator : S3RequestListener, IRequestHandler, ITraceListener, IResponseHandler
    {
        /// <summary>
        /// Shared between BQ and the logging members, which pass it to
        /// ConnectionSettingsBuilder.LogMessage and LogBytes.
        /// </summary>
        private IConnectionContext oConnSetup;

        public string Rm()
        {
            string text = "";
            return text;
        }

        public void BQ(IConnectionContext oConnectionSetup)
        {
            // Assigned first, so any callback raised during SSL setup or the request already has a
            // setup to log to.
            this.oConnSetup = oConnectionSetup;
            string bucket = oConnectionSetup.oC("Bucket");

            ObsoleteAuthProvider oSdk = new ObsoleteAuthProvider();
            // When StringUtil.WB() is true, the provider is switched to the platform HTTP client
            // before any SSL setup.
            if (StringUtil.WB())
            {
                StringUtil.la(oConnectionSetup, null);
                oSdk.GetObjectText("UsePlatformHTTPClient=true");
            }
            // Any failure while applying SSL settings is rethrown wrapped with ErrorCode.f8, so
            // callers see a single error code for SSL problems.
            try
            {
                ConfigureSsl(oConnectionSetup, oSdk);
            }
            catch (Exception e)
            {
                throw ExceptionFactory.WrapWithOption(e, ErrorCode.f8);
            }
            // This is done before Refresh, so the handler members below are already given to the
            // provider when the request runs.
            oSdk.X(this);
            oSdk.Acl(6);
            oSdk.SecretKey(bucket);
            ConnectionSettingsBuilder.ConfigureFromConnection(oConnectionSetup, oSdk);
            // If Refresh throws, the two output calls below are skipped.
            oSdk.Refresh();
            oConnectionSetup.lN("Bucket", bucket);
            oConnectionSetup.lQ("Bucket Created", "Bucket " + bucket + " created.");
        }
        public void OnBucketInfo(string strHeader, string strHeaderValue, string strDirection, string strRequestPath)
        {
        }

        public void OnRetryCount(int iMessage)
        {
        }

        /// <summary>
        /// Errors are only logged here, with direction -1, so the hidingrequest and hidingresponse
        /// settings never suppress them. Unlike ObjectDeleter, BQ does not turn them into an
        /// exception.
        /// </summary>
        public void AddMessage(int iErrorNumber, string strErrorDescription)
        {
            ConnectionSettingsBuilder.LogMessage(this.oConnSetup, -1, 1, "Error: " + iErrorNumber, strErrorDescription);
        }

        public void OnObjectChunkStatus(int iReserved, int iContentLengthRead, bool[] pbCancelOperation)
        {
        }

        public void OnConnectionInfo(string strServerCert, string strServerValidity)
        {
        }

        public void LogObjectInfo(int iReserved, string strErrorDescription, string strHelpURL)
        {
            ConnectionSettingsBuilder.LogMessage(this.oConnSetup, -1, 2, strHelpURL, strErrorDescription);
        }

        public void OnObjectNote(string strLastModified, string strETag)
        {
        }

        public void RecordObjectMetadata(string strName, string strLastModified, string strETag, long iSize, string strStorageClass, string strOwnerDisplayName, string strOwnerID, string strInfoQueryString, string strInfoFragment, bool bIsMultiPart, bool bIsOwner)
        {
        }

        public void OnObjectEntry(int iPartNumber, string strLastModified, string strETag, long iSize, string strInfoQueryString, string strInfoFragment, string strStorageClass)
        {
        }

        public void OnObjectMark(string strBucketName, string strBucketARN)
        {
        }

        public void OnObjectRequestStats(int iPartNumber, long iPartSize, long iBytesUploaded, int iTotalPercent)
        {
        }

        /// <summary>
        /// Delegates to the CertificateValidation base, whose Validator was set by ConfigureSsl.
        /// </summary>
        public void ValidatePeerCertificate(byte[] pbAvailableBytes, string strSystemBuffer, string strFilter, string strPropertyList, bool[] pbReturnValue)
        {
            base.ValidatePeerCertificate(pbAvailableBytes, strSystemBuffer, strFilter, strPropertyList, pbReturnValue);
        }

        public void AddDebugMessage(string strFieldName)
        {
        }

        /// <summary>
        /// A value of 0 is labelled S3 Request and any other value S3 Response. The same number is
        /// the direction LogMessage filters on, so 0 is hidden by hidingrequest and 1 by
        /// hidingresponse.
        /// </summary>
        public void OnStatusCode(int iServerMessageNumber)
        {
            ConnectionSettingsBuilder.LogMessage(this.oConnSetup, iServerMessageNumber, 1, (iServerMessageNumber == 0) ? "S3 Request" : "S3 Response", "Creating bucket.");
        }

        /// <summary>
        /// Payload bytes reach the log only when a Logfile setting is present; iReserved serves as
        /// the direction, as in OnStatusCode.
        /// </summary>
        public void LogObjectPayload(int iReserved, long lSeq, int iCount, byte[] pbMessageBytes)
        {
            ConnectionSettingsBuilder.LogBytes(this.oConnSetup, iReserved, 3, (iReserved == 0) ? "S3 Request" : "S3 Response", pbMessageBytes);
        }
    }
}
