/*
 * Creates a GNQ from settings, adds the scope value to client.ih() when present, and calls the
 * ConfigureClient hook. It then saves the result of GNo.k as 'url' through the overridable
 * StoreAuthUrl.
 */
namespace owo220a
{
internal class OAuthGetAuthUrlAction : mI
{
	public string PB()
	{
		string result;
		result = "";
		return result;
	}
	public void cS(VTd settings)
	{
		GNQ client;
		client = GNQ.ar(settings);
		string authUrl;
		bool skip;
		skip = IF.Uq(settings.HY("scope"));
		if (!skip)
		{
			client.ih().t("scope", settings.HY("scope"));
		}
		ConfigureClient(settings, client);
		authUrl = GNo.k(client, settings, true);
		StoreAuthUrl(settings, authUrl);
	}
	public virtual void ConfigureClient(VTd settings, GNQ client)
	{
	}
	public virtual void StoreAuthUrl(VTd settings, string authUrl)
	{
		settings.TW("url", authUrl);
		settings.Ef();
	}
}
}
