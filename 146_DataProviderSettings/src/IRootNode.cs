/*
 * Root node exposing its expression and column spec.
 */
namespace DataProviderSettings {
    internal interface IRootNode : INode, IParentNode, ISortable, ILeaf {
        Expression GetExpression();
        ColumnSpec2 GetColumnSpec();
    }
}
