/*
 * Extends the base OAuth request row with settings for Microsoft Graph: endpoint version 2.0, the
 * callback flag, and a scope. The scope is chosen from the grant type, the connection's KTx.E
 * value and the token path given to the constructor. The first branch that matches wins. A CLIENT
 * grant type or azureServicePrincipal gets the single .default scope. The AdminAuthURL path gets a
 * fixed Sites and Files list. Any other path gets that list plus offline_access. Both endpoint
 * getters return values held on SheetsRequestBuilder.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
	/// <summary>
	/// This class contains all configuration options for the oauth connection.
	/// </summary>
	internal class OAuthRequestBuilder : CertThumbprint
	{
		/// <summary>
		/// AuthURL is used when the parameterless constructor runs. The token path only decides
		/// which scope branch is taken in BuildRequest.
		/// </summary>
		private string tokenForPath = "AuthURL";

		public OAuthRequestBuilder() : base()
		{
		}

		public OAuthRequestBuilder(string tokenForPath) : base()
		{
			this.tokenForPath = tokenForPath;
		}

		/// <summary>
		/// Adds the OAuth endpoint version, callback and scope properties.
		/// </summary>
		public override RowData BuildRequest(ConnectorContext jobHandler)
		{
			RowData ie = base.BuildRequest(jobHandler);

			{
				IDataProvider conn = (IDataProvider) jobHandler.lv("connection");
				string oauthGrantType = conn.DQ("oauthgranttype");
				ie.FT("oauthendpointversion", "2.0");
				ie.FT("useEvdeFenCallback", "true");

			    // && binds tighter than ||, so azureServicePrincipal selects the .default scope
			    // whatever the grant type is.
			    if (!ValueHelper.kV(oauthGrantType) && ValueHelper.Iv(oauthGrantType, "CLIENT") || ValueHelper.Iv(conn.DQ(KTx.E), "azureServicePrincipal"))
			    {
					ie.FT("scope", "https://graph.microsoft.com/.default");
				}
				else if (ValueHelper.kV(jobHandler.lY("scope")) && ValueHelper.Iv(tokenForPath, "AdminAuthURL"))
				{
					// Reached only on the AdminAuthURL path, and only when the scope value passes
					// kV. Unlike the next branch, no offline_access is added and no
					// postdataparam:scope is set.
					ie.FT("scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected");
				}
				else if (ValueHelper.kV(jobHandler.lY("scope")))
				{
					// site stays empty when the SharePoint URL value passes kV. Otherwise it
					// becomes a space, the first two parsed URL parts and /AllSites.Read, and it
					// is appended to scope only, not to postdataparam:scope.
					string site;
					if (ValueHelper.kV(jobHandler.lY(SheetsRequestBuilder.SharepointUrl)))
					{
						site = "";
					}
					else
					{
						IssueList<string> SiteURL = WorkbookReader.ParseSharePointUrl(jobHandler.lY(SheetsRequestBuilder.SharepointUrl));
						site = " " + SiteURL.BU(0) + SiteURL.BU(1) + "/AllSites.Read";
					}
					ie.FT("postdataparam:scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected offline_access");
					ie.FT("scope", "https://graph.microsoft.com/Sites.Read.All https://graph.microsoft.com/Sites.ReadWrite.All https://graph.microsoft.com/Files.Read https://graph.microsoft.com/Files.Read.All https://graph.microsoft.com/Files.Read.Selected https://graph.microsoft.com/Files.ReadWrite https://graph.microsoft.com/Files.ReadWrite.All https://graph.microsoft.com/Files.ReadWrite.AppFolder https://graph.microsoft.com/Files.ReadWrite.Selected offline_access" + site);
				}
			}

			return ie;
		}

		public override string GetTokenEndpoint()
		{
			return SheetsRequestBuilder.ProtectedClientKey;
		}

		public override string GetAuthorizeEndpoint()
		{
			return SheetsRequestBuilder.ProtectedSecretKey;
		}
	}
}
