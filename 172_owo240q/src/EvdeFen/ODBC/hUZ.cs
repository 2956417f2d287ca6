/*
 * Uploads a file to a GCS stage, using the path and access token from the stage. The object name
 * is taken from the stage's X value when it has one, and from the file name otherwise.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal sealed class hUZ : hUA
    {
        public hUZ(Boolean overwrite, String fileName, TV source, hlY stageInfo, Af connection) :
            base(overwrite, fileName, source, stageInfo, connection)
        {
        }
        protected internal override heX ConstructGenSetting()
        {
            heX settings = base.ConstructGenSetting();
            settings.qr("_gcpresourcepath", this.stageInfo.d);
            settings.qr("_gcpaccesstoken", this.stageInfo.dok.V("GCS_ACCESS_TOKEN"));

            if (OK.ip(this.stageInfo.X) == false)
            {
                // The object name is the text after the last slash. For example, a/b/c.csv gives
                // c.csv. With no slash, LastIndexOf returns -1 and the whole string is used.
                Int32 idx = this.stageInfo.X.LastIndexOf("/");
                settings.qr("_uploadobjectidentifier", this.stageInfo.X.Substring(idx + 1));
            }
            else
            {
                settings.qr("_uploadobjectidentifier", this.fileName);
            }
            return settings;
        }
        protected internal override void Transfer(heX settings)
        {
            // This Transfer makes no existence check and ignores targetSuffix, so skipped is never
            // set and overwrite has no effect here.
            hXX.O(settings, this.source, this.logger);
        }
        public override String E()
        {
            String item = "GCP_UPLOAD";
            return item;
        }
    }
}
