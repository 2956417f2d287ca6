/*
 * Copies an object from a source bucket to a destination bucket through an S3Component. The
 * component is configured from the procedure config and an endpoint URL resolved here. For
 * non-custom providers the region comes from a bucket-location lookup, and the copy is done by a
 * single component call. When no destination object name is given, the source name is reused. On
 * return the procedure reports success and forces the callback.
 */
namespace EvdeFen.Raldebex.AmazonS3.dll.Entities.StoredProcedures
{
    internal class CopyObject : StoredProcedure
    {
        public void Execute(ProcedureParameters args)
        {
            var config = args.GetConfig();
            Util.ValidateRegionConfig(args.GetContext(), config, false);
            var customURL = config.GetValue("CustomURL");
            var bucketsource = args.GetAsString("bucketsource");
            var objectsource = args.GetAsString("objectsource");
            var bucketdestination = args.GetAsString("bucketdestination");
            var objectdestination = args.GetAsString("objectdestination");

            var serviceProvider = Util.ObjectToInt(config.GetValue("ServiceProvider"), 0);

            var s3 = new S3Component();
            s3.SetUseVirtualHosting(Util.ObjectToBool(config.GetValue("usevirtualhosting"), true));
            s3.SetBucket(bucketsource);

            // The destination bucket is written to config before GenerateFullURLObject runs,
            // because signing reads "bucket" from config.
            config.SetValue("bucket", bucketdestination);

            string url;
            if (serviceProvider == AuthHelper.CustomEndpointProvider)
            {
                // The custom endpoint URL is used verbatim, without a scheme prefix.
                url = AuthHelper.BucketRegion("", customURL, serviceProvider);
            }
            else
            {
                var region = AuthHelper.GenerateFullURLObject(args, config);
                config.SetValue("Region", region);
                // BucketRegion returns only the host part, so the scheme is added here.
                url = "https://" + AuthHelper.BucketRegion(region, customURL, serviceProvider);
            }
            config.SetValue("url", url);

            // ApplyConfig must follow the URL step so the component picks up the resolved "url"
            // and "Region".
            ObjectUtilities.ApplyConfig(config, s3);

            if (string.IsNullOrEmpty(objectdestination))
            {
                objectdestination = objectsource;
            }

            s3.CopyObject(objectsource, bucketdestination, objectdestination);
            args.Set("status", "success");
            args.ForceCallback();
        }

        public string GetDescription()
        {
            var s = "";
            return s;
        }
    }
}
