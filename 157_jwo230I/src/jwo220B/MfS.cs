/*
 * Builds UV errors. s passes the shared instance K to tJ.t, and y passes xM.f plus a cause to
 * tJ.K. l returns the message unchanged and ignores the code.
 */
using System;

using evdefen.util;


namespace jwo220B {
	internal class MfS : q {
		public static MfS K = new MfS();

		public string l(string code, string message) {
			string result = message;
			return result;
		}

		public static UV s(string code, string message, params object[] args) {
			UV error = tJ.t(K, code, message, args);
			return error;
		}

		public static UV y(string code, string message, Exception cause, params object[] args) {
			UV error = tJ.K(xM.f, code, message, cause, args);
			return error;
		}
	}
}
