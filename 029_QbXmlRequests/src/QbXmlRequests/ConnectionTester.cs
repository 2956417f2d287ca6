/*
 * Handles the connection test operation. Execute copies the connection parameters and the qbXML
 * version from the request context into the shared Message, then hands a new ConnectionTestRequest
 * and that Message to the request processor. GetRequestDescription returns info markup describing
 * its one output, success.
 */
using System.Windows.Forms;

namespace QbXmlRequests
{
    /// <summary>
    /// The testconnection operation.
    /// </summary>
    internal class ConnectionTester : QbRequestBuilder, IRequestProcessor
    {
        public void Execute(RequestContext a)
        {
            // Retrieve the standard input arguments.
            Message = a.MB();
            // Both Apply calls must run before RunConnectionTest, because the test request is sent
            // with whatever Message holds at that point.
            ConnectionSettingsBuilder.ApplyConnectionParameters(a, Message);
            ConnectionSettingsBuilder.ApplyQbxmlVersion(a, Message);
            RunConnectionTest(a);
        }

        public void RunConnectionTest(RequestContext a)
        {
            // Run the connection test request.
            ((RequestProcessor)a).EY(new ConnectionTestRequest(), Message);
        }

        public string GetRequestDescription()
        {
            InfoBuilder g = new InfoBuilder();
            g.MP("<rsb:info                     desc='Test the connection to see if we can communicate with QuickBooks.'>");
            g.MP("<output name='success'        desc='Whether the test was successful or not.' />");
            g.MP("</rsb:info>");

            string string_Retur = g.ToString();
            return string_Retur;
        }
    }
}
