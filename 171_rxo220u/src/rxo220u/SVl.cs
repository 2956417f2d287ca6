/*
 * Gets OAuth tokens and emits them as one output row. The "scope" option is copied into the
 * request parameters, NF can adjust them, and SlB.O runs the exchange. Errors are then turned into
 * clearer messages.
 */
using System;
namespace rxo220u
{
	internal class SVl : fV
	{
		protected internal SlV j;
		public SVl()
		{
		}
		public void HQ(cef context)
		{
			j = SlV.Up(context);
			string authMode;
			string descriptionParameter;
			string error;
			string message;
			string description;
			bool k = pO.YF(context.kc("scope"));
			if (!k)
			{
				j.ii().E("scope", context.kc("scope"));
			}
			NF(context, j);
			authMode = context.kc("AuthMode");
			try
			{
				// SlB.O gets mode 0 only when AuthMode matches "WEB", and 1 when AuthMode is empty
				// or anything else.
				k = pO.YF(authMode) || !pO.QN(authMode, "WEB");
				if (!k)
				{
					SlB.O(j, context, true, 0);
				}
				else
				{
					SlB.O(j, context, true, 1);
				}
			}
			catch (Af ex)
			{
				// The name of the description parameter defaults to "error_description".
				descriptionParameter = pO.Qf(context.kc("errorDescriptionParameterName"), "error_description");
				error = (string)j.iQ().U("error");
				// The provider's "error" parameter is turned into a message only when it is
				// present and j.l() is empty. The description is appended after " : " when there
				// is one.
				k = pO.YF(error) || !pO.YF(j.l());
				if (!k)
				{
					message = pO.FO(error);
					description = (string)j.iQ().U(descriptionParameter);
					k = pO.YF(description);
					if (!k)
					{
						message = message + " : " + pO.FO(description);
					}
					throw SVB.j("500", message);
				}
				// The timeout text is replaced with a longer explanation, and any other failure is
				// rethrown.
				k = !ex.T().Equals("Timeout. Please try again.");
				if (!k)
				{
					throw SVB.j("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
				}
				throw ex;
			}
			m(context, j);
		}
		public virtual void NF(cef a, SlV b)
		{
		}
		public virtual void m(cef context, SlV oauth)
		{
			// ExpiresIn is written as text through string.Concat.
			context.aa("OAuthAccessToken", oauth.Dn());
			context.aa("OAuthRefreshToken", oauth.Bi());
			context.aa("ExpiresIn", string.Concat((object)oauth.BB()));
			context.FL();
		}
		public string yg()
		{
			string a = "";
			return a;
		}
	}
}
