/*
 * Lists the buckets owned by the caller. The component is created with this instance as its event
 * handler, so BucketList runs once for each bucket the component reports. Each call fills the
 * ownerid, ownername, bucket and created outputs and prints the bucket name. Execute stores the
 * parameters first, because every callback, including the error and log ones, uses them. Callbacks
 * unrelated to bucket listing do nothing.
 */
namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    /// <summary>
    /// Returns a list of all buckets owned by the authenticated sender of the request.
    /// </summary>
    internal class ListBuckets : StoredProcedure, S3EventHandler
    {
        private ProcedureParameters context;

        public string GetDescription()
        {
            var s = "";
            return s;
        }

        /// <summary>
        /// Returns information pertaining to buckets owned by the AWS account that was used with the execution of the procedure.
        /// </summary>
        public void Execute(ProcedureParameters args)
        {
            this.context = args;
            // Passing this registers the handler, so results arrive through BucketList during
            // ListBuckets.
            var config = new S3Component(this);
            if (Util.IsPlatformHttpEnabled())
            {
                Util.EnablePlatformHttp(args, null);
                config.SetConfig("UsePlatformHTTPClient=true");
            }

            ObjectUtilities.SetConfigHeaders(args, config);
            config.ListBuckets();
        }

        /// <summary>
        /// Each call overwrites the four outputs with one bucket's values. A ServiceException skips
        /// only that bucket and does not stop the listing.
        /// </summary>
        public void BucketList(string bucketName, string creationDate, string ownerId, string ownerName)
        {
            try
            {
                this.context.Set("ownerid", ownerId);
                this.context.Set("ownername", ownerName);
                this.context.Set("bucket", bucketName);
                this.context.Set("created", creationDate);
                var instancename = "Bucket " + bucketName;
                /* print to the console */
                this.context.PrintWarning(instancename, null);
            }
            catch (ServiceException)
            {
                /* skip */
            }
        }

        public void EndTransfer(int direction)
        {
        }


        /// <summary>
        /// Errors are logged and not rethrown.
        /// </summary>
        public void HandleError(int errorCode, string description)
        {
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
            ObjectUtilities.Log(this.context, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Listing buckets.");
        }

        public void Transfer(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            // Raw transfer bytes are logged at level 3.
            var reasonPhrase = direction == 0 ? "S3 Request" : "S3 Response";
            ObjectUtilities.LogData(this.context, direction, 3, reasonPhrase, text);
        }
    }
}
