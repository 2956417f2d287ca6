/*
 * Updates a single role through a DirectoryClient. Execute adds one role entry and copies each
 * non-empty input onto it by index 0, then calls UpdateRoles. Afterwards it writes one row with
 * the entry's name, description and permission mask read back from the client, plus a fixed
 * affected-row count of 1. No handler is registered, so this is the only row written.
 */
namespace AmazonS3Metadata
{
    internal class ListPropertiesAction : ActionBase
    {
        private DirectoryClient client;

        public void Execute(IActionContext input)
        {
            // A new client is created on each call, and every setter and getter below addresses
            // entry 0, the entry added inside the try block.
            client = new DirectoryClient();
            RequestHelper.Configure(input, client);
            if (ResponseDecoder.IsGaePlatform())
            {
                ResponseDecoder.InitPlatform(input, null);
                client.Config("UsePlatformHTTPClient=true");
            }
            try
            {
                // The entry has to exist before any index-0 setter runs.
                client.AddRoleEntry();
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("name")))
                {
                    client.SetRoleName(0, input.GetInput("name"));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("description")))
                {
                    client.SetRoleNewName(0, input.GetInput("description"));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("permissions")))
                {
                    // The permission mask is parsed as a number and cast to long before it is set.
                    client.SetRolePermissionMask(0, (long)ResponseDecoder.ParseNumber(input.GetInput("permissions")));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("newname")))
                {
                    client.SetRoleDescription(0, input.GetInput("newname"));
                }
                client.UpdateRoles();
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
            // Outputs are read back from client entry 0 rather than taken from the inputs.
            input.SetOutput("@affectedrows", "1");
            input.SetOutput("name", client.GetRoleName(0));
            input.SetOutput("description", client.GetRoleDescription(0));
            input.SetOutput("permissions", client.GetRolePermissionMask(0).ToString());
            input.WriteRow();
            RequestHelper.Complete(input, client);
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }
    }
}
