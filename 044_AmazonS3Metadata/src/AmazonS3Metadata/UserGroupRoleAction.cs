/*
 * Lists users through a DirectoryClient, optionally narrowed by "group" and "role". These are
 * passed as "UserGroup=" and "UserRole=" config strings before LoadUsers runs. This action is the
 * handler. For each user record, WriteUserInfo copies "isdomaingroup" into "isindomaingroup" and a
 * non-empty "sid" into "securityid", then writes the row.
 */
namespace AmazonS3Metadata
{
    internal class UserGroupRoleAction : ActionBase, IExecutable
    {
        private DirectoryClient client;

        public void Execute(IActionContext input)
        {
            client = new DirectoryClient(this);
            RequestHelper.Configure(input, client);
            if (ResponseDecoder.IsGaePlatform())
            {
                ResponseDecoder.InitPlatform(input, null);
                client.Config("UsePlatformHTTPClient=true");
            }
            try
            {
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("group")))
                {
                    // The config string is built by concatenating the raw value onto the key, so
                    // the value is passed exactly as typed.
                    client.Config("UserGroup=" + input.GetInput("group"));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("role")))
                {
                    client.Config("UserRole=" + input.GetInput("role"));
                }
                // The handler is registered before LoadUsers so that each loaded record reaches
                // WriteUserInfo.
                client.SetHandler(this);
                client.LoadUsers();
            }
            catch (ClientException ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                RequestHelper.ReportError(input, ex);
            }
            catch (FlattenException ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                throw;
            }
            RequestHelper.Complete(input, client);
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }

        public void WriteUserInfo(IActionContext output)
        {
            IPropertyBag record = output.GetCurrentRecord();
            // Copied even when empty. The original "isdomaingroup" value stays on the record
            // alongside the new key.
            record.SetValue("isindomaingroup", record.GetValue("isdomaingroup"));
            if (!ResponseDecoder.IsNullOrEmpty(record.GetValue("sid")))
            {
                record.SetValue("securityid", record.GetValue("sid"));
            }
            output.WriteRow();
        }
    }
}
