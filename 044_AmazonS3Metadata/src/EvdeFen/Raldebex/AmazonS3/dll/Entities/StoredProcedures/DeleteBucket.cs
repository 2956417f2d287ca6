/*
 * Deletes the named bucket with a fresh S3Component, applying platform HTTP and header settings
 * first. It then reports the bucket name and success, and prints a warning.
 */
namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    /// <summary>
    /// Deletes the specified bucket.
    /// </summary>
    internal class DeleteBucket : StoredProcedure
    {
        public string GetDescription()
        {
            var s = "";
            return s;
        }

        public void Execute(ProcedureParameters args)
        {
            var bucket = args.GetAsString("Bucket");
            var config = new S3Component();
            if (Util.IsPlatformHttpEnabled())
            {
                Util.EnablePlatformHttp(args, null);
                config.SetConfig("UsePlatformHTTPClient=true");
            }

            config.SetBucket(bucket);
            ObjectUtilities.SetConfigHeaders(args, config);

            config.DeleteBucket();
            args.Set("Bucket", bucket);
            // Success is set only after DeleteBucket returns; an exception from it skips these
            // outputs.
            args.Set("success", "true");
            args.PrintWarning("Bucket Deleted", "Bucket " + bucket + " deleted.");
        }
    }
}
