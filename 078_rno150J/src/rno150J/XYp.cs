/*
 * Updates an object in three steps: it GETs the current state by id, builds an XML payload from it
 * and POSTs that to the entity's collection URL, then turns the reply into output rows. ht runs r
 * and calls req.i() in its finally block, and rethrows failures as XUW. r parses the GET reply
 * with XYq under /IntuitResponse and stops if XYq finds no match. It hands that result to the
 * inherited c to form the body inside an element named by entityname, and passes the POST reply to
 * XYW configured with pushonaggregate and linekey.
 */
using System;

namespace rno150J {
	/// <summary>
	/// Represents an operation that updates an existing object
	/// </summary>
	internal class XYp : XRU, vb {
		
		public XYp() {
		}

		/// <summary>
		/// Executes the request
		/// </summary>
		/// <param name="cfg"></param>
		public void ht(XqY cfg)
		{
            this.d = cfg;
			XYH req = new XYH(this.d.Bn());
			try {
				r(req);
			}
			catch (Exception ex) {
				// Exceptions from r, including its own XUW, are rewrapped through XUG.Wx before
				// leaving ht.
				throw new XUW(XUG.Wx(ex));
			}
			finally {
				req.i();
			}
		}

		/// <summary>
		/// Executes the request
		/// </summary>
		/// <param name="req"></param>
		public void r(XYH req)
		{
			string tempStr = "";
			this.K(true);
			XFA httpParamsTemp = new XFA();
			string uriTempStr = "https://quickbooks.api.intuit.com";
            bool flag;
            if (!XUG.DB(this.d.Bg("usesandbox")))
            {
                flag = XUG.Ce(this.d.Bg("usesandbox"), false);
                if (flag)
                {
                    uriTempStr = "https://sandbox-quickbooks.api.intuit.com";
                }
            }
            // urlentity, when XUG.DB does not flag it, replaces entityname only in the URL. The
            // payload and both parses still use entityname, e.g. Terms in the URL with SalesTerms
            // as the entity.
            string urlEntityStr = XUG.DB(this.d.Bg("urlentity")) ? this.d.Bg("entityname") : this.d.Bg("urlentity");
            // The entity segment is lower-cased, the realm goes through XUG.DJ and the id through
            // XUG.WY. For entity Invoice this gives /v3/company/{realm}/invoice/{id} after the
            // host.
            string endPointStr = uriTempStr + "/v3/company/" + XUG.DJ(this.d.Bg("realmid")) + "/" + urlEntityStr.ToLower() + "/" + XUG.WY(this.d.Bg("id"));
			
			try {
				tempStr = o.G(req, "GET", endPointStr, httpParamsTemp, this.d.Bg("qbedition"), "");
			}
			catch (Exception ex) {
                // A failed GET goes to base.r when req.i() returns a non-empty string and is
                // otherwise rethrown as XUW; in the first case tempStr keeps its empty initial
                // value for the parse below.
                flag = (req.i() == null || !(req.i().Length > 0));
                if (!flag)
				{
					base.r(req);
                }
                else
                {
                    throw new XUW(XUG.Wx(ex));
                }

			}

			
			XYq sEx = new XYq(this.d);
			sEx.r("/IntuitResponse", this.d.Bg("entityname"), tempStr);
            // With no matching entity in the GET reply there is nothing to base the update on, so
            // the operation stops before any POST is sent.
            if (sEx.c().b() < 1)
            {
                throw new XUW("Unable to locate a match for the specified " + this.d.Bg("entityname") + " Id.");
            }

            // The POST goes to the collection URL without the id; the body is the output of c for
            // sEx, wrapped in an element named entityname in the v3 namespace.
            endPointStr = uriTempStr + "/v3/company/" + XUG.DJ(this.d.Bg("realmid")) + "/" + urlEntityStr.ToLower();
			
			string payload = "<" + this.d.Bg("entityname") + " xmlns=\"http://schema.intuit.com/finance/v3\">\r\n" + c(sEx) + "</" + this.d.Bg("entityname") + ">\r\n";
			
			// The XML content type is set on both req and o before the POST, since the payload
			// built above is XML.
			req.l("application/xml");
			o.ac("application/xml");
            tempStr = u(req, "POST", endPointStr, httpParamsTemp, this.d.Bg("qbedition"), payload);
			
			// b and S must be called before c, because c parses the whole reply at once and pushes
			// the rows during that call.
			XYW sInf = new XYW(this.d);
            if (!XUG.DB(this.d.Bg("pushonaggregate")))
			{
                sInf.b(this.d.Bg("pushonaggregate"));
			}

            if (!XUG.DB(this.d.Bg("linekey")))
			{
                sInf.S(this.d.Bg("linekey"));
			}

            sInf.c("/IntuitResponse", this.d.Bg("entityname"), tempStr);
		}

		/// <summary>
		/// Returns the operation info.
		/// </summary>
		/// <returns></returns>
		public string ea()
		{
			XOW sb = new XOW();
			sb.CB("<rsb:info desc='Update an existing object in QuickBooks via Intuit Partner Platform.'>");
			sb.CB(XRU.a);
			sb.CB(XRU.t);
			sb.CB(XRU.n);
			sb.CB(XRU.e);
			sb.CB("<input  name=urlentity         desc='An alternative entity to use in the url if the entityname does not match the entity used in the url. For example, you use Terms in the url but the response entity is SalesTerms.'");
			sb.CB("<input  name=entityname        desc='The name of the object in QuickBooks. Casing does matter.' required=true");
			sb.CB("<input  name=property#         desc='The name of the property to be added.' />");
			sb.CB("<input  name=propertyvalue#    desc='The value of the property to be added.' />");
			sb.CB("<input  name=propertytype#     desc='The type of the property to update.' values='string,date,datetime,double,integer,boolean,aggregate,guid,attr,reference' default='string'/>");
			sb.CB("<input  name=pushonaggregate        desc='The name of an aggregate element to push on. Useful for making pushes at the pushing LineItem level.'/>");
            sb.CB("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            sb.CB("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            sb.CB("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			// The outputs are given as '*' because XYW passes to nh whatever fields the returned
			// entity holds.
			sb.CB("<output name='*' desc='*'/>");
			sb.CB("</rsb:info>");
			string data = sb.ToString();
			return data;
		}

		/// <summary>
		/// Returns the sample method used by this operation.
		/// </summary>
		/// <returns></returns>
		protected internal override int Ct() {
			int sampMeth = 0;
			return sampMeth;
		}

	}

}
