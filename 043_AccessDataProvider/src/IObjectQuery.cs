/*
 * Exposes the symbol and tree node behind a query node.
 */
namespace AccessDataProvider {
    internal interface IObjectQuery : IClauseNode, IStatementNode, IQueryNode, INode {
        ISymbol GetSymbol();
        ITreeNode GetNode();
    }
}
