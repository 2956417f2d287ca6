/*
 * Checks that the HPCC ws_sql endpoint answers by sending a fixed Echo SOAP request that carries
 * the word success and expecting that same word back. Execute sends the envelope through the
 * inherited SendSoapRequest, and ParseResultFromResponse reads the Response element of
 * EchoResponse. Only an exact match on success is passed on under the name testConnection; any
 * other reply ends in a SchemaException.
 */
using System;

namespace Compression.Tables
{
    internal class ConnectionTestService : QueryService, IClusterOperation
    {
        /// <summary>
        /// Currently blank implementation.
        /// </summary>
        /// <returns></returns>
        public new string GetInfo()
        {
            // No info description is given for this service; null is returned.
            string req_content = null;

            return req_content;
        }

        /// <summary>
        /// Test the connection by invoking service Echo provided by HPCC server.
        /// </summary>
        /// <param name="p"></param>
        public new void Execute(IServiceContext p)
        {
            string content = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n" +
"<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns=\"urn:hpccsystems:ws:ws_sql\">\n" +
" <soap:Body>\n" +
"  <EchoRequest>\n" +
"   <Request>success</Request>\n" +
"  </EchoRequest>\n" +
" </soap:Body>\n" +
"</soap:Envelope>";
            string response = SendSoapRequest(p, "Echo", content);

            string result=ParseResultFromResponse(p,response);

            // string.Equals is an exact ordinal comparison, so a reply that differs in case or
            // carries surrounding whitespace counts as a failed test.
            if ("success".Equals(result))
            {
                p.YY("testConnection", result);
                p.hY();
            }
            else
            {
                throw new SchemaException("Test connection fail.");
            }
        }

        private string ParseResultFromResponse(IServiceContext p, string response)
        {
            SoapResponseReader eva = new SoapResponseReader(p);
            
            XmlNamespaceMap xep = new XmlNamespaceMap();
            // Maps the Response element of the Echo reply to the attribute name result, which is
            // read back from the first parsed row below.
            xep.a("/Envelope/Body/EchoResponse/Response", "result");

            eva.B(xep, "/", false);
            eva.F(response);
            ResultSet<ResultRow> rows = eva.E();

            String result = null;
            if (rows.d() > 0)
            {
                ResultRow localEC = rows.Q(0);
                result = localEC.GetAttr("result");
            }
            
            // When the reader yields no rows, result is still null when it reaches this Tw test,
            // and the method throws instead of returning.
            if (TextValidator.Tw(result))
            {
                throw new SchemaException("Unable to get data from HPCC server.");
            }
            return result;
        }
    }
}
