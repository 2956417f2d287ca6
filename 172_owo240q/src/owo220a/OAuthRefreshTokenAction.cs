/*
 * Builds a GNQ from settings, calls uq with "refresh", applies the ConfigureClient hook, and runs
 * GNo.D in mode 0. The new tokens and expiry are saved through the overridable StoreTokens.
 */
namespace owo220a
{
internal class OAuthRefreshTokenAction : mI
{
	public string PB()
	{
		string result;
		result = null;
		return result;
	}
	public void cS(VTd settings)
	{
		GNQ client;
		client = GNQ.ar(settings);
		client.uq("refresh");
		ConfigureClient(settings, client);
		GNo.D(client, settings, true, 0);
		StoreTokens(settings, client);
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
}
}
