/*
 * Helpers used before each Gmail request: callers call c and then pass y() to st. y maps errors to
 * /json/error/message and /json/error/code. c reads OAuthAccessToken from the connection and sets
 * a "Bearer" authorization after ss("NONE"); an empty token raises error 500 before any request.
 */
using System;
using dlo220N;

namespace dlo220N
{
	internal class fYx {		
		public static QAN<String, String[]> y()
		{
			QAN<string, string[]> qan = new QAN<String, String[]>();
			qan.h("errormessagepath", new string[] { "/json/error/message" });
			qan.h("errorcodepath", new string[] { "/json/error/code" });
			return qan;
		}

		public static void c(oYh conn, oTp request)
		{
			String token = conn.iC("OAuthAccessToken");
			if (oLz.hN(token) == false) {
				request.ss("NONE");
				request.sJ("Bearer " + token);
			} else {
				throw fNj.m("500", "You must provide the OAuth access token. Refer to the help documentation to obtain the access token.");
			}
		}
	}
}
