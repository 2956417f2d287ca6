/*
 * Tests a connection by sending a GET for the account list. It sets module to accounts before
 * calling lKO.GetBaseUrl, and hands X to a new lKQ through context.gI.
 */
using melmetro;
using rsscommon;
using cy160x;

namespace cy160x
{
	internal class lKc : lKP, eZ
	{
		public void OU(lfc context)
		{
			base.S(context);
			// GetBaseUrl reads module from X, so this write must come first.
			this.X.gZ("module", "accounts");
			string url = lKO.GetBaseUrl(this.X);
			url += "accountlist";
			this.X.gZ("url", url);
			this.X.gZ("requesttype", "GET");
			// lKQ joins these, giving the parse path /json/[json.accountListResponse]/response.
			this.X.gZ("elementMap", "/json/[json.accountListResponse]/");
			this.X.gZ("jsonPath", "response");
			context.gI(new lKQ(), this.X);
		}

		public string wL()
		{
			string result = "";
			return result;
		}
	}
}
