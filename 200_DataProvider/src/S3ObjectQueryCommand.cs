/*
 * Runs S3 reads for a table. It copies region, endpoint, bucket and object choices into settings,
 * then lists buckets, lists objects under a prefix, or makes per-object requests through the base
 * paging handler. Bucket and object come from the S3ObjectPath filters. When no bucket is given,
 * EnsureBucket goes through the account's buckets and picks one whose region fits the connection.
 * Track tags each record with the bucket and object in effect.
 */
namespace DataProvider
{
    internal class S3ObjectQueryCommand : PagedQueryHandler
    {
        private string customUrl;
        /// <summary>
        /// When this is 255 and CustomURL is non-empty, url is set to CustomURL, and SelectBucket
        /// then leaves the URL unchanged.
        /// </summary>
        private int serviceProvider;

        public override void SendRequest()
        {
            resultSetter.Dispatch();
            this.customUrl = settings.Lf("CustomURL");
            serviceProvider = StringUtil.tk(settings.Lf("ServiceProvider"), 0);
            settings.XP("transform:tableName", this.tableName);
            if (StringUtil.tA(this.tableName, "BucketsAnalytics"))
            {
                opSettings.q("FilterPrefix", "/ListBucketAnalyticsConfigurationsResult/AnalyticsConfiguration/Filter/And/Prefix");
            }
            string region = settings.Lf("Region");
            // The region is replaced by GetRegionDomain's value when the system-name lookup yields
            // an empty result by StringUtil.vO.
            if (StringUtil.vO(SigV4Signer.GetRegionSystemName(region)))
            {
                region = SigV4Signer.GetRegionDomain(region);
            }
            settings.XP("Region", region);
            if (!StringUtil.vO(this.customUrl) && serviceProvider == 255)
            {
                settings.XP("url", this.customUrl);
            }
            // Both casts require resultSetter to be an S3ObjectPath, and any other type throws
            // InvalidCastException.
            bucketName = ((S3ObjectPath)resultSetter).GetBucketName();
            this.objectName = ((S3ObjectPath)resultSetter).Dispatch();
            settings.XP("bucket", bucketName);
            settings.XP("usetransformsink", "true");
            context.OV().Ne(true);
            if (StringUtil.tA(this.tableName, "buckets"))
            {
                OperationRunner.Run(context, settings, new ListBucketsOperation(), new IOperationStep[] { new RequestHeaderMapper() });
            }
            else if (StringUtil.tA(this.tableName, "objects"))
            {
                // For a LIKE filter the object value is the unescaped prefix, so it serves
                // directly as the listing prefix.
                settings.XP("objectprefix", this.objectName);
                EnsureBucket();
                OperationRunner.Run(context, settings, new ListObjectsOperation(), new IOperationStep[] { new RequestHeaderMapper() });
            }
            else
            {
                EnsureBucket();
                // With no object named, every listed object is fetched in turn. objectName and the
                // "object" setting are set, and base.SendRequest runs once per item, so Track
                // labels each record with its own object. An empty listing sends no request.
                if (StringUtil.tC(this.tableName, "object", true) && StringUtil.vO(this.objectName))
                {
                    AttributeCollection2[] objects = context.Xe(new ListObjectsOperation(), settings);
                    foreach (AttributeCollection2 item in objects)
                    {
                        this.objectName = item.Lf("object");
                        settings.XP("object", this.objectName);
                        base.SendRequest();
                    }
                }
                else
                {
                    base.SendRequest();
                }
            }
        }

        public override void ConfigureRequest()
        {
            httpVerb = "get";
            resourcePath = settings.Lf("relativexPath");
            S3Signer.PrepareRequest(connection, settings, this.tableName);
            operationName = settings.Lf("url");
        }

        public override void Track(AttributeCollection2 record)
        {
            if (!StringUtil.vO(bucketName))
            {
                context.hS("bucket", bucketName);
            }
            if (!StringUtil.vO(this.objectName))
            {
                context.hS("object", this.objectName);
            }
            base.Track(record);
        }

        /// <summary>
        /// With a named bucket, SelectBucket only sets the URL. Without one, FindBucketInRegion
        /// must succeed, or a "500" error is thrown.
        /// </summary>
        private void EnsureBucket()
        {
            if (StringUtil.vO(bucketName))
            {
                if (!FindBucketInRegion())
                {
                    throw ErrorFactory3.Create("500", "No bucket found in your account for the region specified by the connection properties.", new object[0]);
                }
            }
            else
            {
                this.SelectBucket(bucketName, false);
            }
        }

        /// <summary>
        /// Throws when the account has no buckets and otherwise tries each bucket in listing order.
        /// It returns true at the first bucket whose region matches, or at the very first bucket
        /// when IsDefaultRegion holds. bucketName is left as the last bucket tried even when the
        /// search fails.
        /// </summary>
        private bool FindBucketInRegion()
        {
            AttributeCollection2[] buckets = context.Xe(new ListBucketsOperation(), settings);
            if (buckets.Length == 0)
            {
                throw ErrorFactory3.Create("500", "No bucket found in your account.", new object[0]);
            }
            string connectionRegion = S3Signer.GetRegionFromConnection(context);
            foreach (AttributeCollection2 item in buckets)
            {
                bucketName = item.Lf("bucket");
                string bucketRegion = this.SelectBucket(bucketName, true);
                if (S3Signer.IsDefaultRegion(context) || StringUtil.tA(bucketRegion, connectionRegion))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Always writes bucket and FollowRedirects=1. Only when serviceProvider is not 255 is the
        /// region resolved and url rebuilt. Otherwise null is returned.
        /// </summary>
        private string SelectBucket(string bucket, bool resolveRegion)
        {
            settings.XP("bucket", bucket);
            settings.XP("FollowRedirects", "1");
            string region = null;
            string url;
            if (serviceProvider != 255)
            {
                region = S3Signer.ResolveRegionWithOptions(context, settings, resolveRegion);
                url = "https://" + S3Signer.BuildHost(region, this.customUrl, serviceProvider);
                settings.XP("url", url);
            }
            return region;
        }

        private string bucketName = "";
        private string objectName = "";
    }
}
