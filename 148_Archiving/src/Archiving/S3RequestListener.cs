/*
 * Base class for the S3 handlers. ConfigureSsl prepares a client's certificate handling from the
 * EvdeFenConnection in the setup and records the client and setup on the CertificateValidation
 * base. Empty IResponseHandler members let subclasses ignore events they don't need.
 */
namespace Archiving
{
    internal class S3RequestListener : CertificateValidation, IResponseHandler
    {
        /// <summary>
        /// Each caller runs this before passing itself to X and wraps any exception with
        /// ErrorCode.f8. It sets Validator from CertificateEncoder.P and turns on
        /// SSLIncludeCertChain. It then stores verb and the setup in the inherited Context and
        /// Connection.
        /// </summary>
        protected internal void ConfigureSsl(IConnectionContext oConnectionSetup, StorageClient verb)
        {
            EvdeFenConnection oConn = (EvdeFenConnection)oConnectionSetup.oo("connection");
            CertificateEncoder.G(verb, oConn);
            base.Validator = CertificateEncoder.P(oConn);
            verb.GetObjectText("SSLIncludeCertChain=true");

            Context = verb;
            Connection = oConnectionSetup;
        }

        #region IResponseHandler Members
        /// <summary>
        /// These do nothing; subclasses that list IResponseHandler again get their own versions
        /// called instead.
        /// </summary>
        public void OnBucketInfo(string strHeader, string strHeaderValue, string strDirection, string strRequestPath)
        {
        }

        public void OnObjectChunkStatus(int iReserved, int iContentLengthRead, bool[] pbCancelOperation)
        {
        }

        public void LogObjectInfo(int iReserved, string strErrorDescription, string strHelpURL)
        {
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

        public void LogObjectPayload(int iReserved, long lSeq, int iCount, byte[] pbMessageBytes)
        {
        }
        #endregion
    }
}
