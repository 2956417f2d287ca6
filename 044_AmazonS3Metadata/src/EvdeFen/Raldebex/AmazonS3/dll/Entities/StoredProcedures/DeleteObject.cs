/*
 * Deletes one object from a bucket with an S3Component and reports the bucket, object and success.
 * The class is also an S3EventHandler. HandleError records the error code and message and logs
 * them, and Execute checks those fields after the delete call, throwing an AmazonS3Exception if
 * both are set. The log and transfer callbacks write through the parameters captured at the start
 * of Execute. The remaining callbacks do nothing.
 */
namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    /// <summary>
    /// Deletes an object from a bucket.
    /// </summary>
    internal class DeleteObject : StoredProcedure, S3EventHandler
    {
        private ProcedureParameters context;
        /// <summary>
        /// -1 together with a null message means no error has been recorded; only HandleError
        /// changes these fields.
        /// </summary>
        private int errorNum = -1;
        private string errorMessage = null;


        public string GetDescription()
        {
            var s = "";
            return s;
        }

        public void Execute(ProcedureParameters args)
        {
            this.context = args;
            var bucket = args.GetAsString("Bucket");
            var obj = args.GetAsString("Object");
            var config = new S3Component();
            if (Util.IsPlatformHttpEnabled())
            {
                Util.EnablePlatformHttp(args, null);
                config.SetConfig("UsePlatformHTTPClient=true");
            }

            config.SetBucket(bucket);
            ObjectUtilities.SetConfigHeaders(args, config);
            config.DeleteObject(obj);
            // The call throws only when both a code and a message were recorded; an error reported
            // with a null description does not stop the success outputs.
            if (this.errorNum != -1 && errorMessage != null)
            {
                throw new AmazonS3Exception(errorNum + ": " + errorMessage);
            }

            args.Set("Bucket", bucket);
            args.Set("Object", obj);
            args.Set("success", "true");
            args.PrintWarning("Object Deleted", "Object " + obj + " in bucket " + bucket + " deleted.");
        }

        public void BucketList(string bucketName, string creationDate, string ownerId, string ownerName)
        {
        }

        public void EndTransfer(int direction)
        {
        }

        /// <summary>
        /// The recorded error is stored before logging, so Execute can still raise it after
        /// DeleteObject returns.
        /// </summary>
        public void HandleError(int errorCode, string description)
        {
            this.errorNum = errorCode;
            this.errorMessage = description;
            ObjectUtilities.Log(this.context, -1, 1, "Error: " + errorCode, description);
        }

        public void Fragment(int fragmentNumber, int fragmentCount, bool[] interrupt)
        {
        }

        public void Header(string field, string value)
        {
        }

        public void Log(int logLevel, string message, string logType)
        {
            ObjectUtilities.Log(this.context, -1, 2, logType, message);
        }

        public void MetadataList(string name, string value)
        {
        }

        public void ObjectList(string bucketName, string objectName, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted)
        {
        }

        public void PartList(int partNumber, string objectName, string eTag, long size, string lastModified, string uploadId, string ownerName)
        {
        }

        public void PrefixList(string prefix, string delimiter)
        {
        }

        public void Progress(int direction, long bytesTransferred, long totalBytes, int percentDone)
        {
        }

        public void SSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
        }

        public void SSLStatus(string message)
        {
        }

        public void StartTransfer(int direction)
        {
            // Direction 0 is labelled as the request, and any other value as the response.
            ObjectUtilities.Log(this.context, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Deleting object.");
        }

        public void Transfer(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            ObjectUtilities.LogData(this.context, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", text);
        }
    }
}
