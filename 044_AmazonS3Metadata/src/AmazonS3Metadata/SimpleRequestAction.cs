/*
 * Requests the web collection through a ListRequestBuilder and then calls Complete. Platform
 * configuration is applied before the request. Any exception type is cleaned up and reported. No
 * handler or result processing is set up on the builder in this action itself.
 */
using System;

namespace AmazonS3Metadata
{
    internal class SimpleRequestAction : ActionBase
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
            try
            {
                client.GetWebCollection();
                // Complete is skipped when GetWebCollection throws; cleanup and reporting run
                // instead.
                RequestHelper.Complete(input, client);
            }
            catch (Exception ex)
            {
                RequestHelper.Cleanup(input, client, ex);
                RequestHelper.ReportError(input, ex);
            }
        }

        public string GetStatusText()
        {
            string status = "";
            return status;
        }
    }
}
