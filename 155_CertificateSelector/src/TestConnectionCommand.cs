/*
 * Checks the service connection by sending an Echo request whose Request is "success" and
 * expecting that word back in EchoResponse/Response. An exact, case-sensitive match emits one
 * testConnection record, and any other reply throws "Test connection fail.". When StringUtil.vS
 * holds for the response value, ParseEchoResponse throws first.
 */
using System;

namespace CertificateSelector
{
    // Implementation of Test Connection
    internal class TestConnectionCommand : ExecuteQueryCommand, ICommand
    {
        public new string Describe()
        {
            string info = null;
            return info;
        }

        /// <summary>
        /// Because the class lists ICommand again, interface calls reach this new Execute rather
        /// than the inherited query logic.
        /// </summary>
        public new void Execute(CommandContext context)
        {
            
            string text = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n <soap:Body>\n  <EchoRequest>\n   <Request>success</Request>\n  </EchoRequest>\n </soap:Body>\n</soap:Envelope>";
           
            string response = CommandHelper.f(context, "Echo", text);
           
            string text2 = this.ParseEchoResponse(context, response);
            
            bool flag = "success".Equals(text2);
            
            if (flag)
            {
                context.MM("testConnection", text2);
                context.VM();
            }
            else
            {
                throw new ServiceException("Test connection fail.");
            }
        }
        // Parse the data from the soap response
        private string ParseEchoResponse(CommandContext context, string dataxml)
        {
            // Only the first node matched for the mapped Response path is read.
            XmlDocumentReader reader = new XmlDocumentReader(context);
            NameMap map = new NameMap();
            map.v("/Envelope/Body/EchoResponse/Response", "result");
            reader.k(map, "/", false);
            reader.i(dataxml);
            XmlNodeList<XmlNode> nodes = reader.b();
            string text = null;
            bool flag = nodes.b() > 0;
            if (flag)
            {
                XmlNode node = nodes.u(0);
                text = node.Ap("result");
            }
            flag = !StringUtil.vS(text);
            string result;
            if (flag)
            {
                result = text;
                return result;
            }
            throw new ServiceException("Unable to get data from HPCC server.");
        }
    }
}
