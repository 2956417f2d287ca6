/*
 * Error built only from a code and a message, both handed unchanged to ErrorBase.
 */
namespace App.Faults {
	internal class CodedError : ErrorBase {
		public CodedError(int code, string message)
			: base(code, message) {
		}
	}
}
