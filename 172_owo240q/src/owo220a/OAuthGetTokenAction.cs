/*
 * Builds oauthClient from settings, applies scope and the ConfigureClient hook, and calls GNo.D in
 * mode 0 when AuthMode matches WEB and in mode 1 otherwise. It then stores the access token,
 * refresh token and expiry through StoreTokens. An Ad from GNo.D is rethrown in one of three ways:
 * as a GTC 500 error built from the reply's error and description, as a fuller 500 message for the
 * exact timeout text, or unchanged.
 */
using System;
namespace owo220a
{
internal class OAuthGetTokenAction : mI
{
	protected internal GNQ oauthClient;
	public void cS(VTd settings)
	{
		oauthClient = GNQ.ar(settings);
		string authMode;
		string errorDescriptionName;
		string error;
		string message;
		string description;
		bool skip;
		skip = IF.Uq(settings.HY("scope"));
		if (!skip)
		{
			oauthClient.ih().t("scope", settings.HY("scope"));
		}
		ConfigureClient(settings, oauthClient);
		authMode = settings.HY("AuthMode");
		try
		{
			skip = IF.Uq(authMode) || !IF.Uj(authMode, "WEB");
			if (!skip)
			{
				GNo.D(oauthClient, settings, true, 0);
			}
			else
			{
				GNo.D(oauthClient, settings, true, 1);
			}
		}
		catch (Ad ex)
		{
			// errorDescriptionParameterName is checked first, with error_description as the other
			// argument to IF.Um, so the field holding the description can be renamed.
			errorDescriptionName = IF.Um(settings.HY("errorDescriptionParameterName"), "error_description");
			error = (string)oauthClient.tf().o("error");
			skip = IF.Uq(error) || !IF.Uq(oauthClient.b());
			if (!skip)
			{
				message = IF.sg(error);
				description = (string)oauthClient.tf().o(errorDescriptionName);
				skip = IF.Uq(description);
				if (!skip)
				{
					message = message + " : " + IF.sg(description);
				}
				throw GTC.j("500", message);
			}
			skip = !ex.N().Equals("Timeout. Please try again.");
			if (!skip)
			{
				throw GTC.j("500", "Request timed out. Either there is a server issue, or you've entered wrong credentials or wrong callback url.");
			}
			throw ex;
		}
		StoreTokens(settings, oauthClient);
	}
	public virtual void ConfigureClient(VTd settings, GNQ client)
	{
	}
	public virtual void StoreTokens(VTd settings, GNQ client)
	{
		settings.TW("OAuthAccessToken", client.ik());
		settings.TW("OAuthRefreshToken", client.tc());
		settings.TW("ExpiresIn", "" + client.tp());
		settings.Ef();
	}
	public string PB()
	{
		string result;
		result = "";
		return result;
	}
}
}
