/*
 * Node list, current node and depth, all reset by Clear.
 */
namespace QueryEngine {
	internal sealed class ParseSession {
		public void Clear() {
			nodes.Clear();
			current = null;
			depth = 0;
		}

		private LinkCollection nodes = new LinkCollection();
		private ParseNode current = null;
		private int depth = 0;
	}
}
