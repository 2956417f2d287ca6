/*
 * Gets a url from pDh.Y for a token built by pRc.u, then saves it together with the token's values
 * as AuthToken and AuthKey and calls context.MW.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace bj220M {
	internal class pRw : uz {
		public string rK() {
			string result = "";
			return result;
		}

		public void xv(Jns context) {
			pDv token = pRc.u(context);
			string url = "";
			try {
				url = pDh.Y(token, context, true);
			} catch (Exception error) {
				if (error is egQ && ((egQ)error).g() == 201) {
					throw pRv.V("401", "Authorization process failed. Please check for missing or invalid credentials.");
				}
				if (error is Fs) {
					throw (Fs)error;
				}
				throw pRv.V("500", hh.rQ(error));
			}
			context.pn("url", url);
			context.pn("AuthToken", token.be());
			context.pn("AuthKey", token.bt());
			context.MW();
		}

		public pRw() {
		}
	}
}
