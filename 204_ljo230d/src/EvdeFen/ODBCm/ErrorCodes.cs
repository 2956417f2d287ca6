/*
 * Mutable holder of two public integers; it has no methods or validation.
 */
using System.Data.Odbc;
using System.Transactions;

namespace EvdeFen.ODBCm {
	internal sealed class ErrorCodes {
		public int ReturnCode;
		public int NativeError;
	}
}
