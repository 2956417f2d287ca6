/*
 * Loads role definitions through a DirectoryClient and writes one row per role through
 * WriteRoleDefinition. "username" takes precedence over "groupname". When neither is set, all
 * roles and permissions are loaded. Each record gets "roletype", "ishidden" and "permissions"
 * values copied from "type", "hidden" and "basepermissions".
 */
namespace AmazonS3Metadata
{
    internal class UserRoleAssignmentAction : ActionBase, IExecutable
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
                client.SetHandler(this);
                // Only one lookup runs. A request with both username and groupname uses the
                // username and ignores the group.
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("username")))
                {
                    client.LoadRolesForUser(input.GetInput("username"));
                }
                else if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("groupname")))
                {
                    client.LoadRolesForGroup(input.GetInput("groupname"));
                }
                else
                {
                    client.LoadRolesAndPermissions();
                }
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

        public void WriteRoleDefinition(IActionContext output)
        {
            IPropertyBag record = output.GetCurrentRecord();
            record.SetValue("roletype", record.GetValue("type"));
            record.SetValue("ishidden", record.GetValue("hidden"));
            // "FullMask" is matched ignoring case and written as "-1". Any other value, such as a
            // numeric mask, is copied unchanged.
            record.SetValue("permissions", ResponseDecoder.EqualsIgnoreCase(record.GetValue("basepermissions"), "FullMask") ? "-1" : record.GetValue("basepermissions"));
            output.WriteRow();
        }
    }
}
