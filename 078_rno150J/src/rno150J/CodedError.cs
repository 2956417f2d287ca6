/*
 * Internal error type that requires a numeric code and message, both passed unchanged to XON.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlTypes;

namespace rno150J
{
	internal class CodedError : XON 
	{
		public CodedError(int code, string message) : base(code, message) {}
	}
}
