/*
 * Revokes an OAuth token, authorising with the current token as Bearer and asking for JSON. The
 * target is the current token when TokenToRevoke matches "thistoken" through pO.QN, otherwise the
 * given value, appended to revokeUrl. A TokenToRevoke that pO.YF rejects throws
 * RevokeTokenException before any call. After ct(request).f() returns, Success is "true".
 */
using CUpd;
using CUpd.JSON;
using CSPr;
using CSPK;
using CSQr;
using CSBC;
using CSUt;
using CIHt;
using CXy;

namespace rxo220u {
	internal class Snd:fV {

		private string revokeUrl="https://oauth2.googleapis.com/revoke?token=";

		public string yg() {
			string result=null;
			return result;
		}

		public void HQ(cef context) {
			SB request=new SB(context.JQ());
			request.dI("Bearer "+context.kc("token"));
			request.dW("application/json");
			request.z().T(0, "/json/error");
			request.z().T(1, "/json/error_description");
			string tokenToRevokeString=context.kc("tokenToRevoke");
			if(!pO.YF(tokenToRevokeString)) {
				if(pO.QN(tokenToRevokeString, "thistoken")) {
					request.lx(revokeUrl+context.kc("token"));
				} else {
					request.lx(revokeUrl+tokenToRevokeString);
				}
			}
			else
			{
				throw SnB.K("RevokeTokenException", "The attribute TokenToRevoke is required.");
			}
			new ct(request).f();
			context.aa("Success", "true");
			context.FL();
		}
	}
}
