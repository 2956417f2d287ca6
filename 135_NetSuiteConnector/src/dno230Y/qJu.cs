/*
 * Customizes token requests and error handling. Qi copies the schema, refresh token, auth token
 * and signing settings into request_out when the schema matches "2.0". TQ rebuilds a thrown DD
 * from the codes and messages in the response's JSON error.
 */
using System.Collections.Generic;
using System.Web;
using System.Security.Cryptography;
namespace dno230Y {
	internal class qJu : qcw {
			public override void Qi(hKf req, qRR request_out) {
				cq connRef = (cq)req.jU("connection");
				string schemaName = qmq.e(connRef);
				request_out.v(schemaName);
				if(wn.er(schemaName, "2.0")) {
					if(wn.er(connRef.oD(), "SuiteTalk")) {
						// OAuth 2.0 is refused outright for a connection whose oD matches
						// "SuiteTalk".
						throw new DD("OAuth", "OAuth 2.0 is not available for the SuiteTalk schema.");
					}
					request_out.hr("useBasicAuthToGetToken");
					if(wn.sT(connRef.oG("oauthclientid"))) {
						request_out.jr("https://oauth.evdefen.com/oauth/");
					}
					// The request's own refresh token wins and the connection's is the fallback;
					// an error is thrown when wn.sT is true for both.
					if(wn.sT(req.wm("oauthrefreshtoken"))) {
						if(wn.sT(connRef.oG("oauthrefreshtoken"))) {
							throw new DD("OAuth", "attribute oauthrefreshtoken is required to generate RefreshOAuthAccessToken");
						}
						request_out.hn(connRef.oG("oauthrefreshtoken"));
						request_out.xI().e("refresh_token", connRef.oG("oauthrefreshtoken"));
					} else {
						request_out.hn(req.wm("oauthrefreshtoken"));
						request_out.xI().e("refresh_token", req.wm("oauthrefreshtoken"));
					}
					if(!wn.sT(req.wm("authtoken"))) {
						request_out.jO(req.wm("authtoken"));
					}
					request_out.jY("HMAC-SHA256");
				}
				// This runs for every schema, so no "state" entry is left in xI() after Qi.
				if(request_out.xI().ContainsKey("state")) {
					request_out.xI().Remove("state");
				}
			}

			public override void QU(hKf req, qRR request_out) {
				base.QU(req, request_out);
			}

			public override void TQ(DD ex) {
				string errorDetails = (string)this.y.xg();
				if(!wn.sT(errorDetails)) {
					fh JSONErrorParser = new fh(this.y.hZ());
					JSONErrorParser.a(this.y.xg(), "/json/error");
					qqX error = new qqX();
					int k = 0;
					// Each error item appends "code - message", with no separator between items.
					while(k < JSONErrorParser.s()) {
						error.yi(JSONErrorParser.g().PR(k).jQ("code")).yi(" - ").yi(JSONErrorParser.g().PR(k).jQ("message"));
						k = k + 1;
					}
					ex = new DD(ex.t(), ex.s() + " " + error, ex.p());
				}
				// TQ always throws: the rebuilt DD when a body was present, otherwise the
				// original.
				throw ex;
			}

	}

}
