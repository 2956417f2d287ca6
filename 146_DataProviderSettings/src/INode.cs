/*
 * A parent node and leaf that reports merged and pruned states.
 */
namespace DataProviderSettings {
    internal interface INode : IParentNode, ISortable, ILeaf {
        bool IsMerged();
        bool IsPruned();
    }
}
