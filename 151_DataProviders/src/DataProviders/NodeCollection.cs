/*
 * Keeps the row nodes produced by Attach and reports whether more than one of them is still open.
 */
namespace DataProviders {
    internal class NodeCollection {
        private ItemList<IRowNode> nodes = new ItemList<IRowNode>();
        public NodeCollection() {
        }
        public void Attach(int index, int position, IRowNode node) {
            DebugAssert.AssertTrue(!(node == null));
            // The parent is read before dz is called; it then gets dc with both the original node
            // and the node dz returned.
            ITreeNode parent = node.tJ();
            IRowNode attached = node.dz(index, this);
            attached.Mk(position);
            bool noParent = parent == null;
            if (!noParent) {
                parent.dc(node, attached);
            }
            // The list stores the node returned by dz, not the one passed in.
            this.nodes.Add(attached);
        }
        public bool HasMultipleOpen() {
            int count = 0;
            IRowNode node;
            bool result;
            using (TextEnumerator<IRowNode> enumerator = this.nodes.GetItemEnumerator()) {
                while (enumerator.MoveNext()) {
                    node = enumerator.Current;
                    // Counts nodes whose ty() is false; the result is true only for two or more,
                    // so zero or one gives false.
                    bool done = node.ty();
                    if (!done) {
                        count++;
                    }
                }
            }
            result = count > 1;
            return result;
        }
        public ItemList<IRowNode> GetNodes() {
            ItemList<IRowNode> result = this.nodes;
            return result;
        }
    }
}
