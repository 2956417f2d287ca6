/*
 * Creates a bucket with a fresh S3Component. Bucket options and headers come from the procedure
 * arguments. Success is reported by echoing the bucket name and printing a warning. The class also
 * implements S3EventHandler, whose callbacks log errors, log messages, transfer starts and raw
 * transfer data through the parameters captured by Execute. The other callbacks do nothing.
 */
namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    /// <summary>
    /// Creates a new bucket.
    /// </summary>
    internal class CreateBucket : StoredProcedure, S3EventHandler
    {
        /// <summary>
        /// Set at the start of Execute; every logging callback writes through it.
        /// </summary>
        private ProcedureParameters parameters;

        public string GetDescription()
        {
            return "";
        }

        public void Execute(ProcedureParameters args)
        {
            parameters = args;
            var bucket = args.GetAsString("Bucket");
            var config = new S3Component();
            // When the platform HTTP client is enabled, it is switched on both for the arguments
            // and inside the component.
            if (Util.IsPlatformHttpEnabled())
            {
                Util.EnablePlatformHttp(args, null);
                config.SetConfig("UsePlatformHTTPClient=true");
            }

            // Options and bucket are set before headers, and all three are set before CreateBucket
            // sends the request.
            ObjectUtilities.SetBucketOptions(args, config);
            config.SetBucket(bucket);
            ObjectUtilities.SetConfigHeaders(args, config);
            config.CreateBucket();
            args.Set("Bucket", bucket);
            args.PrintWarning("Bucket Created", "Bucket " + bucket + " created.");
        }

        public void BucketList(string bucketName, string creationDate, string ownerId, string ownerName)
        {
        }

        public void EndTransfer(int direction)
        {
        }

        /// <summary>
        /// Errors are only logged here and not rethrown; any failure has to surface from
        /// CreateBucket itself.
        /// </summary>
        public void HandleError(int errorCode, string description)
        {
            ObjectUtilities.Log(parameters, -1, 1, "Error: " + errorCode, description);
        }

        public void Fragment(int fragmentNumber, int fragmentCount, bool[] interrupt)
        {
        }

        public void Header(string field, string value)
        {
        }

        public void Log(int logLevel, string message, string logType)
        {
            ObjectUtilities.Log(parameters, -1, 2, logType, message);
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
            ObjectUtilities.Log(parameters, direction, 1, direction == 0 ? "S3 Request" : "S3 Response", "Creating bucket.");
        }

        public void Transfer(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            // Raw transfer bytes are logged at level 3.
            ObjectUtilities.LogData(parameters, direction, 3, direction == 0 ? "S3 Request" : "S3 Response", text);
        }
    }
}
