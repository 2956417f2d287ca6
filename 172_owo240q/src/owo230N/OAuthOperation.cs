/*
 * Routes an OAuth request by OperationName: after hfI.f and OK.Of prepare djq, it copies state,
 * takes scope from the djz setting when the request gives none, and hands djq to a handler picked
 * by operation and by whether oauthauthenticator is azure.
 */
using System;
using System.Data.Common;


namespace owo230N {
	internal class OAuthOperation : hAC, pp {

		public String pY() {
			return null;
		}

		public void nC(rlK p0) {
			R(p0);

			hfI.f(p0, djq);
			OK.Of(p0.gM(), djq, false);

			String prodName = p0.sk("OperationName");

			// Read before hfh.S(djq) runs, so the handler choice uses the authenticator value as
			// it stood beforehand.
			string str1 = djq.kL("oauthauthenticator");

			hfh.S(djq);

			if (!OK.ip(p0.sk("state")))
			{
				djq.qr("state", p0.sk("state"));
			}

			if (OK.ip(p0.sk("scope")) && !OK.ip(djz.Ln("scope"))) {
				djq.qr("scope", djz.Ln("scope"));
			}

			if (OK.Ao("GetSSOAuthorizationURL", prodName)) {

				djq.qr("port", p0.sk("port"));
				p0.aY((pp) new hUh(), djq);
			}
			else if (OK.AY("GetOAuthAccessToken", prodName)) {
				if (OK.Ao(str1, "azure")) {
					p0.aY((pp)new hXl(), djq);
				}
				else
				{
					p0.aY((pp) new hUe(), djq);
				}
			}
			else if (OK.AY("GetOAuthAuthorizationUrl", prodName)) {
				if (OK.Ao(str1, "azure")) {
					p0.aY((pp)new hXp(), djq);
				}
				else
				{
					p0.aY((pp)new hUr(), djq);
				}
			}
			else if (OK.AY("RefreshOAuthAccessToken", prodName)) {
				if (OK.Ao(str1, "azure")) {
					p0.aY((pp)new hXl(), djq);
				}
				else
				{
					p0.aY((pp)new hUK(), djq);
				}
			}
		}
	}

}
