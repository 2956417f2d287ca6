namespace dwo220T
{
	internal class Qdi : MelmeTro.RSBOperation, QH
	{
		private bool useJwt = false;

		/// <summary>
		/// ExpiresIn falls back to an empty string, and OAuthRefreshToken is written only when
		/// isJwt is false.
		/// </summary>
		public static void I(MelmeTro.RSBContext context, Qoj oauth, bool isJwt)
		{
			context.SetOutput("OAuthAccessToken", oauth.og());
			string text = oauth.oc().y("expires_in").ToString();
			if (text == null)
			{
				text = "";
			}
			context.SetOutput("ExpiresIn", text);
			if (!isJwt)
			{
				context.SetOutput("OAuthRefreshToken", oauth.oc().y("refresh_token").ToString());
			}
			context.PushItem();
		}

		public Qoj s(MelmeTro.RSBContext context)
		{
			Qoj result = Qoj.oE(context);
			MelmeTro.RSBItem item = context.GetInputItem();
			result.iu("2.0");
			result.ig("authorization_code");
			result.fg("Box Authorization Successful!");
			result.fh("Box Authorization Failed!");
			return result;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			MelmeTro.RSBItem item = context.CreateItem();
			Wv.OA(context.GetInputItem(), item, false);
			Qoj oauth = s(context);
			if (Wv.wq(context.GetInput("ImpersonateUserMode"), "ADMIN"))
			{
				oauth.oc().U("scope", "gcm");
			}
			useJwt = Wv.wv(context.GetInput("oauth_use_jwt"), false);
			if (useJwt)
			{
				// The JWT path targets the token endpoint and uses a certificate from
				// jwt_cert_store and an RS256 signature. It adds a box_sub_type claim, a jti from
				// Wv.H() and a kid header, and the exchange is then done through Qan.J.
				oauth.iA(true);
				oauth.fX(30);
				oauth.mY("https://api.box.com/oauth2/token");
				oauth.fE(context.GetInput("jwt_cert_store_password"));
				oauth.fP(context.GetInput("jwt_cert_store_type"));
				oauth.fB(context.GetInput("jwt_cert_subject"));
				oauth.ij(true);
				oauth.iZ(context.GetInput("client_id"));
				oauth.fS("https://api.box.com/oauth2/token");
				PkQ claims = new PkQ();
				PkQ headers = new PkQ();
				// A missing subject type or public key id becomes an empty string through Wv.wf.
				claims.U("box_sub_type", Wv.wf(context.GetInput("OAuthJWTSubjectType"), ""));
				claims.U("jti", Wv.H());
				headers.U("kid", Wv.wf(context.GetInput("OAuthJWTPublicKeyId"), ""));
				oauth.fl(claims);
				oauth.fd(headers);
				oauth.fu(context.GetInput("jwt_subject"));
				oauth.fw(context.GetInput("jwt_cert_store"));
				oauth.fv("RS256");
				Qan.J(oauth, context, true);
			}
			else
			{
				// authmode APP selects mode 1 of Qan.a; any other value selects mode 0.
				string authMode = context.GetInput("authmode").ToUpper();
				if (!Wv.gm(authMode) && authMode.Equals("APP"))
				{
					Qan.a(oauth, context, true, 1);
				}
				else
				{
					Qan.a(oauth, context, true, 0);
				}
			}
			I(context, oauth, useJwt);
		}

		public string Info()
		{
			string result = null;
			return result;
		}

		public void lS(gCx<MelmeTro.RSBItem> items)
		{
		}

		public void ln(MelmeTro.RSBContext context)
		{
		}
	}
}
