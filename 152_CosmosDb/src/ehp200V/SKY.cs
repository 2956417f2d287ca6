/*
 * Two OAuth Bx processors. SKY runs SCZ.x on an SdK built from dBParms and then writes the
 * client's token values back through I. SKB only asks SCZ.Y for a URL and writes it under "url".
 * Both copy the scope parameter into the client when dZ.rK is false for it. Both call a virtual
 * hook (L or q) before the SCZ call, and rl returns an empty string in both.
 */
using System;
using System.Web;



namespace ehp200V
{





	internal class SKY : Bx
	{
		protected internal SdK S;

		public void rn(gMn dBParms)
		{
			S = SdK.ve(dBParms);
			string authMode;
			string errorParameterName;
			string error;
			string message;
			string description;
			if (!dZ.rK(dBParms.Wu("scope")))
			{
				S.LC().s("scope", dBParms.Wu("scope"));
			}
			L(dBParms, S);
			authMode = dBParms.Wu("AuthMode");
			try
			{
				// 0 is passed only when AuthMode matches "WEB" through dZ.Ik; an AuthMode for
				// which dZ.rK is true, or any other value, passes 1.
				if (dZ.rK(authMode) || !dZ.Ik(authMode, "WEB"))
				{
					SCZ.x(S, dBParms, true, 1);
				}
				else
				{
					SCZ.x(S, dBParms, true, 0);
				}
			}
			catch (CQ ex)
			{
				// When the client's Lg map has an "error" entry and dZ.rK is true for S.I(), the
				// thrown message is that error after dZ.qS. If the entry named by
				// errorDescriptionParameterName (default "error_description") is also present, " :
				// " and its value are appended.
				errorParameterName = dZ.IF(dBParms.Wu("errorDescriptionParameterName"), "error_description");
				error = (string)S.Lg().B("error");
				if (!dZ.rK(error) && dZ.rK(S.I()))
				{
					message = dZ.qS(error);
					description = (string)S.Lg().B(errorParameterName);
					if (!dZ.rK(description))
					{
						message = message + " : " + dZ.qS(description);
					}
					throw SKQ.p("500", message);
				}
				// Only a CQ whose U() text equals the timeout text exactly is replaced by the
				// longer hint; any other CQ is thrown again.
				if (!ex.U().Equals("Timeout. Please try again."))
				{
					throw ex;
				}
				throw SKQ.p("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
			}
			I(dBParms, S);
		}

		public virtual void L(gMn dBParms, SdK client)
		{
		}

		/// <summary>
		/// Copies client.LO, jY and jd into OAuthAccessToken, OAuthRefreshToken and ExpiresIn, then
		/// calls My; subclasses can override it to store the values differently.
		/// </summary>
		public virtual void I(gMn dBParms, SdK client)
		{
			dBParms.PC("OAuthAccessToken", client.LO());
			dBParms.PC("OAuthRefreshToken", client.jY());
			dBParms.PC("ExpiresIn", string.Concat(client.jd()));
			dBParms.My();
		}

		public string rl()
		{
			return "";
		}
	}
	internal class SKB : Bx
	{
		public string rl()
		{
			return "";
		}

		public void rn(gMn dBParms)
		{
			SdK sdK = SdK.ve(dBParms);
			if (!dZ.rK(dBParms.Wu("scope")))
			{
				sdK.LC().s("scope", dBParms.Wu("scope"));
			}
			q(dBParms, sdK);
			string url = SCZ.Y(sdK, dBParms, true);
			D(dBParms, url);
		}

		public virtual void q(gMn dBParms, SdK client)
		{
		}

		/// <summary>
		/// Stores the URL that SCZ.Y returned, then calls My.
		/// </summary>
		public virtual void D(gMn dBParms, string url)
		{
			dBParms.PC("url", url);
			dBParms.My();
		}
	}
}
