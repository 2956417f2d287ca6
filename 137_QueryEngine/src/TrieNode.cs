/*
 * Builds a binary trie from the code table in HuffmanCodec and resolves a complete code to its
 * symbol. Each code is a byte array with one element per bit: 1 follows OneChild and any other
 * value follows ZeroChild. The symbol is stored on the node where the code ends.
 */
namespace QueryEngine
{
    internal sealed class TrieNode
    {
        public TrieNode ZeroChild = null;
        public TrieNode OneChild = null;
        public TrieNode Parent = null;
        public char Symbol = '\0';

        internal TrieNode(TrieNode parent, TrieNode zeroChild, TrieNode oneChild)
        {
            this.ZeroChild = zeroChild; this.OneChild = oneChild; this.Parent = parent;
        }
    }

    internal sealed class HuffmanTree
    {
        private TrieNode root = null;

        internal HuffmanTree()
        {
            root = new TrieNode(null, null, null);
            this.BuildTree();
        }

        private void BuildTree()
        {
            for (int i = 0; i < HuffmanCodec.A(); i++)
            {
                this.AddSymbol(HuffmanCodec.g(i), HuffmanCodec.e(i));
            }
        }

        /// <summary>
        /// Nodes are created on demand, and codes sharing a prefix share nodes. The code set must
        /// therefore be prefix-free for each symbol to end on its own leaf.
        /// </summary>
        private void AddSymbol(byte[] code, char symbol)
        {
            TrieNode node = root;
            for (int i = 0; i < code.Length; i++)
            {
                if (code[i] == 1)
                {
                    if (node.OneChild == null)
                    {
                        node.OneChild = new TrieNode(node, null, null);
                    }
                    node = node.OneChild;
                }
                else
                {
                    if (node.ZeroChild == null)
                    {
                        node.ZeroChild = new TrieNode(node, null, null);
                    }
                    node = node.ZeroChild;
                }
            }

            node.Symbol = symbol;
        }

        /// <summary>
        /// Walks every bit from the root. Only when the walk ends on a node with no children is the
        /// symbol passed to sink and true returned; ending on an inner node returns false.
        /// </summary>
        public bool TryDecode(byte[] code, PemWriter sink)
        {
            bool ret;
            TrieNode node = root;
            int i = 0;
            while (i < code.Length)
            {
                node = (code[i] == 1 ? node.OneChild : node.ZeroChild);
                i++;
            }

            if (node.ZeroChild == null && node.OneChild == null)
            {
                sink.ta(node.Symbol);
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }
    }
}
