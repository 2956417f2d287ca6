/*
 * Produces an OAuth 1.0 user authorization URL along with a request token and secret. Ou builds a
 * Jfd from the request and gets the URL from Jvm.n. It then requires both oauth_client_id and
 * oauth_client_secret, and if both are set it writes the three outputs and calls Ig. Unlike the
 * other operations, it does not derive from JRt and does not wrap errors.
 */
using SelneVio.Twitter;

namespace gto170b
{
	/// <summary>
	/// Summary description for GetUserAuthorizationURLQP.
	/// </summary>
	class JRv : Ry
	{

		#region Constructor

		#endregion //Constructor

		#region Public Methods

		public string sc() 
		{
			Jih b = new Jih();

			b.cq("<rsb:info desc='Generate user authorization url. Only available for OAUTH v1.0.'>");
			b.cq(JRt.deu);
			b.cq("<input name='callbackurl' desc='For OAuth 1.0a compliance, The value you specify here will be used as the URL a user is redirected to should they approve your application&apos;s access to their account.' />");
			b.cq("<input name='oauth_client_id' desc='The consumer key for your twitter app.'/>");
			b.cq("<input name='oauth_client_secret' desc='The consumer secret key for your twitter app.'/>");
			b.cq("<output name='url' desc='The URL used to be user authorization.'/>");
			b.cq("<output name='token' desc='The request token.'/>");
			b.cq("<output name='secret_key' desc='The request token secret.'/>");
			b.cq("</rsb:info>");
			
			return b.ToString();
		}

		public void Ou(JJE req) 
		{			
			Jfd oauth = new Jfd(req);
			string url = Jvm.n(oauth, req, true);

			// This check comes after Jvm.n has already run, so it takes effect only if that call
			// returns. A blank value in either property raises the error from Jfa.d.
			if(vR.hT(req.AH("oauth_client_id")) == true || vR.hT(req.AH("oauth_client_secret")) == true)
			{
				throw Jfa.d("GetUserAuthorizationURL", "The OAuthClientId and OAuthClientSecret connection properties must be specified.");
			}
			
			// The output names match the three output elements declared in sc.
			req.KF("url", url);
			req.KF("token", oauth.Io());
			req.KF("secret_key", oauth.Ie());
			
			req.Ig();
		}

		#endregion //Public Methods
	}
}
