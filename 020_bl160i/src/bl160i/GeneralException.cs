/*
 * Exposes three CNQ base constructors: code zero, code with message, or message alone.
 */
namespace bl160i {
	internal class GeneralException : CNQ {
		
		public GeneralException() : base(0) {
		}
		
		public GeneralException(int code, string message) : base(code, message) {
		}
		
		public GeneralException(string message) : base(message) {
		}
	}
}
