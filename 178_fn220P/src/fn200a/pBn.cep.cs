/*
 * Calls RefreshTokenUrl with the refresh token and the client credentials, sending accesstoken
 * under the OAuth scheme, and requires an XML reply. The reply collected in ctk is handed to
 * reader with the path /Access_Token. This object is registered with reader.f and implements pS,
 * whose da reads Expiration_Date and Token from an item's rW(). It writes them back as ExpiresIn
 * and OAuthAccessToken.
 */
using evdefen.util;
using evdefen.core.meta.oauth;
using System;
using evdefen.core.host;
using evdefen.core.host.security;
using evdefen.core.data.streams;
using evdefen.core.meta.json;
using evdefen.core.host.util;
using evdefen.core.meta;
using evdefen.core.meta.data;
using evdefen.core.meta.soap.http;
using evdefen.core.meta.json.http;
using evdefen.core.meta.soap.@interface;
using evdefen.core.server.http;
using evdefen.core.meta.soap;
namespace fn200a
{
	internal class pBn : QC, pS
	{
		public void HW(WhO input)
		{
			// ctj has to exist before cti, which is built on it, and ctk is attached to cti
			// through N before the call. The ctj settings made below therefore belong to the same
			// request.
			ctj = new WR(input.rm());
			cti = new Wm(ctj);
			ctk = new Wy();
			cti.N(ctk);
			reader = new Bk(input);
			reader.f(this);
			string refreshToken = (string) input.sO("oauthrefreshtoken");
			string accesstoken = (string) input.sO("accesstoken");
			string clientSecret = (string) input.sO("client_secret");
			string clientId = (string) input.sO("client_id");
			// The refresh token and client credentials go in the query string and are URL-encoded.
			string requestURL = (string) input.sO("RefreshTokenUrl") + "?refresh_token="
				+ Uri.EscapeDataString(refreshToken ?? "") + "&client_id=" + Uri.EscapeDataString(clientId ?? "")
				+ "&client_secret=" + Uri.EscapeDataString(clientSecret ?? "");
			ctj.ds("OAuth " + accesstoken);
			ctj.dk("xml");
			ctj.dl(true);
			ctj.dq(true);
			ctj.mO("client_id,client_secret");
			ctj.mY("Token");
			ctj.Wd(requestURL);
			try
			{
					cti. O();
				
				string contentType = (string) cti.U();
				// A null content type passes, but any other value without xml, such as
				// application/json, raises the 500 error. That error is caught below and rethrown
				// as a kv.
				if (contentType != null && !contentType.Contains("xml"))
				{
						string code = "500";
						string msg = "Invalid XML markup. Expected xml, but instead found [{0}].";
						object[] args = new object[] {contentType};
						throw Bj.v(code, msg, args);
				}
			}
			catch (Exception ex)
			{
					throw new kv("", FO.gM(ex));
			}
			finally
			{
					// cti.K() sits in finally, so it runs after a success, a content-type error or
					// any other failure.
					cti.K();
			}
			reader.Q(ctk.G(), "/Access_Token");
		}
		public void da(WhO item)
		{
			ka expiresTime = ka.R((string) item.rW().Pm("Expiration_Date"));
			// ExpiresIn is the uP() of Expiration_Date minus the uP() of ka.o(). With 5000 and
			// 2000 it is 3000, and it goes negative when the second value is larger.
			long expires = expiresTime.uP() - ka.o().uP();
			item.nk("ExpiresIn", (expires + (string) null));
			item.nk("OAuthAccessToken", item.rW().Pm("Token"));
			item.rg();
		}
		public void dm(jBS<WLn> items)
		{
		}
		public string Hq()
		{
			string result = "";
			return result;
		}
		private Bk reader;
		protected internal Wm cti;
		protected internal WR ctj;
		protected internal Wy ctk;
	}

}
