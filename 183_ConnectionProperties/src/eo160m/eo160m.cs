/*
 * Declares two error classes that forward an integer code and a message, or a message alone, to
 * their base constructor.
 */
namespace eo160m {
	internal class CodedError : EEU {
		public CodedError(int code, string message) : base(code, message) {
		}
	}
	internal class DriverError : EEU {
		/// <summary>
		/// Passes only the code zero to the base.
		/// </summary>
		public DriverError() : base(0) {
		}
		public DriverError(int code, string message) : base(code, message) {
		}
		public DriverError(string message) : base(message) {
		}
	}
}
