/*
 * Refreshes an Azure OAuth token through a provider. RefreshToken builds the request item via the
 * provider, creates an AzureOAuthClient with the resource from GetResource and calls
 * RefreshAccessToken. Exec is empty here, and subclasses supply the provider.
 */
using MelmeTro;

namespace dwo200f
{
	internal class AzureOAuthRefreshOperation: RSBOperation
	{
		public void RefreshToken(RSBContext context, AzureOAuthProvider provider)
		{
			RSBItem item = provider.CreateRequestItem(context);
			ro connection = (ro)context.GetObject("connection");
			AzureOAuthClient client = new AzureOAuthClient(GetResource(connection, provider), item);
			// Embedded client credentials are attached unless the connection's OAuthGrantType
			// matches CLIENT.
			if (Hv.xz(connection.QC("OAuthGrantType")) || !Hv.of(connection.QC("OAuthGrantType"), "CLIENT"))
			{
				client.EmbeddedClientId = provider.GetEmbeddedClientId();
				client.EmbeddedClientSecret = provider.GetEmbeddedClientSecret();
			}
			// UseCallback comes from iscdataapp, with UseEvdeFenCallback and then false supplied
			// through the inner call.
			client.UseCallback = Hv.ol(item.GetAttr("iscdataapp"), Hv.ol(item.GetAttr("UseEvdeFenCallback"), false));
			client.RefreshAccessToken(context, item);
		}

		public virtual string GetResource(ro connection, AzureOAuthProvider provider)
		{
			string s = provider.GetResource();
			return s;
		}

		public virtual void Exec(RSBContext a)
		{
		}

		public string Info()
		{
			string result = "";
			return result;
		}
	}
}
