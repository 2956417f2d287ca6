/*
 * Downloads one staged file from Azure storage into the destination through the hml client, then
 * records a result row. The endpoint, account, path and SAS token come from the stage. The object
 * name is picked by index from stageInfo.R.
 */
using System;
using System.IO;

namespace EVDEFEN.ODBC
{
    internal sealed class hUl : hUm
    {
        public hUl(Int32 index, String destination, hlY stageInfo, Af connection) :
            base(index, destination, stageInfo, connection)
        {
        }
        protected internal override heX ConstructGenSetting()
        {
            heX settings = base.ConstructGenSetting();
            settings.qr("_azureendpoint", this.stageInfo.n);
            settings.qr("_azurestorageaccount", this.stageInfo.U);
            settings.qr("_azureresourcepath", this.stageInfo.d);
            settings.qr("_azuresastoken", this.stageInfo.dok.V("AZURE_SAS_TOKEN"));
            if (stageInfo.R != null) settings.qr("_uploadobjectidentifier", stageInfo.R[index]);
            return settings;
        }
        public override String E()
        {
            // This job returns null from E, unlike the other jobs, which return a fixed name.
            String item = null;
            return item;
        }
        protected internal override void Transfer(heX settings)
        {
            hml client = new hml(settings);
            if (logger != null) client.S(logger);
            // The client writes the file to the destination itself; only the returned length is
            // used, and it feeds the Size column.
            Int32 resultlength = client.R(destination);
            this.result = new String[hlb.t.Length];
            hlb.R("File", settings.kL("_uploadobjectidentifier"), hlb.t, this.result);
            hlb.R("Size", OK.Az(resultlength), hlb.t, this.result);
            hlb.R("Status", "Downloaded", hlb.t, this.result);
            // The Encryption column follows the client's own report from i instead of any setting
            // read here.
            hlb.R("Encryption", client.i() ? "Decrypted" : "None", hlb.t, this.result);
            hlb.R("Message", "", hlb.t, this.result);
            return;
        }

    }
}
