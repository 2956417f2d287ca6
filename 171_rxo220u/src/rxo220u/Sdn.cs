/*
 * Fetches a token through SdQ and stores the access token, refresh token and expiresin in
 * context.Jg(), then calls context.FL. When shortExpiry is set, expiresin is replaced by "300".
 */
using System.Security.Cryptography.X509Certificates;
namespace rxo220u
{
	internal class Sdn : fV
	{
		private readonly bool shortExpiry;
		public Sdn(bool shortExpiry)
		{
			this.shortExpiry = shortExpiry;
		}
		public void HQ(cef context)
		{
			SdQ samlRequest = new SdQ();
			string token = samlRequest.JB(context);
			context.Jg().NI("oauthaccesstoken", token);
			context.Jg().NI("oauthrefreshtoken", samlRequest.E());
			string text = samlRequest.A();
			bool flag = this.shortExpiry;
			if (flag)
			{
				text = "300";
			}
			context.Jg().NI("expiresin", text);
			context.FL();
		}
		public string yg()
		{
			string result = null;
			return result;
		}
	}
}
