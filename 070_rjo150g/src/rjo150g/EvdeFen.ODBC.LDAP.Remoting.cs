/*
 * Defines two Xrv subclasses that only forward a code, a message or both to Xrv's constructors.
 */
using System;

namespace rjo150g
{
	internal class CodedError : Xrv
	{
		public CodedError(int code, String message): base(code, message) {
		}
	}
	internal class GeneralError : Xrv
	{
		/// <summary>
		/// Passes only the code 0 to the base.
		/// </summary>
		public GeneralError(): base(0) {
		}
		public GeneralError(int code, String message): base(code, message) {
		}
		public GeneralError(String message): base(message) {
		}
	}
}
