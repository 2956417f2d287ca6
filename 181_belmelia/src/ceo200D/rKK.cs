/*
 * Sends one request to Microsoft Graph with a Bearer token taken from the oauthaccesstoken input.
 * It goes to /me, or to /users?$top=1 when rnu.P holds for cpz. The response is not read here, and
 * VW returns null.
 */
namespace ceo200D
{
	internal class rKK : rnA, yf
	{
		public void VK(fOu context)
		{
			this.e(context);
			this.cqa = "4.0";
			ruK.P(this.W);
			string text = "https://graph.microsoft.com/v1.0/me";
			bool flag = rnu.P(this.cpz);
			if (flag)
			{
				text = "https://graph.microsoft.com/v1.0/users?$top=1";
			}
			fZ request = new fZ(this.W);
			fS client = new fS(request);
			request.T("application/json");
			request.z("Bearer " + this.W.tD("oauthaccesstoken"));
			request.JX("application/json");
			request.wV(text);
			try
			{
				client.e();
			}
			finally
			{
				// client.M() sits in finally, so it runs even when client.e() throws.
				client.M();
			}
		}
		public string VW()
		{
			string result = null;
			return result;
		}
	}
}
