/*
 * Builds a binary code tree once at construction from the bit code Build reads for each symbol,
 * then decodes one code by walking it from the root.
 */
namespace tordetor {
	internal sealed class HuffmanTree {

		private HuffmanNode root;

		internal HuffmanTree() {
			root = new HuffmanNode(null, null, null);
			Build();
		}


		private void Build() {
			for (int symbol = 0; symbol < BSq.T(); symbol++) {
				AddCode(BSq.i(symbol), BSq.T(symbol));
			}
		}

		/// <summary>
		/// Each byte in bits is one bit, 1 or else 0; missing nodes are created along the path.
		/// </summary>
		private void AddCode(byte[] bits, char symbol) {
			HuffmanNode node = root;
			for (int index = 0; index < bits.Length; index++) {
				if (bits[index] == 1) {
					if (node.One == null) {
						node.One = new HuffmanNode(node, null, null);
					}

					node = node.One;
				} else {
					if (node.Zero == null) {
						node.Zero = new HuffmanNode(node, null, null);
					}

					node = node.Zero;
				}
			}

			node.Symbol = symbol;
		}

		/// <summary>
		/// True only when the path ends on a leaf, whose symbol is then passed to output.
		/// </summary>
		public bool TryDecode(byte[] bits, LHy output) {
			HuffmanNode node = root;
			for (int index = 0; index < bits.Length; index++) {
				node = bits[index] == 1 ? node.One : node.Zero;
			}

			if (node.Zero == null && node.One == null) {
				output.tUL(node.Symbol);
				return true;
			}

			return false;
		}
	}
}
