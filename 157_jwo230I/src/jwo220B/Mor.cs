/*
 * Fills an authorization request from connection values and method inputs.
 * AuthorizationMethodUtils is shared with MoC. The authorize URL is derived from Host by replacing
 * its instance label with a subdomain built from that label.
 */
using System;
using EvdeFen.ODBCm.Base;
using EvdeFen.ODBCm.Net;

namespace jwo220B
{
	internal class Mor : MSr
	{
		public override void YV(JGI com, Mrq req) {
			_conn = (oC)com.aS("connection");
			AuthorizationMethodUtils(com, req, true);
		}

		public static void AuthorizationMethodUtils(JGI com, Mrq req, bool includePattern) {
			oC conn = (oC)com.aS("connection");

			req.e("2.0");
			req.T("code");
			req.v(getAuthorizeURL(conn));
			req.O(com.aM("callback_url"));
			req.m(com.aM("client_id"));

			//extra_options
			JhN options = req.RK();
			// includePattern adds redirect=n, and a non-blank state is forwarded as state.
			if (includePattern) {
				options.F("redirect", "n");
			}
			String state = com.aM("state");
			if (!tx.hB(state)) {
				options.F("state", state);
			}
			req.BR(options);
		}

		public static String getAuthorizeURL(oC connection) {
			String url= buildWorkdayAuthGateway(connection.MN("Host")) + "/" + connection.MN("Tenant")+"/authorize";
			return url;
		}

		private static String buildWorkdayAuthGateway(string host) {
			int posDot = host.IndexOf('.');
			String domain = host.Substring(posDot+1);
			String instanceName = host.Substring(8,posDot - 8);
			
			if (domain.EndsWith("/")) {
				domain = domain.Substring(0,domain.Length - 1);
			}
			int posDash = instanceName.LastIndexOf('-');
			String instanceSubdomain;
			if (posDash == -1) {
				instanceSubdomain = "www";
			} else {
				instanceSubdomain = instanceName.Substring(0, posDash);
			}

			String authGatewayUrl = "https://" + instanceSubdomain + "." + domain;
			return authGatewayUrl;
		}

		protected internal oC _conn = null;		
	}
}
