/*
 * Updates properties of the list named by "list". For each of twelve optional inputs that is
 * non-empty, it sends one UpdateListProperty call with a matching property name. Complete runs
 * after each update except Title, and once more at the end. Any exception is cleaned up and
 * reported. A "result" row of "success" is then written.
 */
using System;

namespace AmazonS3Metadata
{
    internal class ListSettingsAction : ActionBase
    {
        public void Execute(IActionContext input)
        {
            ListRequestBuilder client = new ListRequestBuilder(this);
            RequestHelper.Configure(input, client);
            if (ResponseDecoder.IsGaePlatform())
            {
                ResponseDecoder.InitPlatform(input, null);
                client.Config("UsePlatformHTTPClient=true");
            }
            // Read once and used for every property update below.
            string listName = input.GetInput("list");
            try
            {
                // Empty inputs are skipped, so only the properties actually supplied are sent, in
                // the fixed order of these checks.
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("allowmultiresponses")))
                {
                    // The raw input string is sent as the property value with no parsing, so a
                    // value such as "true" is passed exactly as typed.
                    client.UpdateListProperty(listName, "AllowMultiResponses", input.GetInput("allowmultiresponses"));
                    // Complete follows each update. For example, supplying only "hidden" and
                    // "title" runs Complete after Hidden and once more at the end, two times in
                    // all.
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("description")))
                {
                    client.UpdateListProperty(listName, "Description", input.GetInput("description"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("direction")))
                {
                    client.UpdateListProperty(listName, "Direction", input.GetInput("direction"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("enableassignedtoemail")))
                {
                    client.UpdateListProperty(listName, "EnableAssignedToEmail", input.GetInput("enableassignedtoemail"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("enableattachments")))
                {
                    client.UpdateListProperty(listName, "EnableAttachments", input.GetInput("enableattachments"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("enablemoderation")))
                {
                    client.UpdateListProperty(listName, "EnableModeration", input.GetInput("enablemoderation"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("enableversioning")))
                {
                    client.UpdateListProperty(listName, "EnableVersioning", input.GetInput("enableversioning"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("hidden")))
                {
                    client.UpdateListProperty(listName, "Hidden", input.GetInput("hidden"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("multipledatalist")))
                {
                    client.UpdateListProperty(listName, "MultipleDataList", input.GetInput("multipledatalist"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("ordered")))
                {
                    client.UpdateListProperty(listName, "Ordered", input.GetInput("ordered"));
                    RequestHelper.Complete(input, client);
                }
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("showuser")))
                {
                    client.UpdateListProperty(listName, "ShowUser", input.GetInput("showuser"));
                    RequestHelper.Complete(input, client);
                }
                // Title has no Complete of its own; the final Complete after it covers it.
                if (!ResponseDecoder.IsNullOrEmpty(input.GetInput("title")))
                {
                    client.UpdateListProperty(listName, "Title", input.GetInput("title"));
                }
                // Runs even when no property input is set, so a call with no properties still
                // completes once.
                RequestHelper.Complete(input, client);
            }
            catch (Exception ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                RequestHelper.ReportError(input, ex);
            }
            // Written after the try/catch, so this row follows whenever the catch block returns
            // normally.
            input.SetOutput("result", "success");
            input.WriteRow();
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }
    }
}
