/*
 * Subclass of lYQ with only a code-and-message constructor, which passes both to the base.
 */
namespace cmo220L {
	#pragma warning disable CS1574, CS1591

	internal class lYp : lYQ {
		public lYp(int code, string message) : base(code, message) {
		}
	}
}
