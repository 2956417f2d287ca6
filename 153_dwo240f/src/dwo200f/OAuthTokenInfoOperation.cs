/*
 * Writes the access token, refresh token and expiry from one dHS instance onto the output item,
 * then pushes it. Only the first dHS call receives the context.
 */
using MelmeTro;

namespace dwo200f
{
	internal class OAuthTokenInfoOperation: RSBOperation
	{
		public void Exec(RSBContext a)
		{
			dHS tokenSource = new dHS();
			a.GetOutputItem().SetAttr("oauthaccesstoken", tokenSource.PI(a));
			a.GetOutputItem().SetAttr("oauthrefreshtoken", tokenSource.uZ());
			a.GetOutputItem().SetAttr("expiresin", tokenSource.Fl());
			a.PushItem();
		}

		public string Info()
		{
			string result = null;
			return result;
		}
	}
}
