/*
 * Tests a Twitter connection by running one request chosen from the configured credentials. With
 * both token and secret, it sends a user-authenticated request. With app-only authentication on
 * and a token, it runs a search. PG supplies the descriptor saying the test takes no input and
 * returns no output.
 */
using System;

namespace rto200H
{
	class JJB : JJr, TK, lm
	{
		public void PY(drp context) {
			l(context, false);
			string token = JJp.h(this.C);
			string tokenSecret = JJp.w(this.C);
			bool appOnly = false;
			if (!oA.GK(this.C.BY("useapponlyauthentication")))
				appOnly = oA.PP(this.C.BY("useapponlyauthentication"), false);
			// User authentication needs both values present and app-only off; app-only needs only
			// a token; any other combination fails in the final branch.
			if (!(oA.GK(token) || oA.GK(tokenSecret) || appOnly))
			{
				try
				{
					crk.uq("user", "");
					crk.uq("password", "");
					((drr)(object)context).BA(new JNB(), crk, this);
				}
				catch (System.Exception error)
				{
					throw JNA.s("Test Connection", "Could not authenticate to Twitter: {0}", new object[] { oA.ah(error) });
				}
			}
			else if (appOnly && !oA.GK(token))
			{
				crk.uq("searchterms", "melmetro");
				((drr)(object)context).BA(new JNY(), crk, this);
			}
			else
			{
				throw JNA.s("Test Connection", "Could not authenticate to Twitter. Please enter your user credentials to authenticate.");
			}
		}
		
		public string PG()
		{
			dGS info = new dGS();
			info.In("<rsb:info                     desc='Tests the connection to Twitter.'>");
			info.In("<input name='*'               desc='No input should be necessary.' />");
			info.In("<output name='*'              desc='No output should be necessary.' />");
			info.In("</rsb:info>");
			string text = info.ToString();
			return text;
		}
		
		public void Pz(dYB row)
		{
		}
	}
}
