/*
 * Supplies a new MAj from every Wq call.
 */
using System.Data.Odbc;
using System.Security.Cryptography.X509Certificates;

namespace dpp150u {
	internal sealed class MAw : kw
	{
		public override AU Wq() {
			AU result = new MAj();
			return result;
		}
	}
}
