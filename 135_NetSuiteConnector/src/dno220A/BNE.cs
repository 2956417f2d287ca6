/*
 * Adds two BND lists, E and R, to BND's fields.
 */
namespace dno220A {
	internal class BNE : BND {
		public UGl<BND> E = new UGl<BND>();
		public UGl<BND> R = new UGl<BND>();
	}
}
