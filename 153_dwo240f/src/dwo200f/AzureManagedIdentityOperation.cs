/*
 * Fetches an OAuth access token from a managed-identity endpoint and records it. Exec copies the
 * input into a fresh item and builds the request URL in one of two ways: from the MSI_ENDPOINT and
 * MSI_SECRET pair, or from the fixed link-local metadata address. It hands the request to qi.Y
 * with GET and takes the first row parsed from the response. The token and its lifetime go onto
 * the CONNECTION object under _persist_ keys and onto the outputs, then one item is pushed.
 */
using System;
using MelmeTro;

namespace dwo200f
{
	internal class AzureManagedIdentityOperation: RSBOperation
	{
		public void Exec(RSBContext a)
		{
			RSBItem rSBItem = a.CreateItem();
			Hv.iL(a.GetInputItem(), rSBItem, false);
			if (rSBItem.GetAttrCount("connectionpoolkey") <= 0)
			{
				// A default pool key is set only when the input supplied none.
				rSBItem.SetAttr("connectionpoolkey", "OAuthOputils");
			}
			string resource = rSBItem.GetAttr("Resource");
			string clientId = rSBItem.GetAttr("client_id");
			dp request = new dp(rSBItem);
			string environmentVariable = Environment.GetEnvironmentVariable("MSI_ENDPOINT");
			string environmentVariable2 = Environment.GetEnvironmentVariable("MSI_SECRET");
			// flag is set only when both environment values pass the Hv.xz test. It then picks the
			// endpoint, the api-version, the spelling of the client-id parameter and the header
			// used for the rest of Exec.
			bool flag = !Hv.xz(environmentVariable) && !Hv.xz(environmentVariable2);
			string str = flag ? environmentVariable : "http://169.254.169.254/metadata/identity/oauth2/token";
			str = str + "?api-version=" + (flag ? "2017-09-01" : "2018-02-01");
			if (!Hv.xz(resource))
			{
				str = str + "&resource=" + resource;
			}
			if (!Hv.xz(clientId))
			{
				str = str + (flag ? "&clientid=" : "&client_id=") + clientId;
			}
			request.RL(str);
			request.Yd("application/json");
			request.c("application/json");
			if (flag)
			{
				request.U("Secret", environmentVariable2);
			}
			else
			{
				request.U("Metadata", "true");
			}
			qy requestData = new qy(request);
			qi httpClient = new qi();
			string text = httpClient.Y(requestData, "GET");
			dG parser = new dG(a);
			parser.x(text, "/json");
			pjk<RSBItem> rows = parser.O();
			if (rows.dP() == 0)
			{
				// If no response rows are parsed, the operation fails with code 500 instead of
				// storing nothing.
				throw new RSBException("500", "Failed to get Managed Identities OAuth Access Token");
			}
			RSBItem rSBItem2 = rows.XM(0);
			xj connection = (xj)a.GetObject("CONNECTION");
			connection.aH("_persist_oauthaccesstoken", rSBItem2.GetAttr("access_token"));
			if (flag)
			{
				// On the MSI_ENDPOINT path, expires_on is parsed with the shown format and turned
				// into expires_in seconds. The tick difference divided by 10000 gives milliseconds
				// and then by 1000 gives seconds, so a token expiring one hour from now yields
				// 3600000 ms and then 3600.
				System.DateTime dateTime = ax.Y(rSBItem2.GetAttr("expires_on"), "MM/dd/yy HH:mm:ss zzzz").HA();
				long num = dateTime.Ticks / 10000L - System.DateTime.Now.Ticks / 10000L;
				num /= 1000L;
				rSBItem2.SetAttr("expires_in", num + string.Empty);
			}
			connection.aH("_persist_oauthexpiresin", rSBItem2.GetAttr("expires_in"));
			a.SetOutput("OAuthAccessToken", rSBItem2.GetAttr("access_token"));
			a.SetOutput("ExpiresIn", rSBItem2.GetAttr("expires_in"));
			a.PushItem();
		}

		public string Info()
		{
			string result = null;
			return result;
		}
	}
}
