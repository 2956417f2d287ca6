/*
 * Builds a pre-signed GET URL for an object with an S3Component. Optional response-header
 * overrides are copied from the arguments into component settings. Expires is converted to Unix
 * time. The URL is returned in "url" and printed as a warning.
 */
namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    /// <summary>
    /// Generates a pre-signed URL that allows anyone with the URL to retrieve the object using an HTTP GET, but only for the time period specified.
    /// </summary>
    internal class GetObjectUrl : StoredProcedure
    {
        public string GetDescription()
        {
            var s = "";
            return s;
        }

        public void Execute(ProcedureParameters args)
        {
            var bucket = args.GetAsString("Bucket");
            var obj = args.GetAsString("Object");
            var expires = args.GetAsString("Expires");
            var config = new S3Component();
            if (Util.IsPlatformHttpEnabled())
            {
                Util.EnablePlatformHttp(args, null);
                config.SetConfig("UsePlatformHTTPClient=true");
            }

            config.SetBucket(bucket);
            ObjectUtilities.SetConfigHeaders(args, config);
            // Each argument is read under its lowercased name, but set on the component under its
            // original casing, for example "responsecontenttype" becomes
            // "ResponseContentType=...". Empty values are skipped.
            var argnames = new[] {"ResponseContentType", "ResponseContentLanguage", "ResponseExpires", "ResponseCacheControl", "ResponseContentDisposition", "ResponseContentEncoding"};
            foreach (var s in argnames)
            {
                var val = args.GetAsString(s.ToLower());
                if (!string.IsNullOrEmpty(val))
                {
                    config.SetConfig(s + "=" + val);
                }
            }

            var responseContentDisposition = args.GetAsString("responsecontentdisposition");
            if (!string.IsNullOrEmpty(responseContentDisposition))
            {
                config.SetConfig("ResponseContentDisposition=" + responseContentDisposition);
            }

            // The Expires date is turned into a Unix timestamp before signing.
            var url = config.GetPreSignedURL(obj, DateFormats.UnixTimeFromDate(expires));
            args.Set("url", url);
            args.PrintWarning(url, null);
        }
    }
}
