/*
 * Supplies the parameters for exchanging an authorization code for tokens, then stores the tokens
 * that come back. YG reuses Mor's shared parameters, adds client_secret and Verifier, and targets
 * the tenant token endpoint. Yb copies the access and refresh tokens onto com.
 */
using System;
using EvdeFen.ODBCm.Base;
using EvdeFen.ODBCm.Exceptions;

namespace jwo220B
{
	internal class MoC : MSC
	{
		protected internal String _verifier = "";
		protected internal String _callback_url = "";		
		protected internal oC _conn = null;

		public override void YG(JGI com, Mrq req)
		{
			_conn = (oC)com.aS("connection");
			// AuthMode "app" becomes includePattern, which makes Mor add the redirect=n option.
			bool isTenantClient = tx.YN(com.aM("AuthMode"), "app");
			Mor.AuthorizationMethodUtils(com, req, isTenantClient);
			
			req.c(com.aM("client_secret"));
			req.R(com.aM("Verifier"));
			
			String url= getTokenURL(_conn);
			req.k(url);
		}

		public override void Yb(JGI com, Mrq req) {
			com.tS("OAuthAccessToken",req.Ra());
			com.tS("OAuthRefreshToken",req.an());
			// ExpiresIn is always the literal "1800"; nothing from req is read for it.
			com.tS("ExpiresIn", "1800");
			com.NZ();
		}

		public static String getTokenURL(oC _conn) {
			String url = _conn.MN("Host") + "/ccx/oauth2/" + _conn.MN("Tenant")+"/token";
			return url;
		}
	}
}
