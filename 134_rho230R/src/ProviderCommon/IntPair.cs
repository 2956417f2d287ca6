/*
 * Defines a sealed holder for two mutable, publicly writable integers.
 */
using System.Data.Common;
using EvdeFen.ODBCm.ApacheHBase;

namespace ProviderCommon {
	internal sealed class IntPair {
		public int First;
		public int Second;

		/// <summary>
		/// Leaves both fields at their default of zero.
		/// </summary>
		public IntPair() {}
	} // class IntPair
}
