/*
 * Configures an OAuth app from request inputs: version, token and authorize URLs, result messages
 * and scope. Cg runs it, and W writes the access token, refresh token and expiry to the output.
 */
using System;
using EvdeFen.Trax;
using EvdeFen.Trax.oauth;

namespace by160I
{
	class ElU : Hp
	{
		public string Fp()
		{
			String specificationSchema = "";
			return specificationSchema;
		}

		public static ESm f (EtU a)
		{
			ESm oa = ESm.EZ (a);
			oa.k (a.aE ("version"));				
			oa.t (a.aE ("access_token_url"));
			oa.b (a.aE ("authorize_url"));
			oa.EH ("YouTube Authorization Successful!");
			oa.EQ ("YouTube Authorization Failed!");
			EXJ x = new EXJ ();
			x.c("scope", a.aE ("scope"));
			oa.Et (x);
			return oa;
		}

		public static void W (EtU a, ESm oa) {
			// The refresh token is taken from the returned map when it is present and from oa.uO()
			// otherwise, so the output always has a value.
			a.qC ("OAuthAccessToken", oa.k ());
			EXJ d = oa.uu ();
			string refreshToken = "";
			if (d.ContainsKey ("refresh_token")) {
				refreshToken = d.W ("refresh_token").ToString ();
			} else {
				refreshToken = oa.uO ();
			}
			a.qC ("OAuthRefreshToken", refreshToken);
			a.qC ("ExpiresIn", "" + oa.uu ().W ("expires_in"));
			a.aD ();
		}

		public void Cg (EtU a)
		{
			ESm oa = f (a);
			string authMode = a.aE ("AuthMode");
			// A missing AuthMode, or any value other than WEB, runs with 1; WEB runs with 0.
			if (EWH.Dx (authMode) || !EWH.Eo (authMode, "WEB")) {
				ESg.E (oa, a, true, 1);
			} else {
				ESg.E (oa, a, true, 0);
			}
			W (a, oa);
		}
	}
}
