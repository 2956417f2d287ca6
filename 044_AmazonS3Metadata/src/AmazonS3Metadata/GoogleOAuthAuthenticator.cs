/*
 * Gets a Google OAuth access token along one of three paths. When oauth_use_jwt reads true through
 * kl, a JWT request is filled from certificate or JSON-key settings and run by gpX.N; when
 * AuthScheme matches GCPInstanceAccount, the token comes from the instance metadata service and
 * Handle returns early; otherwise gpX.B runs the APP flow or a code or refresh-token exchange. The
 * shared tail passes UB's value as authtoken, plus refresh_token and expires_in values from Uq or
 * Ci.
 */
using System;

namespace AmazonS3Metadata
{
	internal class GoogleOAuthAuthenticator : ConnectorBase, ActionBase
	{
		public string GetTag()
		{
			string text = null;
			return text;
		}

		public void Handle(IActionContext context)
		{
			n = context;
			bool flag = ResponseDecoder.kl(context.pk("oauth_use_jwt"), false);
			string authScheme = context.pk("AuthScheme");
			S3Connection connection = (S3Connection)context.pr("connection");
			// JWT mode is exempt from the client pair; otherwise a JJ client_id or client_secret
			// throws before any request.
			bool hasCredentials = (!ResponseDecoder.JJ(context.pk("client_id")) && !ResponseDecoder.JJ(context.pk("client_secret"))) || flag;
			if (!hasCredentials)
			{
				throw GoogleErrorMessages.CreateException("GetOAuthAccessTokenException", "Both the OAuth Client Id and Client Secret must be specified.");
			}
			if (ResponseDecoder.W())
			{
				ResponseDecoder.Ne(context, null);
			}
			OAuthRequest request = OAuthRequest.jb(n);
			request.D("2.0");
			request.et("Google Authorization Successful!");
			request.eD("Google Authorization Failed!");
			if (ResponseDecoder.kl(context.pk("hiderequestfromlogfile"), true))
			{
				request.eg(true);
			}
			if (flag)
			{
				int validityTime = ResponseDecoder.ka(context.pk("jwt_validity_time"), 3600);
				request.en(validityTime);
				request.eb(context.pk("jwt_cert_store_password"));
				request.ey(context.pk("jwt_cert_subject"));
				request.aM(context.pk("jwt_subject"));
				request.a("https://www.googleapis.com/oauth2/v3/token");
				request.@as("https://www.googleapis.com/oauth2/v3/token");
				request.az("RSA-SHA256");
				string scope = connection.kA("scope");
				if (ResponseDecoder.JJ(scope))
				{
					scope = context.pk("scope");
				}
				if (!ResponseDecoder.JJ(scope))
				{
					request.ah(scope);
				}
				bool useJsonKey = ResponseDecoder.kl(context.pk("use_google_json_key"), false);
				// Without use_google_json_key the certificate store type and path go to the
				// request unchanged; with it, JwtKeyLoader reads the JSON key, taking
				// jwt_cert_store as the JSON text itself when the store type matches PEMKEY_BLOB.
				if (!useJsonKey)
				{
					request.ej(context.pk("jwt_cert_store_type"));
					request.ea(context.pk("jwt_cert_store"));
				}
				else
				{
					bool isBlob = ResponseDecoder.ks(context.pk("jwt_cert_store_type"), "PEMKEY_BLOB");
					new JwtKeyLoader(request, context.pk("jwt_cert_store"), isBlob).Load();
				}
				gpX.N(request, context, true);
			}
			else
			{
				// No client flow is needed here: the metadata endpoint is called with the
				// Metadata-Flavor/Google pair, and access_token and expires_in from the JSON reply
				// go to wh before the return.
				if (ResponseDecoder.ks(authScheme, "GCPInstanceAccount"))
				{
					vRw metadataRequest = new vRw(context.OA());
					metadataRequest.eB("http://metadata.google.internal/computeMetadata/v1/instance/service-accounts/default/token");
					metadataRequest.IP("application/json");
					metadataRequest.K("application/json");
					metadataRequest.N("Metadata-Flavor", "Google");
					metadataRequest.If(true);
					metadataRequest.Yd("access_token,refresh_token");
					vRj call = new vRj(metadataRequest, true);
					try
					{
						string input = new vRo().y(call);
						JsonReader reader = new JsonReader();
						reader.G(true);
						reader.e(input);
						reader.o();
						reader.c("/json/access_token");
						string accessToken = ResponseDecoder.Ra(reader.y(), true);
						reader.c("/json/expires_in");
						string expiresIn = ResponseDecoder.Ra(reader.y(), true);
						context.wh("authtoken", accessToken);
						context.wh("expires_in", expiresIn);
						context.wr("Google authentication", null);
						return;
					}
					catch (FilterCondition condition)
					{
						throw condition;
					}
					catch (Exception ex)
					{
						throw new FlattenException("CoreException", ResponseDecoder.yp(ex));
					}
					finally
					{
						// Z runs on both the return and the throw paths; an exception from it is
						// discarded so it cannot replace the exception already in flight.
						try
						{
							call.Z();
						}
						catch (Exception)
						{
						}
					}
				}

				request.a("https://accounts.google.com/o/oauth2/token");
				// Upper-casing makes app, App and APP all select the APP branch; any other
				// authmode exchanges the code and refreshToken values.
				string text = ResponseDecoder.ke(context.pk("authmode"), "Web").ToUpper();
				try
				{
					if (text.Equals("APP"))
					{
						GoogleAuthUrlBuilder.AddAuthParameters(request, context);
						string text2 = context.pk("callback_url");
						if (ResponseDecoder.JJ(text2))
						{
							text2 = "http://127.0.0.1/";
						}
						request.K(text2);
						gpX.B(request, context, true, 1);
					}
					else
					{
						request.y(context.pk("code"));
						request.ex(context.pk("refreshToken"));
						request.K(context.pk("redirect_uri"));
						gpX.B(request, context, true, 0);
					}
				}
				catch (FlattenException ex2)
				{
					// If JJ holds for neither value read back through UD and UP,
					// ThrowResponseError may throw a message built from them; otherwise the
					// original exception is rethrown.
					string responseBody = request.UD();
					string contentType = request.UP();
					if (!ResponseDecoder.JJ(responseBody) && !ResponseDecoder.JJ(contentType))
					{
						ThrowResponseError(context, responseBody, contentType);
					}
					throw ex2;
				}
			}
			string uB = request.UB();
			string ci = request.Ci();
			KeyDictionary uq = request.Uq();
			// Only refresh_token and expires_in, compared after lowercasing, are passed on; other
			// keys from Uq are ignored.
			if (uq != null && uq.G() > 0)
			{
				KeyEnumerator keys = uq.N();
				while (keys.zC())
				{
					string text3 = (string)keys.Oz();
					text3 = text3.ToLower();

					if (text3.Equals("refresh_token"))
					{
						context.wh("refresh_token", (string)uq.B(text3));
					}
					if (text3.Equals("expires_in"))
					{
						context.wh("expires_in", (string)uq.B(text3));
					}
				}
			}
			// A JJ token is rejected only in JWT mode, with the scopes from OT in the message.
			if (ResponseDecoder.JJ(uB) && flag)
			{
				string currentScopes = request.OT();
				throw GoogleErrorMessages.CreateException("GetOAuthAccessTokenException", "No access token received. Check that your scopes correct and space-separated. Current scopes: '{0}'", currentScopes);
			}
			context.wh("authtoken", uB);
			if (!ResponseDecoder.JJ(ci))
			{
				context.wh("refresh_token", ci);
			}
			context.wr("Google authentication", null);
		}

		/// <summary>
		/// Parses only JSON bodies, with viT. From the item at index 0, error, followed by ' =&gt;
		/// ' and error_description when pz returns one, forms the message: invalid_grant with Bad
		/// Request gives 'invalid_grant =&gt; Bad Request'. Returns without throwing when nothing
		/// was parsed or the item has no error.
		/// </summary>
		private static void ThrowResponseError(IActionContext context, string responseBody, string contentType)
		{
			bool flag = true;
			StringCollection<IPropertyBag> items = null;
			if (contentType.Contains("application/json"))
			{
				viT parser = new viT(context);
				parser.V(responseBody, "/json");
				items = parser.dA();
			}
			else if (contentType.Contains("application/xml"))
			{
			}
			else
			{
				flag = false;
			}
			if (flag && items != null && items.hO() > 0)
			{
				IPropertyBag item = items.hI(0);
				string text3 = "";
				if (item.pz("error") != null)
				{
					text3 += item.pz("error");
					if (item.pz("error_description") != null)
					{
						text3 = text3 + " => " + item.pz("error_description");
					}
				}
				if (!"".Equals(text3))
				{
					throw new FlattenException("", text3);
				}
			}
		}
	}
}
