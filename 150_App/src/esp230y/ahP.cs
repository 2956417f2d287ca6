/*
 * Subclasses MU with members whose bodies are empty, so calls to d or m leave no effect beyond the
 * call itself.
 */
using System.Security;

using EvdeFen.CoreInternal;
using EvdeFen.Data.ODBC.SparkSQL;
using EvdeFen.Data.ODBC.CoreInternal;
using EvdeFen.Data.ODBC.CoreInternal.Api.Authentication;
using EvdeFen.Data.ODBC.CoreInternal.Core;
using EvdeFen.Data.ODBC.CoreInternal.Remoting.Rest;
using EvdeFen.Data.ODBC.CoreInternal.Security;
using EvdeFen.Data.ODBC.CoreInternal.Util;

namespace esp230y {
	internal sealed class ahP : MU {
		// Methods
		public void d(string text) {
		}

		/// <summary>
		/// Accepts all five arguments and ignores them.
		/// </summary>
		public void m(byte[] bytes, string first, string second, string third, bool[] flags) {
		}
		public ahP() {
		}
	}
}
