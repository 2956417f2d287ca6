/*
 * Generic over visitable node types; returns an int for a node value passed in.
 */
namespace QueryEngine {
	internal interface IDuplicateFilter <TNode> where TNode : IVisitable {
		int AcceptUnique22(TNode value);
	}

}
