/*
 * Creates a QuickBooks entity by posting an XML body to the entity's collection URL. ht stores the
 * input in d, opens an XYH and calls AddEntity, wrapping any failure in XUW. AddEntity builds the
 * URL from usesandbox, realmid and entityname, and wraps the output of y() in an element named by
 * entityname. It posts that body as application/xml through the inherited u method and hands the
 * reply to XYW under /IntuitResponse. ea returns the descriptor text, and Ct returns 0.
 */
using System;
using EvdeFen.Remote.SDK;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.ServiceProcess;
using EvdeFen.Remote.SDK.Util;

namespace rno150J
{
	class XRl : XRU, vb
	{
		public void ht(XqY J) {
			d = J;
			XYH r = new XYH(d.Bn());
			try {
				this.AddEntity(r);
			} catch (Exception ex) {
				throw new XUW(XUG.Wx(ex));
			} finally {
				if (! r.S()) {
					r.f();
				}
			}
		}

		private void AddEntity(XYH p)
		{
			string WW = "";
			this.K(true);

			XFA roq = new XFA();
			string text = "https://quickbooks.api.intuit.com";
			if ((!XUG.DB(d.Bg("usesandbox")) && XUG.Ce(d.Bg("usesandbox"), false)))
			{
				text = "https://sandbox-quickbooks.api.intuit.com";
			}
			string url = text + "/v3/company/" + XUG.DJ(d.Bg("realmid")) + "/" + d.Bg("entityname").ToLower();
			string body = (((("<" + d.Bg("entityname") + " xmlns=\"http://schema.intuit.com/finance/v3\">\r\n" + y()) + "</") + d.Bg("entityname")) + ">\r\n");
			// The content type is set on both p and this.o before sending.
			p.l("application/xml");
			this.o.ac("application/xml");
			WW = this.u(p, "POST", url, roq, d.Bg("qbedition"), body);
			XYW v = new XYW(d);
			// pushonaggregate and linekey are configured on the parser only when supplied, and
			// they must be set before v.c parses the reply.
			if ((! XUG.DB(d.Bg("pushonaggregate"))))
			{
				v.b(d.Bg("pushonaggregate"));
			}
			if ((! XUG.DB(d.Bg("linekey"))))
			{
				v.S(d.Bg("linekey"));
			}
			v.c("/IntuitResponse", d.Bg("entityname"), WW);
		}

		public string ea()
		{
			XOW a = new XOW();
			a.CB("<rsb:info desc='Add the object to QuickBooks via Intuit Partner Platform.'>");
			a.CB(XRU.a);
			a.CB(XRU.t);
			a.CB(XRU.n);
			a.CB(XRU.e);
			a.CB("<rsb:input  name=entityname        desc='The name of the object in QuickBooks. Casing does matter.' required=true");
			a.CB("<rsb:input  name=property#         desc='The name of the property to be added.' />");
			a.CB("<rsb:input  name=propertyvalue#    desc='The value of the property to be added.' />");
			a.CB("<rsb:input  name=propertytype#     desc='The type of the property to update.' values='string,date,datetime,double,integer,boolean,aggregate,guid,attr,reference' default='string'/>");
			a.CB("<rsb:input  name=pushonaggregate        desc='The name of an aggregate element to push on. Useful for making pushes at the pushing LineItem level.'/>");
			a.CB("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			a.CB("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			a.CB("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			a.CB("<output name='*' desc='*'/>");
			a.CB("</rsb:info>");
			string result = a.ToString();
			return result;
		}

		/// <summary>
		/// Overrides the base value and returns 0.
		/// </summary>
		protected internal override int Ct()
		{
			int transactionCode = 0;
			return transactionCode;
		}
	}
}
