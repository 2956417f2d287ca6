/*
 * Runs one OAuth helper chosen by the operation input: one operation obtains an access token, the
 * other an authorization URL, and any other value throws. MFM.n is applied to the settings before
 * the call. EA passes each result row to MFM.U and ends the row. A JIN whose text contains 401
 * Unauthorized is replaced by a credentials error, and other JIN errors are rethrown unchanged.
 */
using System;

using JCNS;


using evdefen.ijc;

using evdefen.hive;
using evdefen.jdbc;
using evdefen.jdbc.attunity;
using evdefen.jdbc.jdbc4;
using evdefen.util;
using evdefen.ssh;

namespace evdefen.vendors.googlecal {
	class MGRUtility : MhO, JBg, JZI {
		public string Ez() {
			string retVal = "";
			return retVal;
		}

		public void Eu(RyO  inElement) {
			base.V(inElement);
			
			string operation = inElement.jW("operation");

			JBg retVal = null;
			if (operation.Equals("googleauthGetOAuthAccessToken")) {
				retVal = new MQC();
			} else if (operation.Equals("googleauthGetOAuthAuthorizationURL")) {
				retVal = new MQZ();
			} else {
				throw MQR.m("OAuthException", "Unknown operation: {0}", new object[]{operation});
			}

			MFM.n(b);
			try {
				inElement.yi((JBg) retVal, this.b, (JZI) this);
			} catch (JIN e) {
				if (e.V().Contains("401 Unauthorized")) { //authentication error
					throw MQR.m("401", "Authorization process failed. Please check for missing or invalid OAuth credentials.", new object[0]);
				} else {
					throw e;
				}
			}
		}

		public  void EA(RBZ inResultProps) {
			MFM.U(inResultProps);
			this.f.Du();
		}
	}
}
