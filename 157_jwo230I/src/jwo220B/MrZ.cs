/*
 * Dh always returns an empty string. Ux either passes a new Mft to context.aD when Mra.k(context)
 * holds, or POSTs a Server_Timestamp_Get SOAP request to the Human_Resources service URL.
 */
namespace jwo220B
{
    using System.Windows.Forms;

    class MrZ : MrN, Vf
    {
        public string Dh()
        {
            string result = "";

            return result;
        }

        public void Ux(JGI context)
        {
            MD request;
            string url;
            string version;
            JEM body;
            JW client;

            if (Mra.k(context))
            {
                context.aD(new Mft());
            }
            else
            {
                this.u(context);
                // wsse:Password is registered under "sensitiveurlparams" on o before o is handed
                // to the MD request.
                this.o.YD("sensitiveurlparams", "wsse:Password");
                request = new MD(this.o);
                request.St("text/xml");
                request.Sf(true);
                url = MrN.O(this.y, "Human_Resources");
                request.BR(url);
                version = MrN.X(this.y);
                body = new JEM();
                body.NY("<soapenv:Envelope xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:bsvc=\"urn:com.workday/bsvc\">\r\n");
                // The header from Moq.j carries the user, password and Tenant values from y. The
                // tenant is appended when the user name lacks '@'.
                body.NY(Moq.j(this.y.MN("user"), this.y.MN("password"), this.y.MN("Tenant")));
                body.NY("  <soapenv:Body>\r\n");
                body.NY("    <bsvc:Server_Timestamp_Get bsvc:version=\"").NY(version).NY("\"/>\r\n");
                body.NY("  </soapenv:Body>\r\n");
                body.NY("</soapenv:Envelope>\r\n");
                client = new JW(request);
                client.O(body.ToString());
                client.A("POST");
            }
        }
    }
}
