/*
 * Declares an empty internal class with only a constructor.
 */
namespace jwo220B {
	internal class MfY {
		public MfY() {
		}
	}
}
