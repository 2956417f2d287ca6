/*
 * Forwards a numeric code and message unchanged to the CNQ base constructor.
 */
namespace bl160i {
	internal class CodedException : CNQ {
		
		public CodedException(int code, string message) : base(code, message) {
		}
	}
}
