/*
 * Uploads a file to an S3 stage. It adds region, bucket, path and AWS credentials from the stage
 * to the base settings. Transfer optionally skips the upload when the object already exists.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal sealed class hUX : hUA
    {
        public hUX(Boolean overwrite, String fileName, TV source, hlY stageInfo, Af connection) :
            base(overwrite, fileName, source, stageInfo, connection)
        {
        }

        public override String E()
        {
            String item = "S3Uploader";
            return item;
        }

        protected internal override heX ConstructGenSetting()
        {
            heX settings = base.ConstructGenSetting();
            settings.qr("_s3region", this.stageInfo.L);
            settings.qr("_s3resourcepath", this.stageInfo.o);
            settings.qr("_s3bucket", this.stageInfo.d);
            settings.qr("_s3accesskey", this.stageInfo.dok.V("AWS_ID"));
            settings.qr("_s3secretkey", this.stageInfo.dok.V("AWS_SECRET_KEY"));
            settings.qr("_s3securitytoken", this.stageInfo.dok.V("AWS_TOKEN"));
            // The identifier put in the settings is the bare file name; Transfer passes the
            // suffixed name to the client separately.
            settings.qr("_uploadobjectidentifier", this.fileName);
            settings.qr("UseVirtualHosting", "True");
            return settings;
        }
        protected internal override void Transfer(heX settings)
        {
            String uploadobjectidentifier = this.fileName;
            if (OK.ip(targetSuffix) == false)
            {
                uploadobjectidentifier += targetSuffix;
            }
            // With overwrite off, an existing object found by hXX.B under the suffixed name sets
            // skipped and ends Transfer without uploading; oj then reports Skipped.
            if (this.overwrite == false)
            {
                if (hXX.B(settings, uploadobjectidentifier, logger))
                {
                    this.skipped = true;
                    return;
                }
            }
            hXX.W(uploadobjectidentifier, settings, this.source, logger);
        }
    }
}
