/*
 * Builds the OAuth properties. CreateProperties takes the base properties and passes them to
 * ApplyScopeSettings with odataServiceRootUrlKey, which is "AuthURL" unless the constructor
 * supplies another key. ApplyScopeSettings checks OrganizationUrl and Edition, stores the derived
 * service URL that GetOrganizationUrl returns, and chooses the scope.
 */
using System;

namespace DataProvider.Metadata
{
	internal class OAuthConnection : OAuthConnectionBase
	{
		#region Fields And Constructor Declarations

		private String serviceUrl = "";
		private String odataServiceRootUrlKey = "AuthURL";

		public OAuthConnection()
		{
		}

		public OAuthConnection(String odataServiceRootUrlKey)
		{
			this.odataServiceRootUrlKey = odataServiceRootUrlKey;
		}

		public override String GetClientId() { return "4mISA3/Prvr5Kb3y8Bk7ZRZAGgKl9IAEhud2iDiJfIgJDwgfKQnfL0JEEkg6fxh0"; }
		public override String GetClientSecret() { return "b3IK4yDUac3f+wDmOWHG6noG4fEVr3TJgnDx3EiuN/zwbFlLxXL2bni4QTioUWzR"; }

		#endregion

		#region Public Methods

		public override String GetOrganizationUrl() { return this.serviceUrl; }

		public override EntityRecord CreateProperties(ExecutionContext query)
		{
			EntityRecord t = base.CreateProperties(query);
			t = ApplyScopeSettings(query, t, odataServiceRootUrlKey);

			return t;
		}

		/// <summary>
		/// Because it is static, the latest ApplyScopeSettings call on any instance overwrites it.
		/// </summary>
		private static string currentEdition = null;

		/// <summary>
		/// OrganizationUrl is tested before Edition. Each one throws an HttpStatusException when it
		/// fails StringUtil.Xp.
		/// </summary>
		public EntityRecord ApplyScopeSettings(ExecutionContext scanContext, EntityRecord e, string urlKey)
		{
			ConnectionInfo connection = (ConnectionInfo)scanContext.RG("connection");
			string authURL = connection.Ye("OrganizationUrl");
			currentEdition = connection.Ye("Edition");

			if (StringUtil.Xp(authURL))
			{
				throw new HttpStatusException("", "OrganizationUrl connection property cannot be empty.");
			}

			if (StringUtil.Xp(currentEdition))
			{
				throw new HttpStatusException("", "Edition connection property cannot be empty.");
			}

			this.serviceUrl = StringUtil.GM(authURL, true);

			string grantType = connection.Ye("oauthgranttype");
			e.TO("oauthendpointversion", "2.0");
			e.TO("useEvdeFenCallback", "true");

			// The first match wins. A CLIENT grant type or either service principal comparison
			// gets "<url>/.default", and so does urlKey AdminAuthURL. CRM editions and
			// HumanResources get offline_access plus user_impersonation. Any other edition gets
			// offline_access plus the three FullAccess scopes.
			if (StringUtil.Mh(grantType, "CLIENT") || StringUtil.Mh(connection.Ye(""), "AzureServicePrincipal") || StringUtil.Mh(connection.Ye(""), "AzureServicePrincipalCert"))
			{
				e.TO("scope", this.serviceUrl + "/.default");
			}
			else if (!StringUtil.Xp(urlKey) && StringUtil.Mh(urlKey, "AdminAuthURL"))
			{
				e.TO("scope", this.serviceUrl + "/.default");
			}
			else if (StringUtil.Mc(EditionLists.CrmEditions, currentEdition.ToLower()) || StringUtil.Mh(currentEdition, "HumanResources"))
			{
				e.TO("scope", "offline_access " + this.serviceUrl + "/user_impersonation");
			}
			else
			{
				e.TO("scope", "offline_access " + this.serviceUrl + "/Odata.FullAccess " + this.serviceUrl + "/CustomService.FullAccess " + this.serviceUrl + "/AX.FullAccess");
			}

            return e;
		}

		#endregion
	}
}
