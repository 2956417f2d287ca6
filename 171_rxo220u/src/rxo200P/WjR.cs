/*
 * Produces the OAuth authorization URL and emits it as the "url" output. k copies the connection
 * settings into the request, sets version 2.0 and the authorize_url, adds the "gcm" scope in admin
 * impersonation mode and an optional grant_type, then has WLj.V build the URL.
 */
namespace rxo200P
{
	internal class WjR : qL
	{
		public void DD(iVj request)
		{
			WLq oauth = WLq.AA(request);
			request.Rv("url", this.k(oauth, request));
			request.KP();
		}

		public string k(WLq oauth, iVj request)
		{
			iBq settings = request.KR();
			LF.XC(request.Ky(), settings, false);
			oauth.V("2.0");
			oauth.e(request.Lu("authorize_url"));
			if (LF.CY(request.Lu("ImpersonateUserMode"), "ADMIN"))
			{
				oauth.YM().t("scope", "gcm");
			}
			if (!LF.Sk(request.Lu("grant_type")))
			{
				oauth.YM().t("grant_type", request.Lu("grant_type"));
			}
			return WLj.V(oauth, request, true);
		}

		public string Dx()
		{
			string result = null;
			return result;
		}
	}
}
