/*
 * Fills a pBg from version, authorize_url and callback_url. It adds scope, and grant_type as
 * response_type, to oQ() only when FO.Se returns false for them. It then passes the string from
 * pBL.v to the output under the key url.
 */
using evdefen.util;
using evdefen.core.host;
using evdefen.core.host.util;
using evdefen.core.meta.oauth;
namespace fn200a
{
	internal class ppR : QC
	{
		public string Hq()
		{
			string result = "";
			return result;
		}
		public void HW(WhO input)
		{
			pBg oauth = pBg.xU(input);
			oauth.y((string) input.sO("version"));
			oauth.U((string) input.sO("authorize_url"));
			oauth.sp((string) input.sO("callback_url"));
			if (!FO.Se((string) input.sO("scope")))
			{
					oauth.oQ().Q("scope", (string) input.sO("scope"));
			}
			if (!FO.Se((string) input.sO("grant_type")))
			{
					oauth.oQ().Q("response_type", (string) input.sO("grant_type"));
			}
			string url = pBL.v(oauth, input, true);
			input.nk("url", url);
			input.rg();
		}
	}

}
