/*
 * Deletes the bucket named by the setup's Bucket value. It follows BucketCreator's sequence (SSL,
 * X(this), bucket, connection settings) but then calls ResetBucketConfig and records success as
 * true. It keeps no setup field and does not list IResponseHandler again, so it inherits
 * S3RequestListener's empty handlers.
 */
using System;

namespace Archiving
{
    internal class BucketDeleter : S3RequestListener, IRequestHandler
    {
        public string Rm()
        {
            string text = "";
            return text;
        }

        public void BQ(IConnectionContext oConnectionSetup)
        {
            string bucket = oConnectionSetup.oC("Bucket");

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
            // The output lines run only if ResetBucketConfig returns without throwing.
            oSdk.ResetBucketConfig();
            oConnectionSetup.lN("Bucket", bucket);
            oConnectionSetup.lN("success", "true");
            oConnectionSetup.lQ("Bucket Deleted", "Bucket " + bucket + " deleted.");
        }
        internal static byte[] buffer;
    }
}
