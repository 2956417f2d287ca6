/*
 * Adds a string list P and a string map H, hiding BND's same-named fields.
 */
namespace dno220A {
	internal class BNX : BND {
		public UGl<string> P = new UGl<string>();
		public UEM<string, string> H = null;
	}
}
