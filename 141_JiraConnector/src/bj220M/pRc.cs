/*
 * Shared token handling: u builds a pDv token from the context's stored keys and certificate
 * settings, and xv runs pDh.w with it. b then writes the access token, secret, session handle and
 * expiry back to the context and calls context.MW. pRX and pRw reuse u and b.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal class pRc : uz {
		public static pDv u(Jns context) {
			pDv token = pDv.dd(context);
			if (!hh.gz(context.AJ("authkey"))) {
				token.jT(context.AJ("authkey"));
			}
			if (!hh.gz(context.AJ("authtoken"))) {
				token.jB(context.AJ("authtoken"));
			}
			token.jd(1);
			token.dm(context.AJ("CertificateStore"));
			token.de(context.AJ("CertificateStoreType"));
			token.dq(context.AJ("CertificateStorePassword"));
			return token;
		}

		public static void b(Jns context, pDv token) {
			context.pn("OAuthAccessToken", token.be());
			context.pn("OAuthAccessTokenSecret", token.bt());
			JyJ parameters = token.bW();
			// Parameter names are lower-cased before comparison, so oauth_session_handle and
			// oauth_expires_in match whatever case they arrive in.
			if (parameters != null && parameters.O() > 0) {
				JKy names = parameters.R();
				while (names.Do()) {
					string name = (string)names.DD();
					name = name.ToLower();
					if (name.Equals("oauth_session_handle")) {
						context.pn("OAuthRefreshToken", (string)parameters.h(name));
					}
					if (name.Equals("oauth_expires_in")) {
						context.pn("ExpiresIn", (string)parameters.h(name));
					}
				}
			}
			context.MW();
		}

		public string rK() {
			string result = "";
			return result;
		}

		public void xv(Jns context) {
			pDv token = u(context);
			string authMode = context.AJ("AuthMode");
			try {
				// Only an AuthMode matching WEB selects 0 for pDh.w; any other or empty value
				// selects 1.
				if (!hh.gz(authMode) && hh.UQ(authMode, "WEB")) {
					pDh.w(token, context, true, 0);
				} else {
					pDh.w(token, context, true, 1);
				}
			} catch (Exception error) {
				// An egQ with code 201 becomes a 401 credentials error; every other exception,
				// including an Fs, is wrapped in a new Fs tagged JiraException.
				if (error is egQ && ((egQ)error).g() == 201) {
					throw pRv.V("401", "Authorization process failed. Please check for missing or invalid credentials.");
				}
				throw new Fs("JiraException", hh.rQ(error));
			}
			b(context, token);
		}

		public pRc() {
		}
	}
}
