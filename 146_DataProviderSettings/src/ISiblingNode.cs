/*
 * Leaf that reaches siblings by offset and reports their count.
 */
namespace DataProviderSettings {
    internal interface ISiblingNode : ILeaf {
        ISiblingNode GetSibling(int offset);
        int GetSiblingCount();
        bool HasSiblings();
    }
}
