/*
 * Deletes the object named by the setup's Object value from its Bucket. BQ follows BucketCreator's
 * setup sequence and then calls SetBucketRedirect with the object name. Unlike the bucket
 * handlers, AddMessage stores the latest error number and description in fields. BQ checks them
 * after SetBucketRedirect returns and throws if an error was reported. Bucket, Object, success and
 * the deleted message are written only when no error was recorded; the other members log or do
 * nothing.
 */
using System;

namespace Archiving
{
    /// <summary>
    /// IResponseHandler is listed again here, so interface calls such as LogObjectInfo and
    /// LogObjectPayload reach these logging members instead of S3RequestListener's empty ones.
    /// </summary>
    internal class ObjectDeleter : S3RequestListener, IRequestHandler, ITraceListener, IResponseHandler
    {
        private IConnectionContext oConnSetup;
        /// <summary>
        /// -1 and null mean no error was reported; both must change for BQ to throw.
        /// </summary>
        private int m_iErrorNumber = -1;
        private string m_strErrorDescription = null;

        public string Rm()
        {
            string text = "";
            return text;
        }

        public void BQ(IConnectionContext oConnectionSetup)
        {
            this.oConnSetup = oConnectionSetup;
            string bucket = oConnectionSetup.oC("Bucket");
            string objectName = oConnectionSetup.oC("Object");
            ObsoleteAuthProvider oSdk = new ObsoleteAuthProvider();
            if (StringUtil.WB())
            {
                StringUtil.la(oConnectionSetup, null);
                oSdk.GetObjectText("UsePlatformHTTPClient=true");
            }
            try
            {
                ConfigureSsl(oConnectionSetup, oSdk);
            }
            catch (Exception e)
            {
                throw ExceptionFactory.WrapWithOption(e, ErrorCode.f8);
            }
            oSdk.X(this);
            oSdk.SecretKey(bucket);
            ConnectionSettingsBuilder.ConfigureFromConnection(oConnectionSetup, oSdk);
            oSdk.SetBucketRedirect(objectName);
            // The check needs both a number other than -1 and a non-null description, and the
            // thrown error carries the number as its exception.code detail.
            if (m_iErrorNumber != -1 && m_strErrorDescription != null)
            {
                throw ExceptionFactory.CreateDefaultError(new ErrorReport.ErrorReportBuilder().SetMessage(m_iErrorNumber + ": " + m_strErrorDescription).AddDetailIfNotNull("exception.code", StringUtil.lk(m_iErrorNumber)).Build());
            }
            oConnectionSetup.lN("Bucket", bucket);
            oConnectionSetup.lN("Object", objectName);
            oConnectionSetup.lN("success", "true");
            oConnectionSetup.lQ("Object Deleted", "Object " + objectName + " in bucket " + bucket + " deleted.");
        }
        public void OnBucketInfo(string strHeader, string strHeaderValue, string strDirection, string strRequestPath)
        {
        }

        public void OnRetryCount(int iMessage)
        {
        }

        /// <summary>
        /// Keeps only the latest error, overwriting any earlier one. It also logs the error with
        /// direction -1, so the hiding settings do not suppress it.
        /// </summary>
        public void AddMessage(int iErrorNumber, string strErrorDescription)
        {
            m_iErrorNumber = iErrorNumber;
            m_strErrorDescription = strErrorDescription;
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

        public void AddDebugMessage(string strFieldName)
        {
        }

        /// <summary>
        /// Labels and filters like BucketCreator's OnStatusCode, with the text Deleting object.
        /// </summary>
        public void OnStatusCode(int iServerMessageNumber)
        {
            ConnectionSettingsBuilder.LogMessage(this.oConnSetup, iServerMessageNumber, 1, (iServerMessageNumber == 0) ? "S3 Request" : "S3 Response", "Deleting object.");
        }

        /// <summary>
        /// Logged only when a Logfile setting exists; iReserved is the direction, so 0 is hidden by
        /// hidingrequest.
        /// </summary>
        public void LogObjectPayload(int iReserved, long lSeq, int iCount, byte[] pbMessageBytes)
        {
            ConnectionSettingsBuilder.LogBytes(this.oConnSetup, iReserved, 3, (iReserved == 0) ? "S3 Request" : "S3 Response", pbMessageBytes);
        }
    }
}
