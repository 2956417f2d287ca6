/*
 * Exchanges the OAuth1 partner credentials stored on the connection for OAuth2 tokens by posting
 * to Xero's migrate endpoint. vM checks that the target app is OAUTH2 and signs the request in
 * PARTNER mode using the OAuth1 keys. It sends a JSON body with the new app's scope, callback and
 * client credentials. It then copies the returned tokens, expiry and tenant ID back onto the
 * connection.
 */
using System;
namespace dxo200P
{
	internal class CALDAVIO : SSO, DD
	{
		public string vH()
		{
			string result = "";
			return result;
		}

		public void vM(RGR connection)
		{
			// Must run before the inherited signing helpers, since M reads the certificate
			// settings through the connection that DN stores.
			this.DN(connection);
			if (Fe.Q())
			{
				Fe.Bh(connection, null);
			}
			string authType = connection.wU("XeroAppAuthentication");
			// The check covers the destination app type only; the OAuth1 credentials used for
			// signing are read separately below.
			if (!Fe.hW(authType, "OAUTH2"))
			{
				throw new vx("AuthMigrate", "Only OAuth2 apps are a valid migration target.");
			}
			Rcx settings = connection.DF();
			settings.lx(connection.DS());
			this.De(settings);
			RT request = new RT(settings);
			request.wo("https://api.xero.com/oauth/migrate");
			// Signed as PARTNER with the OAuth1 client and token values, so M takes its RSA-SHA1
			// certificate path and needs OAuth1AccessToken and OAuth1AccessTokenSecret to be
			// non-empty.
			request.g(this.M("https://api.xero.com/oauth/migrate", "POST", "PARTNER", connection.wU("OAuth1ClientId"), connection.wU("OAuth1ClientSecret"), connection.wU("OAuth1AccessToken"), connection.wU("OAuth1AccessTokenSecret")));
			request.m("application/json");
			request.eu("application/json");
			RG client = new RG(request);
			RN receiver = new RN();
			client.X(receiver);
			SZ body = new SZ();
			body.b("/json/scope", SSG.i(connection), SD<SP>.C);
			body.b("/json/redirect_uri", connection.wU("CallbackURL"), SD<SP>.C);
			body.b("/json/client_id", connection.wU("OAuthClientId"), SD<SP>.C);
			body.b("/json/client_secret", connection.wU("OAuthClientSecret"), SD<SP>.C);
			client.f(body.ToString());
			try
			{
				client.U();
			}
			catch (Fq rateLimitError)
			{
				throw rateLimitError;
			}
			catch (Exception ex)
			{
				if (client.T() == 400)
				{
					throw new vx("AuthMigrate", "Received error from service: " + receiver.h());
				}
				if (ex is vx)
				{
					throw;
				}
				throw new vx("AuthMigrate", "Could not connect to service: " + Fe.aY(ex), ex);
			}
			finally
			{
				client.e();
			}
			RlP mapping = new RlP();
			// Each pair links a response JSON path to the connection property that receives it, so
			// the new tokens replace the OAuth1 values in the same properties the other operations
			// read.
			mapping.C("/json/access_token", "OAuthAccessToken");
			mapping.C("/json/refresh_token", "OAuthRefreshToken");
			mapping.C("/json/expires_in", "ExpiresIn");
			mapping.C("/json/xero_tenant_id", "TenantId");
			SN parser = new SN(connection);
			parser.OF(mapping);
			((SI)parser).Y(client.H());
			parser.B(true);
			parser.Y(receiver.h(), "/json");
		}
	}
}
