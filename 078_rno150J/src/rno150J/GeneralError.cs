/*
 * Internal error type built from a code and message, a message alone, or nothing; the no-argument
 * form passes code 0 to XON.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlTypes;

namespace rno150J
{
	internal class GeneralError : XON 
	{
		public GeneralError() : base(0) {}
		public GeneralError(int code, string message) : base(code, message) {}
		public GeneralError(string message) : base(message) {}
	}
}
