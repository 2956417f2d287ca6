/*
 * Builds the OAuth settings for a connection scoped to one organization. nG takes the base
 * settings and passes them through x. x reads OrganizationUrl and Edition from the connection,
 * stores the URL derived from OrganizationUrl as the resource that bt returns, and then picks the
 * scope string. Edition is kept in a static field, so every instance shares it and the latest x
 * call overwrites it. bt returns an empty string until x has run.
 */
using System;
using System.Data.CData;
using System.Data.CData.CSCore;

namespace ljo230d {
    class IBC : IDF {
	public IBC()
	{
	}
	public IBC(string authUrlProperty)
	{
		this.authUrlProperty = authUrlProperty;
	}
	public override string bR()
	{
		string result = "4mISA3/Prvr5Kb3y8Bk7ZRZAGgKl9IAEhud2iDiJfIgJDwgfKQnfL0JEEkg6fxh0";
		return result;
	}
	public override string bv()
	{
		string result = "6mJocqGR49vs03avvOaPIyyjIa94yxteA66wyGlf04ukh7pret9SMDBgf7PjCz3R";
		return result;
	}
	public override string bt()
	{
		string result = this.resourceUrl;
		return result;
	}
	public override ICF nG(uWB context)
	{
		ICF settings = base.nG(context);
		settings = this.x(context, settings, this.authUrlProperty);
		ICF result = settings;
		return result;
	}
	public ICF x(uWB context, ICF settings, string authUrlProperty)
	{
		Dv connection = (Dv) context.Aj("connection");
		string organizationUrl = connection.ER("OrganizationUrl");
		IBC.edition = connection.ER("Edition");
		if (vE.qq(organizationUrl))
		{
			throw new Fa("", "OrganizationUrl connection property cannot be empty.");
		}
		if (vE.qq(IBC.edition))
		{
			throw new Fa("", "Edition connection property cannot be empty.");
		}
		// The value vE.pD derives from OrganizationUrl becomes the prefix of every scope set
		// below.
		this.resourceUrl = vE.pD(organizationUrl, true);
		string grantType = connection.ER("oauthgranttype");
		settings.lq("oauthendpointversion", "2.0");
		settings.lq("useCDataCallback", "true");
		// The CLIENT grant type and the two service-principal values get only the resource's
		// /.default scope, without offline_access.
		if (vE.pb(grantType, "CLIENT") || vE.pb(connection.ER(""), "AzureServicePrincipal") || vE.pb(connection.ER(""), "AzureServicePrincipalCert"))
		{
			settings.lq("scope", this.resourceUrl + "/.default");
		}
		else
		{
			// An instance constructed with AdminAuthURL also gets /.default, while the default
			// AuthURL falls through to the edition check.
			if (!vE.qq(authUrlProperty) && vE.pb(authUrlProperty, "AdminAuthURL"))
			{
				settings.lq("scope", this.resourceUrl + "/.default");
			}
			else
			{
				// Editions that vE.pN finds in IxH.G, and HumanResources, get user_impersonation.
				// Every other edition gets the three FullAccess scopes, each prefixed with the
				// resource URL.
				if (vE.pN(IxH.G, IBC.edition.ToLower()) || vE.pb(IBC.edition, "HumanResources"))
				{
					settings.lq("scope", "offline_access " + this.resourceUrl + "/user_impersonation");
				}
				else
				{
					settings.lq("scope", "offline_access " + this.resourceUrl + "/Odata.FullAccess " + this.resourceUrl + "/CustomService.FullAccess " + this.resourceUrl + "/AX.FullAccess");
				}
			}
		}
		ICF result = settings;
		return result;
	}
	private string resourceUrl = "";
	private string authUrlProperty = "AuthURL";
	private static string edition = null;
    }
}
