/*
 * A builds a pBg from the input with username and password, and HW adds scope when FO.Se returns
 * false for it. HW calls pBL.y with mode 0 only when AuthMode matches WEB under FO.mj, and with
 * mode 1 otherwise. It then outputs the token values, the expiry as text and the geolocation entry
 * of oQ().
 */
using evdefen.core.host;
using evdefen.core.host.util;
using evdefen.core.meta.oauth;
namespace fn200a
{
	internal class ppI : QC
	{
		public static pBg A(WhO input)
		{
			pBg settings = pBg.xU(input);
			settings.M((string) input.sO("username"));
			settings.h((string) input.sO("password"));
			return settings;
		}
		public string Hq()
		{
			string result = "";
			return result;
		}
		public void HW(WhO input)
		{
			pBg oauth = A(input);
			if (!FO.Se((string) input.sO("scope")))
			{
					oauth.oQ(). Q("scope", (string) input.sO("scope"));
			}
			string authMode = (string) input.sO("AuthMode");
			// An AuthMode for which FO.Se holds takes mode 1 without reaching FO.mj.
			if (FO.Se(authMode) || !FO.mj(authMode, "WEB"))
			{
					pBL.y(oauth, input, true, 1);
			}
			else
			{
					pBL.y(oauth, input, true, 0);
			}
			input.nk("OAuthAccessToken", oauth.v());
			input.nk("OAuthRefreshToken", oauth.UY());
			long expires = oauth.Uf();
			input.nk("ExpiresIn", (expires + (string) null));
			input.nk("GeoLocation", ((string) oauth.oQ().G("geolocation") + (string) null));
			input.rg();
		}
	}

}
