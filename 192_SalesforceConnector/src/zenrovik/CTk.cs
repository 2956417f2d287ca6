/*
 * Runs the OAuth token step for an item. It builds the Cjh client, adds "scope" when given, runs
 * the hook C, and calls CkM.Y. F then writes the access token, refresh token and expiry into the
 * item and emits it; subclasses may override either hook.
 */
using System;

namespace zenrovik
{
	internal class CTk : nu
	{
		protected internal Cjh q = null;

		public void qG(XRV item)
		{
			q = Cjh.CB(item);
			if (!fb.hL(item.Lw("scope")))
			{
				q.Yd().F("scope", item.Lw("scope"));
			}
			C(item, q);
			string authMode = item.Lw("AuthMode");
			try
			{
				// Mode 1 is used only when AuthMode equals "WEB" by fb.he; an empty or other
				// value, such as "APP", gives mode 0.
				if (fb.hL(authMode) || !fb.he(authMode, "WEB"))
				{
					CkM.Y(q, item, true, 0);
				}
				else
				{
					CkM.Y(q, item, true, 1);
				}
			}
			catch (dM e)
			{
				// When the response holds "error" and q.A() is empty, the thrown message is the
				// error plus " : " and the description, read from a configurable parameter that
				// defaults to error_description. A timeout message is replaced with a fuller hint,
				// and any other dM is rethrown unchanged.
				string descriptionParameter = fb.ha(item.Lw("errorDescriptionParameterName"), "error_description");
				string error = (string)q.Ym().i("error");
				if (!fb.hL(error) && fb.hL(q.A()))
				{
					string message = fb.Xy(error);
					string description = (string)q.Ym().i(descriptionParameter);
					if (!fb.hL(description))
					{
						message = message + " : " + fb.Xy(description);
					}
					throw CTf.t("500", message);
				}
				if (e.g().Equals("Timeout. Please try again."))
				{
					throw CTf.t("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
				}
				throw e;
			}
			F(item, q);
		}

		public virtual void C(XRV item, Cjh client)
		{
		}

		public virtual void F(XRV item, Cjh client)
		{
			item.Tr("OAuthAccessToken", client.Yv());
			item.Tr("OAuthRefreshToken", client.gw());
			item.Tr("ExpiresIn", string.Concat(client.gd()));
			item.jh();
		}

		public string uc()
		{
			string result = "";
			return result;
		}
	}
}
