/*
 * Deletes a QuickBooks entity by posting to its ?operation=delete endpoint. ht stores the input in
 * d, opens an XYH and calls Q, wrapping any failure in XUW. Q needs a delete body. When synctoken
 * passes the XUG.DB check, it first GETs the entity by id and copies that entity's inner XML from
 * the response; otherwise it writes a short body holding only Id and SyncToken. XYW then parses
 * the POST response under /IntuitResponse. ea supplies the descriptor text, and Ct returns 0.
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
	class XRK : XRU, vb
	{
		public void ht(XqY J) {
			d = J;
			XYH r = new XYH(d.Bn());
			try {
				this.Q(r);
			} catch (Exception ex) {
				throw new XUW(XUG.Wx(ex));
			} finally {
				if (! r.S()) {
					r.f();
				}
			}
		}

		public void Q(XYH p)
		{
			string WW = "";
			this.K(true);

			XFA roq = new XFA();
			string text = "https://quickbooks.api.intuit.com";
			if ((!XUG.DB(d.Bg("usesandbox")) && XUG.Ce(d.Bg("usesandbox"), false)))
			{
				text = "https://sandbox-quickbooks.api.intuit.com";
			}
			// Read URL for the existing entity, e.g. .../v3/company/{realmid}/invoice/42; only the
			// path segment is lowercased, while the XML below keeps the casing of entityname.
			string text2 = text + "/v3/company/" + XUG.DJ(d.Bg("realmid")) + "/" + d.Bg("entityname").ToLower() + "/" + XUG.WY(d.Bg("id"));
			string postData = "";
			string text3 = d.Bg("synctoken");
			if (XUG.DB(text3))
			{
				try
				{
					WW = this.u(p, "GET", text2, roq, d.Bg("qbedition"), postData);
					XYq vEEManagerBaseHttpSession = new XYq(d);
					vEEManagerBaseHttpSession.r("/IntuitResponse", d.Bg("entityname"), WW);
					// A response that yields no match is reported with the entity name, rather
					// than going on to post an empty delete.
					if (vEEManagerBaseHttpSession.c().b() < 1)
					{
						throw new XUW("Unable to locate a match for the specified " + d.Bg("entityname") + " Id.");
					}
					// The opening tag is searched for first with a trailing space, which covers a
					// tag with attributes, and then as a bare <Name>.
					int num = WW.IndexOf("<" + d.Bg("entityname") + " ");
					if (num == -1)
					{
						num = WW.IndexOf("<" + d.Bg("entityname") + ">");
					}
					// num is moved past the opening tag and num2 marks the closing tag; the text
					// between them is the inner content copied into the body.
					num = XFY.A(WW, num + 1).IndexOf(">") + num + 2;
					int num2 = WW.IndexOf("</" + d.Bg("entityname") + ">");
					string input = XFY.E(WW, num, num2);
					// The copied content is wrapped in a new element that carries the v3
					// namespace, so the attributes of the original opening tag are not carried
					// over.
					postData = (((("<" + d.Bg("entityname") + " xmlns=\"http://schema.intuit.com/finance/v3\">\r\n") + input + "</") + d.Bg("entityname")) + ">\r\n");
				}
				catch (Exception ex)
				{
					// When p.i() holds text, this.r(p) is called and execution continues to the
					// delete POST with whatever postData holds at that point; otherwise the error
					// is rethrown as XUW.
					if (p.i() != null && p.i().Length > 0)
					{
						this.r(p);
					}
					else
					{
						throw new XUW(XUG.Wx(ex));
					}
				}
			}
			else
			{
				// Minimal body: for entityname Invoice, id 42 and synctoken 3 it is <Invoice
				// xmlns=...><Id>42</Id><SyncToken>3</SyncToken></Invoice>, with each value passed
				// through XUG.WY.
				postData = (((((("<" + d.Bg("entityname")) + " xmlns=\"http://schema.intuit.com/finance/v3\">\r\n  <Id>" + XUG.WY(d.Bg("id"))) + "</Id>\r\n  <SyncToken>" + XUG.WY(d.Bg("synctoken"))) + "</SyncToken>\r\n</") + d.Bg("entityname")) + ">\r\n" + "");
			}

			// The URL is rebuilt without the id, so the entity to delete is named only in the
			// body.
			text2 = text + "/v3/company/" + XUG.DJ(d.Bg("realmid")) + "/" + d.Bg("entityname").ToLower() + "?operation=delete";
			p.l("application/xml");
			// The content type is set on both p and this.o before the POST is sent.
			this.o.ac("application/xml");
			WW = this.u(p, "POST", text2, roq, d.Bg("qbedition"), postData);
			XYW v = new XYW(d);
			v.c("/IntuitResponse", d.Bg("entityname"), WW);
		}

		public string ea()
		{
			XOW a = new XOW();
			a.CB("<rsb:info desc='Update an existing object in QuickBooks via Intuit Partner Platform.'>");
			a.CB(XRU.a);
			a.CB(XRU.t);
			a.CB(XRU.n);
			a.CB(XRU.e);
			a.CB("<input  name=id                desc='The id of the object using the format iddomain-id.' required=true");
			a.CB("<input  name=synctoken         desc='The id of the object using the format iddomain-id.' required=true");
			a.CB("<input  name=entityname        desc='The name of the object in QuickBooks. Casing does matter.' required=true");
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
