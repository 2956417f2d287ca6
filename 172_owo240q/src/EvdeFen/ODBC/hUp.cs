/*
 * Uploads a file to an Azure stage through the hml client, using the endpoint, account, path and
 * SAS token from the stage. When overwrite is off and the target already exists, the upload is
 * skipped.
 */
using System;

namespace EVDEFEN.ODBC
{
    internal sealed class hUp : hUA
    {
        public hUp(Boolean overwrite, String fileName, TV source, hlY stageInfo, Af connection) :
            base(overwrite, fileName, source, stageInfo, connection)
        {
        }
        protected internal override heX ConstructGenSetting()
        {
            heX settings = base.ConstructGenSetting();
            settings.qr("_azureendpoint", this.stageInfo.n);
            settings.qr("_azurestorageaccount", this.stageInfo.U);
            settings.qr("_azureresourcepath", this.stageInfo.d);
            settings.qr("_azuresastoken", this.stageInfo.dok.V("AZURE_SAS_TOKEN"));
            // The settings carry the bare file name; the name actually uploaded is built in
            // Transfer with the suffix appended.
            settings.qr("_uploadobjectidentifier", this.fileName);
            return settings;
        }
        protected internal override void Transfer(heX settings)
        {
            String uploadobjectidentifier = this.fileName;
            hml client = new hml(settings);
            if (logger != null) client.S(logger);
            if (OK.ip(targetSuffix) == false)
            {
                uploadobjectidentifier += targetSuffix;
            }
            // With overwrite off, a target that client.u reports as existing sets skipped and ends
            // Transfer without calling y; oj then reports Skipped.
            if (this.overwrite == false)
            {
                if (client.u(uploadobjectidentifier))
                {
                    this.skipped = true;
                    return;
                }
            }
            client.y(uploadobjectidentifier, source);

        }

        public override String E()
        {
            String item = "AzureUpload";
            return item;
        }
    }
}
