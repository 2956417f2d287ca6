/*
 * HW puts the oauthrefreshtoken input into a pBg, marks it with refresh, and calls pBL.y with mode
 * 0. o then gives v(), UY() and Uf() to the output under OAuthAccessToken, OAuthRefreshToken and
 * ExpiresIn.
 */
using evdefen.util;
using evdefen.core.host;
using evdefen.core.host.util;
using evdefen.core.meta.oauth;
namespace fn200a
{
	internal class pBj : QC
	{
		public string Hq()
		{
			string result = null;
			return result;
		}
		public void HW(WhO input)
		{
			pBg oauth = pBg.xU(input);
			oauth.Bc((string) input.sO("oauthrefreshtoken"));
			oauth.sh("refresh");
			pBL.y(oauth, input, true, 0);
			o(input, oauth);
		}
		public void o(WhO output, pBg oauth)
		{
			output.nk("OAuthAccessToken", oauth.v());
			output.nk("OAuthRefreshToken", oauth.UY());
			// Adding a null string turns the number into its decimal text, so 3600 becomes "3600".
			output.nk("ExpiresIn", (oauth.Uf() + (string) null));
			output.rg();
		}
	}

}
