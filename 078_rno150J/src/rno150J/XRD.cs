/*
 * Runs a QuickBooks query or an entitlements lookup and turns the response into outputs. ht stores
 * the input in the inherited field d, opens an XYH with it and hands that to RunQuery, wrapping
 * any failure in XUW. RunQuery picks the endpoint and XPath root from entityname and usesandbox,
 * then sends one GET through the inherited u method. It passes the raw response either to XMW for
 * entitlements or to XYW, which may also emit a count. ea returns the descriptor text listing the
 * inputs and outputs.
 */
using System;
using EvdeFen.Remote.SDK;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.ServiceProcess;
using System.Web;
using EvdeFen.Remote.SDK.Util;

namespace rno150J
{
	class XRD : XRU, vb
	{
		/// <summary>
		/// d must be set before RunQuery runs, because RunQuery reads every input through it.
		/// </summary>
		public void ht(XqY J) {
			d = J;
			XYH r = new XYH(d.Bn());
			try {
				this.RunQuery(r);
			} catch (Exception ex) {
				throw new XUW(XUG.Wx(ex));
			} finally {
				if (! r.S()) {
					r.f();
				}
			}
		}

		/// <summary>
		/// Chooses the URL, query parameters and response path, then sends a single GET and routes
		/// the response text WW by entity.
		/// </summary>
		private void RunQuery(XYH p)
		{
			string WW = "";
			this.K(true);

			XFA roq = new XFA();
			// Default XPath root for ordinary queries; the Entitlement branch replaces it with
			// /EntitlementsResponse.
			string text = "/IntuitResponse/QueryResponse";
			string url = "";
			string text2 = "";
			string text3 = d.Bg("entityname");
			bool flag = false;
			// Equals is case sensitive, so only the exact name Entitlement takes this branch; flag
			// records the choice for the parsing step further down.
			if (text3.Equals("Entitlement"))
			{
				text = "/EntitlementsResponse";
				url = "https://qbo.sbfinance.intuit.com/manage/entitlements/v3/" + XUG.DJ(d.Bg("realmid"));
				flag = true;
				// The same usesandbox test that selects the sandbox host in the other branch
				// rejects entitlements here, before any request is made.
				if ((!XUG.DB(d.Bg("usesandbox")) && XUG.Ce(d.Bg("usesandbox"), false)))
				{
					throw new XeW("500", "Entitlements are only available to production accounts.");
				}
			}
			else
			{
				string text4 = "https://quickbooks.api.intuit.com";
				if ((!XUG.DB(d.Bg("usesandbox")) && XUG.Ce(d.Bg("usesandbox"), false)))
				{
					text4 = "https://sandbox-quickbooks.api.intuit.com";
				}
				url = text4 + "/v3/company/" + XUG.DJ(d.Bg("realmid")) + "/query";
				// text2 is kept in its own variable because the count check at the end inspects
				// it.
				text2 = XYF.v(d.Bg("query"));
				roq.v("query", text2);
				// The query and minorversion travel in roq as parameters; the entitlements URL
				// adds none, so roq stays empty on that path.
				roq.v("minorversion", "4");
			}
			WW = this.u(p, "GET", url, roq, d.Bg("qbedition"), "");
			XYW v = new XYW(d);
			// pushonaggregate and linekey are passed to the parser only when they are given.
			if ((! XUG.DB(d.Bg("pushonaggregate"))))
			{
				v.b(d.Bg("pushonaggregate"));
			}
			if ((! XUG.DB(d.Bg("linekey"))))
			{
				v.S(d.Bg("linekey"));
			}
			if (flag)
			{
				XMW v2 = new XMW(d);
				// XMW receives the path root joined to the entity name, e.g.
				// /EntitlementsResponse/Entitlement.
				v2.j(WW, text + "/" + text3);
			}
			else
			{
				v.c(text, text3, WW);
				// count%28 is the percent-encoded form of count(, so a query such as SELECT
				// COUNT(*) FROM Invoice matches once lowercased; when v.p() is also false, the
				// value of v.u() is emitted as a count output.
				if (!v.p() && text2.ToLower().Contains("count%28"))
				{
					d.nh("count", string.Concat(v.u()));
					d.BL();
				}
			}
		}

		/// <summary>
		/// Builds the descriptor text: XRU's shared fragments first, then this operation's own
		/// inputs, the network settings and a wildcard output.
		/// </summary>
		public string ea()
		{
			XOW a = new XOW();
			a.CB("<rsb:info desc='Performs retrieve operations against QuickBooks. May be used to retrieve a specific object or several objects based on filter inputs.'>");
			a.CB(XRU.a);
			a.CB(XRU.t);
			a.CB(XRU.n);
			a.CB(XRU.h);
			a.CB(XRU.e);
			a.CB("<rsb:input  name=entityname        desc='The name of the object in QuickBooks. Casing does matter.' required=true");
			a.CB("<rsb:input  name=urlentity         desc='An alternative entity to use in the url if the entityname does not match the entity used in the url. For example, you use Terms in the url but the response entity is SalesTerms.'");
			a.CB("<rsb:input  name=queryobject       desc='The name of the query object if it does not match the entityname. For instance, TermsQuery is used to request SalesTerms entities.'");
			a.CB("<rsb:input  name=page              desc='The page number to begin returning results on.' />");
			a.CB("<rsb:input  name=sort              desc='How to sort the results. Only used for QuickBooks Online.' />");
			a.CB("<rsb:input  name=pushonaggregate        desc='The name of an aggregate element to push on. Useful for making pushes at the pushing LineItem level.'/>");
			a.CB("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			a.CB("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			a.CB("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			a.CB("<output name='*' desc='*'/>");
			a.CB("</rsb:info>");
			string result = a.ToString();
			return result;
		}
	}
}
