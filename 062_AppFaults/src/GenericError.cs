/*
 * Error that can be built from nothing, from a code and message, or from a message alone; each
 * constructor defers to ErrorBase.
 */
namespace App.Faults {
	internal class GenericError : ErrorBase {
		/// <summary>
		/// Passes code zero to ErrorBase and no message.
		/// </summary>
		public GenericError()
			: base(0) {
		}

		public GenericError(int code, string message)
			: base(code, message) {
		}

		public GenericError(string message)
			: base(message) {
		}
	}
}
