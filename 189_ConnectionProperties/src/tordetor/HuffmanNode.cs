/*
 * Binary code tree node: children for bit 0 and bit 1, a parent link, and a leaf's symbol.
 */
namespace tordetor {
	internal sealed class HuffmanNode {
		public HuffmanNode Zero;
		public HuffmanNode One;
		public HuffmanNode Parent;
		public char Symbol;

		internal HuffmanNode(HuffmanNode parent, HuffmanNode zero, HuffmanNode one) {
			Zero = zero;
			One = one;
			Parent = parent;
		}
	}
}
