/*
 * Checks that the connection's access token works by running one small Graph edge read and turning
 * any failure into a TestConnectionException. Execute fills Entity and hands it, with a
 * GraphEdgeReader, to the host; GetDescription returns the fixed rsb:info block for the operation.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Web;

namespace Annotations
{
    internal class FacebookConnectionTester : ConnectorBase, DataQuery  //TestConnection
    {
        public void Execute(ExecutionContext context)
        {
            Initialize(context);
            // The probe runs only when Um is false for the AccessToken value; otherwise the else
            // branch throws the help-text error without sending any request.
            if (!StringHelper.Um(Entity.JF("AccessToken")))
            {
                try
                {
                    // Target me with Limit 1 asks for at most one record, and the result is never
                    // inspected, so reaching the end of the try is the whole test.
                    Entity.Yz("Target", "me");
                    Entity.Yz("RelationType", "");
                    Entity.Yz("Limit", "1");
                    ((IConnectorHost)context).YJ(new GraphEdgeReader(), Entity);
                }
                catch (Exception ex)
                {
                    // A token-validation message gets ConnectionHelper.B called on the connection
                    // before the wrapped error is thrown; any other failure is only wrapped.
                    if (ex.Message.Contains("Error validating access token"))
                    {
                        ConnectionHelper.B(Connection);
                    }

                    throw ErrorFactory.r("TestConnectionException", "Could not authenticate to Facebook: {0}.", new object[1]
                    {
                        StringHelper.nn(ex)
                    });
                }
            }
            else
            {
                throw ErrorFactory.r("TestConnectionException", "Could not authenticate to Facebook. Refer to the help documentation for instructions on authenticating to Facebook.");
            }
        }

        public string GetDescription()
        {
            DescriptionBuilder builder = new DescriptionBuilder();

            builder.Jm("<rsb:info                     desc='Tests the connection to Facebook.'>");
            builder.Jm("<input name='*'               desc='No input should be necessary.' />");
            builder.Jm("<output name='*'              desc='No output should be necessary.' />");
            builder.Jm("</rsb:info>");

            string description = builder.ToString();
            return description;
        }
    }

}
