/*
 * Supplies OAuth settings for the Microsoft Graph login. bG starts from the base settings and adds
 * the endpoint version and callback flag. It then picks scopes from the connection, authUrlName
 * and the scope and SharepointURL properties. oI and oQ return constant client id and secret
 * strings.
 */
using MelmeTro.ConnectionFramework;


namespace fx230n
{
	internal class HGF : HLx
	{
		public HGF()
		{
		}

		public HGF(string authUrlName)
		{
			this.authUrlName = authUrlName;
		}

		public override HWG bG(aDt context)
		{
			HWG settings = base.bG(context);
			yx connection = (yx)context.co("connection");
			settings.EE("oauthendpointversion", "2.0");
			settings.EE("useEvdeFenCallback", "true");
			// When HLx.B accepts the connection, only the single .default scope is set and the
			// other branches are skipped.
			bool flag = !HLx.B(connection);
			bool flag2 = !flag;
			if (flag2)
			{
				settings.EE("scope", "https://graph.microsoft.com/.default");
			}
			else
			{
				// The list without offline_access is used only when OO.Bg holds for the context
				// scope and authUrlName matches AdminAuthURL.
				flag2 = (!OO.Bg(context.cR("scope")) || !OO.hj(this.authUrlName, "AdminAuthURL"));
				bool flag3 = !flag2;
				if (flag3)
				{
					settings.EE("scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected");
				}
				else
				{
					// Here authUrlName is not AdminAuthURL. Scopes are set only when OO.Bg holds
					// for the context scope; otherwise settings keep no scope. When OO.Bg does not
					// hold for SharepointURL, scope also gets an AllSites.Read entry built from
					// that URL's t() and i() values.
					flag3 = !OO.Bg(context.cR("scope"));
					if (!flag3)
					{
						flag = !OO.Bg(context.cR("SharepointURL"));
						string sharepointScope;
						if (!flag)
						{
							sharepointScope = "";
						}
						else
						{
							OR sharepointUri = HLy.s(context.cR("SharepointURL"));
							sharepointScope = " " + sharepointUri.t() + "://" + sharepointUri.i() + "/AllSites.Read";
						}
						settings.EE("postdataparam:scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected offline_access");
						settings.EE("scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected offline_access" + sharepointScope);
					}
				}
			}
			return settings;
		}

		public override string oI()
		{
			string text = "OAUTH_CLIENT_ID_PLACEHOLDER";
			return text;
		}

		public override string oQ()
		{
			string text = "OAUTH_CLIENT_SECRET_PLACEHOLDER";
			return text;
		}

		private string authUrlName = "AuthURL";
	}
}
