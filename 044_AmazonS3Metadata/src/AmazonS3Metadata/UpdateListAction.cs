/*
 * Updates a single group through a DirectoryClient. Execute adds one group entry, copies the first
 * value of each non-empty input onto it at index 0, registers itself as handler and calls
 * UpdateGroups. Complete is called afterwards. WriteUpdateResult outputs the group name held by
 * entry 0 and writes one row.
 */
using System;

namespace AmazonS3Metadata
{
    internal class UpdateListAction : ActionBase, IExecutable
    {
        private DirectoryClient client;

        public void Execute(IActionContext input)
        {
            client = new DirectoryClient();
            RequestHelper.Configure(input, client);
            if (ResponseDecoder.IsGaePlatform())
            {
                ResponseDecoder.InitPlatform(input, null);
                client.Config("UsePlatformHTTPClient=true");
            }
            try
            {
                client.AddGroupEntry();
                // Presence is checked with GetInput, but the value set is the first entry, from
                // GetInputAt at index 0.
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("name")))
                {
                    client.SetGroupOwnerLogin(0, input.GetInputAt("name", 0));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("newname")))
                {
                    client.SetGroupDefaultLogin(0, input.GetInputAt("newname", 0));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("description")))
                {
                    client.SetGroupDescription(0, input.GetInputAt("description", 0));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("ownerlogin")))
                {
                    client.SetGroupName(0, input.GetInputAt("ownerlogin", 0));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("defaultlogin")))
                {
                    client.SetGroupIdentifier(0, input.GetInputAt("defaultlogin", 0));
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("ownertype")))
                {
                    // The comparison lowercases the input first, so "User" and "USER" give 0, and
                    // any other value gives 1.
                    if (input.GetInputAt("ownertype", 0).ToLower().Equals("user"))
                    {
                        client.SetGroupOwnerType(0, 0);
                    }
                    else
                    {
                        client.SetGroupOwnerType(0, 1);
                    }
                }
                client.SetHandler(this);
                client.UpdateGroups();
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

        public void WriteUpdateResult(IActionContext output)
        {
            // A null group name is output as an empty string.
            output.SetOutput("name", client.GetGroupName(0) ?? "");
            if (ResponseDecoder.IsNullOrEmpty(output.GetCurrentRecord().GetValue("")))
            {
                output.SetOutput("@affectedrows", "1");
            }
            output.WriteRow();
        }
    }
}
