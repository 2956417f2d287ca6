/*
 * Adds OAuth parameters to the request from VmH.qE: endpoint version 2.0, the callback flag and a
 * scope. When VmH.I holds for the connection the scope is the Graph .default scope; otherwise it
 * depends on the context's scope value and on whether operationName is AdminAuthURL.
 */
namespace lordaro
{
	using MelmeTroClr;
	
	internal class VpW : VmH
	{
		/// <summary>
		/// AuthURL unless a constructor argument replaces it; VpS, Vpd, VpY and Vpg pass
		/// AccessToken, RefreshToken, AuthURL and AdminAuthURL.
		/// </summary>
		private string operationName = "AuthURL";

		public VpW()
		{
		}

		public VpW(string operation)
		{
			operationName = operation;
		}

		public override VId qE(VAz context)
		{
			VId vId = base.qE(context);
			JS connection = (JS)context.cV("connection");
			vId.JT("oauthendpointversion", "2.0");
			vId.JT("useEvdeFenCallback", "true");
			if (VmH.I(connection))
			{
				vId.JT("scope", "https://graph.microsoft.com/.default");
			}
			else
			{
				// If dN.mo holds for scope and operationName is not AdminAuthURL, the lists below
				// are set; if it does not hold, nothing is set here; if it holds and operationName
				// is AdminAuthURL, the else branch sets a list without offline_access.
				if (!dN.mo(context.cE("scope")) || !dN.Md(operationName, "AdminAuthURL"))
				{
					if (dN.mo(context.cE("scope")))
					{
						string sharepointScope;
						if (dN.mo(context.cE("SharepointURL")))
						{
							sharepointScope = "";
						}
						else
						{
							Yp siteUri = VfU.a(context.cE("SharepointURL"));
							sharepointScope = " " + siteUri.Y() + "://" + siteUri.g() + "/AllSites.Read";
						}
						vId.JT("postdataparam:scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected offline_access");
						vId.JT("scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected offline_access" + sharepointScope);
					}
				}
				else
				{
					vId.JT("scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected");
				}
			}
			return vId;
		}

		public override string uf()
		{
			return "OqTcitysdpMbXadshLVeVkCygzotnsaeHkFnpSU8IIjvCa5AaxqVKSWnPBzE2T+w";
		}

		public override string uL()
		{
			return "ALUr+7oWreMOn/2PjEp8Zmvvr+qCRk70rY4hIR6ZeaM=";
		}
	}
}
