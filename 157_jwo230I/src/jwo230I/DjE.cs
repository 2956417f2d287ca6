/*
 * Builds a SOAP envelope whose body asks for the server timestamp at the version H returns, adds
 * credentials according to the authentication scheme, and hands it to DE with the POST method
 * string. base.jw runs first with the connection, before any request state is read.
 */
using evdefen.util;
namespace jwo230I
{
	class DjE : DUS, bP
	{
		public string PB()
		{
			string result = "";
			return result;
		}
		public void xw(fbM connection)
		{
			base.jw(connection);
			string authScheme = DUq.U(this.A);
			this.Y.vL("sensitiveurlparams", "wsse:Password");
			Dc request = new Dc(this.Y, lP.OD(connection));
			request.PW(this.A.Aj());
			request.Fs("text/xml");
			request.Fq(true);
			string service = this.J("Human_Resources");
			request.tR(service);
			string version = this.H();
			DDv body = new DDv();
			body.Kh("<soapenv:Envelope xmlns:wsse=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd\" xmlns:soapenv=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:bsvc=\"urn:com.workday/bsvc\">\r\n");
			// The basic branch writes DUS.U's text into the envelope before the Body opens. Other
			// schemes add nothing there and pass a Bearer value to request.V.
			if (Hw.HY(authScheme, "basic"))
			{
				body.Kh(DUS.U(this.A.AP("user"), this.A.AP("password"), this.A.AP("Tenant")));
			}
			else
			{
				request.V("Bearer " + this.A.AP("oauthaccesstoken"));
			}
			body.Kh("  <soapenv:Body>\r\n");
			body.Kh("    <bsvc:Server_Timestamp_Get bsvc:version=\"").Kh(version).Kh("\"/>\r\n");
			body.Kh("  </soapenv:Body>\r\n");
			body.Kh("</soapenv:Envelope>\r\n");
			DE execution = new DE(request);
			execution.I(body.ToString());
			execution.O("POST");
		}
	}
}
