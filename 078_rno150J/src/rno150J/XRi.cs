/*
 * Disconnects an OAuth connection through the Intuit app center and reports success. ht stores the
 * input in d, opens an XYH and calls DisconnectToken, wrapping any failure in XUW. DisconnectToken
 * sends one GET with empty parameters and reads the XML reply with vX. It treats an ErrorCode of 0
 * as success; any other code raises ErrorMessage. ea returns the descriptor text, whose only named
 * output is success.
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
	class XRi : XRU, vb
	{
		public void ht(XqY J) {
			d = J;
			XYH r = new XYH(d.Bn());
			try {
				this.DisconnectToken(r);
			} catch (Exception ex) {
				throw new XUW(XUG.Wx(ex));
			} finally {
				if (! r.S()) {
					r.f();
				}
			}
		}

		private void DisconnectToken(XYH p)
		{
			string WW = "";
			this.K(true);

			string url = "https://appcenter.intuit.com/api/v1/connection/disconnect";
			// The URL is fixed, so unlike the other operations this request ignores usesandbox and
			// realmid.
			WW = this.u(p, "GET", url, new XFA(), d.Bg("qbedition"), "");


			vX vX = new vX();
			try
			{
				vX.vM(WW);
				vX.Q("/PlatformResponse/ErrorCode");
				// Only the exact string 0 counts as success; a missing or different code leads to
				// reading ErrorMessage instead.
				if (!"0".Equals(vX.X()))
				{
					vX.Q("/PlatformResponse/ErrorMessage");
					throw new XUW(vX.X());
				}
			}
			catch (Exception ex)
			{
				throw new XUW(ex);
			}

			// This line is reached only when ErrorCode is 0; success is never written as false.
			d.nh("success", "true");
			d.BL();
		}

		public string ea()
		{
			XOW a = new XOW();
			a.CB("<rsb:info desc='Invalidates an active OAuth token.'>");
			a.CB(XRU.a);
			a.CB(XRU.t);
			a.CB(XRU.n);
			a.CB(XRU.h);
			a.CB(XRU.e);
			a.CB("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
			a.CB("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
			a.CB("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			a.CB("<output name='success' desc='Boolean indicating if the oauth token was disconnected.'/>");
			a.CB("</rsb:info>");
			string result = a.ToString();
			return result;
		}

	}
}
